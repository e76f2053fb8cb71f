/*
 * Downloads the latest app executable into %AppData%\IxveBex, then installs it and relaunches it,
 * while a progress bar animates. The constructor clears the installer log and starts DownloadApp,
 * which first fetches the server version and then starts the file download. wc_installing receives
 * each progress event, stores a snapshot of it, and on the first event starts a 500 ms timer. On
 * each tick the timer animates the bar's width to the latest percentage. wc_dwnComplete then runs
 * the install steps in a fixed order: store the version, register the URL protocol, create the
 * shortcuts, launch the app and exit the process.
 */
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DradaLix.Main.Utils;
using DradaLix.Main;
using Microsoft.Win32;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace DradaLix
{
    public partial class Installing : Window
    {
        /// <summary>
        /// Root folder for the downloaded executable; Logs writes its session and crash logs under
        /// this same IxveBex folder.
        /// </summary>
        private string appFolder;
        private string serverVersion;
        /// <summary>
        /// False until the first progress event arrives, so the timer is set up and its handler
        /// subscribed only once per download.
        /// </summary>
        private bool isInstalling;
        private int dwnProgress;
        /// <summary>
        /// Latest progress snapshot, written by wc_installing and read by the timer tick; it stays
        /// null until the first progress event.
        /// </summary>
        private JObject downloadChangedEvent;
        private Timer timer;

        // Запуск установщика
        public Installing()
        {
            this.InitializeComponent();
            Logs.ClearLog("installer");
            this.appFolder = Environment.ExpandEnvironmentVariables("%AppData%") + "\\IxveBex";
            this.timer = new Timer();
            // DownloadApp is async void, so the constructor returns as soon as the version request
            // is started.
            this.DownloadApp();
        }

        // Текст статуса
        private void text(string status)
        {
            this.bottomText.Content = status;
        }

        // Плавное изменение ширины элемента
        private void SmoothlyAnimateWidth(FrameworkElement element, double width, TimeSpan duration)
        {
            // No From value is given, so each animation starts at the element's current animated
            // width and a new call replaces the running one.
            DoubleAnimation animation = new DoubleAnimation
            {
                To = width,
                Duration = duration,
                EasingFunction = new CustomEasingFunction()
            };
            element.BeginAnimation(FrameworkElement.WidthProperty, animation);
        }

        // Обновление полосы загрузки (по таймеру)
        private void changeDownloadProgress(object sender, ElapsedEventArgs e)
        {
            // Progress is the 0–100 percentage and is used directly as the width in pixels, so 42%
            // animates the bar to 42 units wide.
            int progress = (int)this.downloadChangedEvent["Progress"];
            if (progress != this.dwnProgress)
            {
                this.dwnProgress = progress;
                // System.Timers.Timer raises Elapsed on a pool thread, so the UI change is
                // marshalled through the Dispatcher.
                this.Dispatcher.Invoke(() => this.SmoothlyAnimateWidth(this.loadingImage, progress, TimeSpan.FromSeconds(1.0)));
            }
        }

        // Функция скачивания IxveBex Mods
        private async void DownloadApp()
        {
            Logs.Log("INFO", "Getting application version from server...", "installer");
            try
            {
                // The raw response text is kept unchanged and later stored as installedVersion.
                this.serverVersion = await new WebClient().DownloadStringTaskAsync("https://updates.example/mods/app-update/version.txt");
            }
            catch (Exception ex)
            {
                Logs.CreateCrashLog("Description", "Getting application version from server", ex.Message);
                text("Не удалось получить версию приложения");
                return;
            }
            Logs.Log("INFO", "Application version has been received (" + this.serverVersion + ")", "installer");
            using (var wc = new WebClient())
            {
                Logs.Log("INFO", "Downloading application...", "installer");
                wc.DownloadProgressChanged += wc_installing;
                wc.DownloadFileCompleted += wc_dwnComplete;

                // The target folder must exist before DownloadFileAsync can write into it.
                if (!Directory.Exists(this.appFolder))
                    Directory.CreateDirectory(this.appFolder);

                // An existing executable is deleted first, and a 500 ms pause comes before the new
                // copy is written to the same path.
                if (File.Exists(this.appFolder + "\\IxveBex Mods.exe"))
                {
                    File.Delete(this.appFolder + "\\IxveBex Mods.exe");
                    await Task.Delay(500);
                    wc.DownloadFileAsync(
                            new Uri("https://updates.example/mods/app-update/IxveBex%20Mods.exe"),
                            this.appFolder + "\\IxveBex Mods.exe"
                        );
                }
                else
                {
                    wc.DownloadFileAsync(
                            new Uri("https://updates.example/mods/app-update/IxveBex%20Mods.exe"),
                            this.appFolder + "\\IxveBex Mods.exe"
                        );
                }
            }
        }

        // Окончание установки
        private async void wc_dwnComplete(object sender, AsyncCompletedEventArgs e)
        {
            // On a failed download the method stops here, so no registry key, shortcut or launch
            // is attempted and the window stays open showing the error.
            if (e.Error != null)
            {
                Logs.CreateCrashLog("Description", "Downloading application", e.Error.Message);
                text("Не удалось скачать приложение");
                return;
            }

            await Task.Delay(1500);

            text("Устанавливаем приложение");
            // The bar is reset to 0 and then advanced to 25, 50, 75 and 100 as each install step
            // completes.
            this.SmoothlyAnimateWidth(this.loadingImage, 0, TimeSpan.FromSeconds(1.0));
            await Task.Delay(500);

            this.isInstalling = false;
            this.dwnProgress = 0;

            // Stops further progress ticks now that the download is finished.
            this.timer.Dispose();
            Main.Registry.SetValue("installedVersion", this.serverVersion);

            this.SmoothlyAnimateWidth(this.loadingImage, 25, TimeSpan.FromSeconds(1.0));
            await Task.Delay(500);

            Logs.Log("INFO", "Download completed", "installer");
            Logs.Log("INFO", "Application has been downloaded to " + this.appFolder + "\\IxveBex Mods.exe", "installer");
            Logs.Log("INFO", "Creating URL Protocol...", "installer");

            // Registers the IxveBexMods: URL scheme under HKEY_CLASSES_ROOT; the empty-named "URL
            // Protocol" value marks the key as a protocol handler.
            RegistryKey urlKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("IxveBexMods");
            urlKey.SetValue(string.Empty, "URL:IxveBexMods");
            urlKey.SetValue("URL Protocol", string.Empty);
            RegistryKey keySubKey = urlKey.CreateSubKey("shell\\open\\command");
            // %1 passes the full clicked URL to the executable as its single quoted argument.
            keySubKey.SetValue(string.Empty, "\"" + this.appFolder + "\\IxveBex Mods.exe\" \"%1\"");
            keySubKey.Close();

            this.SmoothlyAnimateWidth(this.loadingImage, 50, TimeSpan.FromSeconds(1.0));
            await Task.Delay(500);

            Logs.Log("INFO", "URL Protocol has been created", "installer");

            Shortcuts.Create(
                    "IxveBex Mods",
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    this.appFolder + "\\IxveBex Mods.exe"
            );

            this.SmoothlyAnimateWidth(this.loadingImage, 75, TimeSpan.FromSeconds(1.0));
            await Task.Delay(500);

            // Second shortcut goes to the current user's Start Menu Programs folder.
            Shortcuts.Create(
                    "IxveBex Mods",
                    Environment.ExpandEnvironmentVariables("%AppData%") + "\\Microsoft\\Windows\\Start Menu\\Programs",
                    this.appFolder + "\\IxveBex Mods.exe"
            );
            Logs.Log("INFO", "Created desktop shortcut", "installer");

            this.SmoothlyAnimateWidth(this.loadingImage, 100, TimeSpan.FromSeconds(1.0));
            await Task.Delay(500);

            text("Перезапускаем приложение");
            Logs.Log("INFO", "Launching IxveBex Mods... (" + this.appFolder + "\\IxveBex Mods.exe)", "installer");

            try
            {
                // A failed launch is only logged, and the process still exits below.
                new Process { StartInfo = { FileName = this.appFolder + "\\IxveBex Mods.exe" } }.Start();
            }
            catch (Exception ex)
            {
                Logs.CreateCrashLog("Description", "Launching an installed application", ex.Message);
            }

            await Task.Delay(1000);

            Logs.Log("INFO", "Quitting application...", "installer");
            // Ends the whole process at once instead of closing the window.
            Environment.Exit(0);
        }

        // Хэндлер изменения
        private async void wc_installing(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                if (!this.isInstalling)
                {
                    // TotalBytesToReceive / 1024 uses integer division, e.g. 1,500,000 bytes is
                    // logged as 1464 KB.
                    Logs.Log("INFO", "To download: " + (e.TotalBytesToReceive / 1024).ToString() + " KB", "installer");
                    text("Скачиваем приложение");

                    this.isInstalling = true;
                    this.timer.Interval = 500.0;
                    this.timer.Elapsed += this.changeDownloadProgress;
                    this.timer.Start();
                }
                // A fresh object is assigned on every event, so a timer tick reads one complete
                // snapshot and not a half-updated one.
                this.downloadChangedEvent = new JObject
                {
                    ["Progress"] = e.ProgressPercentage,
                    ["BytesReceived"] = e.BytesReceived,
                    ["TotalBytesToReceive"] = e.TotalBytesToReceive
                };
            }
            catch { }
        }

        // Класс для анимации
        public class CustomEasingFunction : EasingFunctionBase
        {
            protected override System.Windows.Freezable CreateInstanceCore()
            {
                return new CustomEasingFunction();
            }

            /// <summary>
            /// Returns t to the sixth power, e.g. t = 0.5 gives about 0.016; the base class applies
            /// this curve according to its EasingMode.
            /// </summary>
            protected override double EaseInCore(double normalizedTime)
            {
                return Math.Pow(normalizedTime, 6);
            }
        }
    }
}
