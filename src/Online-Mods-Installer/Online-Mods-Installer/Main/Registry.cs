/*
 * Opens HKEY_CURRENT_USER\Software\IxveBex, creating it if it is absent, so callers need no setup;
 * the using block closes the key after each write.
 */
namespace DradaLix.Main
{
    public class Registry
    {
        // Запись значения в HKEY_CURRENT_USER\Software\IxveBex
        public static void SetValue(string name, object value)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\IxveBex"))
            {
                key.SetValue(name, value);
            }
        }
    }
}
