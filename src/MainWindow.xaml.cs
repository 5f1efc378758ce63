/*
 * Main launcher window that starts and stops a Python server process, here called Winose, and
 * shows the launcher's log output. The window is its own DataContext and exposes the bindable
 * Settings and the current ProcessWrapper, which is null until a start and is set back to null
 * when the button stops it. The start/stop button toggles on Winose.IsRunning and builds the
 * command line from the settings, and the constructor reuses that handler for auto-start. Closing
 * while the server runs asks for confirmation and then stops it, and two more buttons open the
 * export and about dialogs modally.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using WinoseLauncher.ProcessUtils;

namespace WinoseLauncher
{
    // <summary>
    // Interaction logic for MainWindow.xaml
    // </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Public and static so other windows, such as ExportDialog, log through the same logger.
        /// </summary>
        public static readonly ILog Logger = LogManager.GetLogger("Launcher");
        /// <summary>
        /// Handed to each process configuration as its LogHandler, under a logger name separate
        /// from Launcher.
        /// </summary>
        private static readonly ILog WinoseLog = LogManager.GetLogger("Winose");
        private ProcessWrapper _winose;
        public LauncherSettings Settings { get; } = new LauncherSettings();
        public ProcessWrapper Winose
        {
            get => _winose;
            private set
            {
                _winose = value;
                // Raised whenever the wrapper is replaced or cleared, so bindings that go through
                // Winose refresh.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Winose"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public MainWindow()
        {
            // Simple binding of current window to itself, all controls inside of the window can access
            // data inside the window
            DataContext = this;

            // Create Layout, including all controls and elements
            InitializeComponent();

            // Get Appender for Applog and bind it
            var collectionAppender = LogManager.GetRepository().GetAppenders().FirstOrDefault(a => a.Name == "CollectionAppender") as CollectionAppender;
            // The appender is looked up by name among the configured ones; if none is named
            // CollectionAppender or it is of another type, the as-cast gives null and the log box
            // is not attached.
            if (collectionAppender != null)
            {
                collectionAppender.LogBox = AppLogTextBox;
            }

            Logger.Debug("Base Path " + FileUtils.ExecutableBasePath);
            Logger.Debug("Python Binary " + FileUtils.PythonBinary);

            // Auto-start runs only when the stored database folder exists; it reuses the button
            // handler, which never reads its event arguments, so null is passed.
            if (Settings.AutoStart && Settings.HasDataBasePath)
            {
                StartStopButton_Click(this, null);
            }
        }

        private void SelectDatabaseFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog()
            {
                IsFolderPicker = true,
                Multiselect = false
            };

            var dialogResult = dialog.ShowDialog();

            if (dialogResult == CommonFileDialogResult.Ok)
            {
                // Only a writable folder is saved; otherwise the setting keeps its old value and
                // an error is shown.
                if (FileUtils.IsDirectoryWritable(dialog.FileName))
                {
                    Settings.DatabasePath = dialog.FileName;
                }
                else
                {
                    MessageBox.Show(this, Properties.Resources.PathNotWritable, Properties.Resources.ErrorLabel, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void StartStopButton_Click(object sender, RoutedEventArgs e)
        {
            // A wrapper whose process is no longer running is treated like no wrapper at all, so
            // it gets replaced by a fresh start.
            if (Winose == null || !Winose.IsRunning)
            {
                try
                {
                    // Only the database path is quoted: time zone Europe/Berlin, port 8000 and
                    // path C:\Data give runner.py Europe/Berlin 8000 "C:\Data", run from the base
                    // path so the relative runner.py resolves there.
                    var winoseConfig = new ProcessConfiguration()
                    {
                        Arguments = String.Format("runner.py {0} {1} \"{2}\"", Settings.TimeZone, Settings.HttpPort, Settings.DatabasePath),
                        WorkingDirectory = FileUtils.ExecutableBasePath,
                        Binary = FileUtils.PythonBinary,
                        LogHandler = WinoseLog
                    };

                    // Winose is assigned before Start, so if Start throws the wrapper is kept and
                    // the next click goes by its IsRunning state.
                    Winose = new ProcessWrapper(winoseConfig);
                    Winose.Start();

                    if (Settings.OpenBrowserOnStartup)
                    {
                        Process.Start(String.Format("http://localhost:{0}/", Settings.HttpPort));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to start Winose instance: " + ex.Message);
                }
            }
            else
            {
                try
                {
                    if (Winose.IsRunning)
                    {
                        Winose.Stop();
                        // Winose is cleared only after Stop returns; if Stop throws, the reference
                        // is kept and just a warning is logged.
                        Winose = null;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn("Failed to stop Winose instance, " + ex.Message);
                }
            }
        }

        private void LegacyExportButton_Click(object sender, RoutedEventArgs e)
        {
            var exportDialog = new ExportDialog()
            {
                Owner = this
            };

            // ShowDialog blocks this window until the export dialog closes.
            exportDialog.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (Winose != null && Winose.IsRunning)
            {
                // Cancel is the default result, so dismissing the box without choosing OK keeps
                // the window open and the server running.
                if (MessageBox.Show(this, Properties.Resources.ExitWarning, Properties.Resources.WarningLabel, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
                else
                {
                    // This Stop call has no try/catch around it, and Winose is left set.
                    Winose.Stop();
                }
            }
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            // Shown modally and owned by this window, like the export dialog.
            var aboutDialog = new AboutDialog()
            {
                Owner = this
            };

            aboutDialog.ShowDialog();
        }
    }
}
