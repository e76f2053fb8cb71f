/*
 * File logging helpers for the installer. ClearLog resets a named session log under
 * %AppData%\IxveBex\Session Storage, creating the folder if needed, and writes a header line. Log
 * appends timestamped lines to that same file. CreateCrashLog writes a separate report into Crash
 * Reports and opens it in Notepad. ClearLog and Log swallow every exception so that logging can
 * never stop the caller.
 */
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
                string appData = Environment.ExpandEnvironmentVariables("%AppData%");
                string filePath = appData + "\\IxveBex\\Session Storage\\" + fileName + ".log";

                // Truncates an existing log to the header. When the folder is missing it is
                // created, and the file is new, so appending is enough.
                if (Directory.Exists(appData + "\\IxveBex\\Session Storage"))
                {
                    File.WriteAllText(filePath, "");
                    File.AppendAllText(filePath, "--- IxveBex Mods | Log file ---\n");
                }
                else
                {
                    Directory.CreateDirectory(appData + "\\IxveBex\\Session Storage");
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
                string appData = Environment.ExpandEnvironmentVariables("%AppData%");
                string filePath = appData + "\\IxveBex\\Session Storage\\" + fileName + ".log";
                // Each entry starts on a new line, e.g. "[INFO: <time>] Download completed", with
                // the timestamp formatted in the thread's current culture.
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
                // Changes the culture of the calling thread, so later date formatting on that
                // thread, including Log timestamps, also uses ru-RU.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
                DateTime today = DateTime.Now;

                string appData = Environment.ExpandEnvironmentVariables("%AppData%");
                // Colons are not allowed in Windows file names, so a time such as 13:05:09 becomes
                // 13-05-09 in the file name. Two crashes in the same second share one file name.
                string filePath = appData + "\\IxveBex\\Crash Reports\\" + today.ToString().Replace(":", "-") + ".log";

                if (Directory.Exists(appData + "\\IxveBex\\Crash Reports"))
                {
                    // Empties any report that already has the same name before the header is
                    // written.
                    File.WriteAllText(filePath, "");
                    File.AppendAllText(filePath, "--- IxveBex Mods | Crash report ---");
                }
                else
                {
                    Directory.CreateDirectory(appData + "\\IxveBex\\Crash Reports");
                    File.AppendAllText(filePath, "--- IxveBex Mods | Crash report ---");
                }

                File.AppendAllText(filePath, "\n\nTime: " + today.ToString().Replace(" ", ", ") + "\n" + descriptionType + ": " + description);
                File.AppendAllText(filePath, "\n\n" + exception);
                // Opens the finished report for the user. If any step fails, the error is shown in
                // a message box instead.
                Process.Start("notepad.exe", filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
