/*
 * Starts a configured binary with its standard output and error redirected, passes each received
 * line to the configured logger, and raises PropertyChanged for IsRunning when the process starts,
 * exits on its own or is stopped. Output and exit events arrive on threads other than the
 * caller's, so PropertyChanged handlers may run off the UI thread. Stop relies on the process
 * stored by a successful Start.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace WinoseLauncher.ProcessUtils
{
    // <summary>
    // Runs a configured process without a window and passes its output to the configured logger
    // </summary>
    public class ProcessWrapper : INotifyPropertyChanged
    {
        private readonly ProcessConfiguration _configuration;
        private Process _process;

        /// <summary>
        /// False before any Start, because _process is still null, and false again once the process
        /// has exited.
        /// </summary>
        public bool IsRunning => _process != null && !_process.HasExited;

        public event PropertyChangedEventHandler PropertyChanged;

        public ProcessWrapper(ProcessConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void Start()
        {
            var process = new Process()
            {
                StartInfo =
                {
                    FileName = _configuration.Binary,
                    Arguments = _configuration.Arguments,
                    WorkingDirectory = _configuration.WorkingDirectory,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                },
                EnableRaisingEvents = true
            };

            process.OutputDataReceived += Process_DataReceived;
            process.ErrorDataReceived += Process_DataReceived;
            // Handlers are attached before Start so an early exit still reaches Process_Exited;
            // EnableRaisingEvents is what makes Exited fire at all.
            process.Exited += Process_Exited;
            process.Start();

            // Stored only after Start succeeds: if Start throws, for example on a missing binary,
            // no notice is raised and IsRunning is unchanged.
            _process = process;
            // The asynchronous reads can begin only after Start, and from then on deliver each
            // line to Process_DataReceived.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            OnIsRunningChanged();
        }

        /// <summary>
        /// Ends the process and waits until it has exited.
        /// </summary>
        public void Stop()
        {
            _process.Kill();
            // Waiting makes IsRunning read false when Stop returns; Exited also fires after the
            // kill, so listeners may see IsRunning twice.
            _process.WaitForExit();
            OnIsRunningChanged();
        }

        private void Process_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of the stream and is not logged.
            if (e.Data != null)
            {
                _configuration.LogHandler.Info(e.Data);
            }
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            // A script that fails with an error yields "Process exited with code 1", which the
            // tests wait for.
            _configuration.LogHandler.Info("Process exited with code " + ((Process)sender).ExitCode);
            OnIsRunningChanged();
        }

        private void OnIsRunningChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
        }
    }
}
