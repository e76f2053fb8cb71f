using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace DradaLix.Main
{
    public class Logs
    {
        // Очистка лога
        public static void ClearLog(string fileName)
        {
            try
            {
                string localAppData = Environment.ExpandEnvironmentVariables("%AppData%");
                string filePath = localAppData + "\\IxveBex\\Session Storage\\" + fileName + ".log";

                if (Directory.Exists(localAppData + "\\IxveBex\\Session Storage"))
                {
                    File.WriteAllText(filePath, "");
                    File.AppendAllText(filePath, "--- IxveBex Mods | Log file ---\n");
                }
                else
                {
                    Directory.CreateDirectory(localAppData + "\\IxveBex\\Session Storage");
                    File.AppendAllText(filePath, "--- IxveBex Mods | Log file ---\n");
                }
            }
            catch
            {
            }
        }

        // Лог
        public static void Log(string logType, string logText, string fileName)
        {
            try
            {
                string localAppData = Environment.ExpandEnvironmentVariables("%AppData%");
                string filePath = localAppData + "\\IxveBex\\Session Storage\\" + fileName + ".log";
                File.AppendAllText(filePath, string.Format("\n[{0}: {1}] {2}", logType, DateTime.Now, logText));
            }
            catch
            {
            }
        }

        // Crash log
        public static void CreateCrashLog(string descriptionType, string description, string exception)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
                DateTime today = DateTime.Now;

                string localAppData = Environment.ExpandEnvironmentVariables("%AppData%");
                string desktop = localAppData + "\\IxveBex\\Crash Reports\\" + today.ToString().Replace(":", "-") + ".log";

                if (Directory.Exists(localAppData + "\\IxveBex\\Crash Reports"))
                {
                    File.WriteAllText(desktop, "");
                    File.AppendAllText(desktop, "--- IxveBex Mods | Crash report ---");
                }
                else
                {
                    Directory.CreateDirectory(localAppData + "\\IxveBex\\Crash Reports");
                    File.AppendAllText(desktop, "--- IxveBex Mods | Crash report ---");
                }

                File.AppendAllText(desktop, string.Concat(new string[]
                {
                    "\n\nTime: ",
                    today.ToString().Replace(" ", ", "),
                    "\n",
                    descriptionType,
                    ": ",
                    description
                }));
                File.AppendAllText(desktop, "\n\n" + exception);
                Process.Start("notepad.exe", desktop);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
