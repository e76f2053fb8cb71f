/*
 * Writes a .url file named after the shortcut into the folder, replacing any existing file.
 */
using System.IO;

namespace DradaLix.Main.Utils
{
    public class Shortcuts
    {
        // Создание ярлыка (Internet Shortcut, .url)
        public static void Create(string name, string folder, string target)
        {
            File.WriteAllText(folder + "\\" + name + ".url",
                "[InternetShortcut]\r\nURL=file:///" + target.Replace("\\", "/") + "\r\nIconFile=" + target + "\r\nIconIndex=0\r\n");
        }
    }
}
