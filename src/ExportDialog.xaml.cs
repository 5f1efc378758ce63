/*
 * Lets the user pick a legacy installation folder and an export destination, then runs a bundled
 * batch script that performs the export. Both paths are bound to the dialog itself through
 * INotifyPropertyChanged and are stored via FileUtils.EnsureBackslash, because folder and file
 * names are appended to them directly. Starting checks the legacy folder and the destination,
 * shows a progress panel, disables the dialog and passes every path to the script as quoted
 * environment variables. When the script's process exits, its handler hides the panel and
 * re-enables the dialog on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace WinoseLauncher
{
    // <summary>
    // Interaction logic for ExportDialog.xaml
    // </summary>
    public partial class ExportDialog : INotifyPropertyChanged
    {
        private string _legacyLocation;
        private string _exportDestination;

        public string LegacyLocation
        {
            get => _legacyLocation;
            set
            {
                // StartExportButton_Click appends names such as "docs" straight onto this value
                // with no separator, so the stored form must end in one.
                _legacyLocation = FileUtils.EnsureBackslash(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LegacyLocation"));
            }
        }

        public string ExportDestination
        {
            get => _exportDestination;
            set
            {
                _exportDestination = FileUtils.EnsureBackslash(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ExportDestination"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ExportDialog()
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this dialog's own properties as soon as they are created.
            DataContext = this;

            InitializeComponent();
        }

        private void SelectLegacyLocationButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog()
            {
                IsFolderPicker = true,
                Multiselect = false
            };

            var dialogResult = dialog.ShowDialog();

            // The property changes only when the picker returns Ok, so cancelling keeps the
            // previously chosen folder.
            if (dialogResult == CommonFileDialogResult.Ok)
            {
                LegacyLocation = dialog.FileName;
            }
        }
        private void SelectExportDestinationButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog()
            {
                IsFolderPicker = true,
                Multiselect = false
            };

            var dialogResult = dialog.ShowDialog();

            if (dialogResult == CommonFileDialogResult.Ok)
            {
                ExportDestination = dialog.FileName;
            }
        }

        private void StartExportButton_Click(object sender, RoutedEventArgs e)
        {

            // The legacy folder is checked first, and a failure returns before anything is shown
            // or launched.
            if (!FileUtils.CheckWinoseLocation(LegacyLocation))
            {
                MessageBox.Show(this, Properties.Resources.NoValidWinoseError, Properties.Resources.ErrorLabel, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only a null or empty destination is rejected here, with the not-writable message;
            // any other value is passed on as it is.
            if (string.IsNullOrEmpty(ExportDestination))
            {
                MessageBox.Show(this, Properties.Resources.PathNotWritable, Properties.Resources.ErrorLabel, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // The panel is shown before launching, so the catch below hides it again if any
                // later step throws.
                ExportRunningPanel.Visibility = Visibility.Visible;

                // The script is resolved relative to the executable's base path, not the current
                // directory.
                var exportScript = FileUtils.EnsureBackslash(FileUtils.ExecutableBasePath) + "Assets\\export.bat";

                // UseShellExecute must be false for StartInfo.EnvironmentVariables to take effect,
                // and EnableRaisingEvents must be true for Exited to be raised.
                var exportProcess = new Process()
                {
                    StartInfo = {
                        CreateNoWindow = false,
                        FileName = exportScript,
                        UseShellExecute = false
                        },
                        EnableRaisingEvents = true
                    };

                // Each value is wrapped in double quotes so paths with spaces stay single tokens
                // when the script expands them; with LegacyLocation C:\Old\ this gives
                // "C:\Old\docs".
                var legacyFolderDocs = "\"" + LegacyLocation + "docs\"";
                var exportFolderDocs = "\"" + ExportDestination + "docs\"";
                var exportTargetFile = "\"" + ExportDestination + "export.json\"";
                var cmdToRun = "\"" + LegacyLocation + "python\\python\"";
                var cmdArgs = "\"" + LegacyLocation + "winose\\manage.py\"";

                // EnvironmentVariables starts as a copy of the launcher's environment, so Add
                // throws if one of these names is already defined there, which lands in the catch
                // below.
                exportProcess.StartInfo.EnvironmentVariables.Add("LEGACY_FOLDER", "\"" + LegacyLocation + "\"");
                exportProcess.StartInfo.EnvironmentVariables.Add("EXPORT_DESTINATION", "\"" + ExportDestination + "\"");
                exportProcess.StartInfo.EnvironmentVariables.Add("LEGACY_FOLDER_DOCS", legacyFolderDocs);
                exportProcess.StartInfo.EnvironmentVariables.Add("EXPORT_DESTINATION_DOCS", exportFolderDocs);
                exportProcess.StartInfo.EnvironmentVariables.Add("EXPORT_TARGET_FILE", exportTargetFile);
                exportProcess.StartInfo.EnvironmentVariables.Add("CMD_TO_RUN", cmdToRun);
                exportProcess.StartInfo.EnvironmentVariables.Add("CMD_ARGS", cmdArgs);
                // Tells Django which settings module manage.py loads.
                exportProcess.StartInfo.EnvironmentVariables.Add("DJANGO_SETTINGS_MODULE", "wnsq.settings_prod");

                // The handler is attached before Start so an exit that happens right away is still
                // reported.
                exportProcess.Exited += ExportProcess_Exited;
                exportProcess.Start();

                // The dialog is disabled only after Start has returned, so a failed launch never
                // leaves it disabled.
                IsEnabled = false;
            }
            catch (Exception ex)
            {
                MainWindow.Logger.Error("Failed to launch export script: " + ex.Message);

                IsEnabled = true;
                ExportRunningPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Exited is raised on a worker thread, so the process is disposed here and the UI changes
        /// are marshalled back through Dispatcher.Invoke.
        /// </summary>
        private void ExportProcess_Exited(object sender, EventArgs e)
        {
            MainWindow.Logger.Info("Export process exited.");
            ((Process)sender).Dispose();

            Dispatcher.Invoke(() =>
            {
                ExportRunningPanel.Visibility = Visibility.Hidden;
                IsEnabled = true;
            });
        }
    }
}
