/*
 * Tests the log, registry and shortcut helpers against the real disk and registry. The constructor
 * gives each test a fresh temporary root and points the AppData variable at its Roaming subfolder.
 * Dispose then removes everything. The log test expects ClearLog to leave only the header and Log
 * to append after it.
 */
using System;
using System.IO;
using DradaLix.Main;
using DradaLix.Main.Utils;
using Xunit;

namespace DradaLix.Tests
{
    // Тесты частей установщика, которые работают без WPF; %AppData% указывает на временную папку
    public class InstallerTests : IDisposable
    {
        private readonly string root;
        private readonly string appData;

        // Пути с "\\" в Linux - имена файлов рядом с AppData, поэтому удаляется вся папка root
        public InstallerTests()
        {
            // A GUID in "N" format, 32 hex digits with no dashes, gives each test its own folder.
            this.root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            this.appData = Directory.CreateDirectory(Path.Combine(this.root, "Roaming")).FullName;
            // The variable is set for the whole process, so the log path built below falls inside
            // the temporary folder.
            Environment.SetEnvironmentVariable("AppData", this.appData);
        }

        public void Dispose()
        {
            // The delete is recursive because the log and shortcut files are written under root.
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void LogIsWrittenAfterHeaderAndClearLeavesOnlyHeader()
        {
            string logFile = this.appData + "\\IxveBex\\Session Storage\\installer.log";

            Logs.ClearLog("installer");
            Logs.Log("INFO", "Download completed", "installer");
            string text = File.ReadAllText(logFile);
            Assert.StartsWith("--- IxveBex Mods | Log file ---\n", text);
            Assert.Contains("[INFO: ", text);
            Assert.EndsWith("] Download completed", text);

            Logs.ClearLog("installer");
            Assert.Equal("--- IxveBex Mods | Log file ---\n", File.ReadAllText(logFile));
        }

        [Fact]
        public void InstalledVersionIsWrittenToCurrentUser()
        {
            string version = Guid.NewGuid().ToString("N");

            // The registry is not redirected, so this writes to the real current-user key, and the
            // random value shows this run wrote it.
            Registry.SetValue("installedVersion", version);

            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\IxveBex"))
            {
                Assert.Equal(version, key.GetValue("installedVersion"));
            }
        }

        [Fact]
        public void ShortcutIsWrittenInFolderAndNamesTarget()
        {
            Shortcuts.Create("IxveBex Mods", this.appData, "C:\\Users\\me\\AppData\\Roaming\\IxveBex\\IxveBex Mods.exe");

            string shortcut = File.ReadAllText(this.appData + "\\IxveBex Mods.url");
            Assert.StartsWith("[InternetShortcut]", shortcut);
            Assert.Contains("URL=file:///C:/Users/me/AppData/Roaming/IxveBex/IxveBex Mods.exe", shortcut);
            Assert.Contains("IconFile=C:\\Users\\me\\AppData\\Roaming\\IxveBex\\IxveBex Mods.exe", shortcut);
        }
    }
}
