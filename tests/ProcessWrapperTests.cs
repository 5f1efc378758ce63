/*
 * Runs runner.py with python3 through ProcessWrapper, keeps the process output in an in-memory
 * log4net appender and records every PropertyChanged name. The tests cover starting, logging,
 * answering over HTTP and stopping, then a server that fails by itself and a binary that cannot
 * start. xUnit makes a new instance for each test, so each test has its own appender and list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using WinoseLauncher.ProcessUtils;
using Xunit;

namespace WinoseLauncher.Tests
{
    // <summary>
    // Starts stubs/runner.py through ProcessWrapper as StartStopButton_Click starts the server
    // </summary>
    public class ProcessWrapperTests
    {
        private readonly MemoryAppender _log = new MemoryAppender();
        private readonly List<string> _changes = new List<string>();

        private ProcessWrapper CreateWrapper(string binary, string port, string folder)
        {
            // A repository named by a new Guid keeps this wrapper's events apart from every other
            // repository.
            var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
            BasicConfigurator.Configure(repository, _log);

            // Walks up from the test output folder one level at a time until a folder holding
            // stubs/runner.py is found, so the bare "runner.py" argument resolves in the working
            // directory.
            var stubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(stubs, "stubs", "runner.py")))
            {
                stubs = Path.GetDirectoryName(stubs.TrimEnd(Path.DirectorySeparatorChar));
            }

            var wrapper = new ProcessWrapper(new ProcessConfiguration()
            {
                Arguments = String.Format("runner.py {0} {1} \"{2}\"", "Europe/Berlin", port, folder),
                WorkingDirectory = Path.Combine(stubs, "stubs"),
                Binary = binary,
                LogHandler = LogManager.GetLogger(repository.Name, "Winose")
            });
            wrapper.PropertyChanged += (sender, e) => _changes.Add(e.PropertyName);
            return wrapper;
        }

        private bool WaitForLog(string text)
        {
            // Output arrives asynchronously, so this polls up to 100 times at 100 ms, about ten
            // seconds in all.
            for (var i = 0; i < 100; i++)
            {
                if (_log.GetEvents().Any(e => e.RenderedMessage.Contains(text)))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void ServerStartsAnswersOnItsPortAndStops()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped so the
            // server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var folder = Path.Combine(Path.GetTempPath(), "launcher data");
            var wrapper = CreateWrapper("python3", port.ToString(), folder);

            wrapper.Start();

            Assert.True(wrapper.IsRunning);
            // Exactly one notice at this point, raised by Start itself.
            Assert.Equal(new[] { "IsRunning" }, _changes);
            Assert.True(WaitForLog("Serving time zone Europe/Berlin on port " + port + " with database folder " + folder));
            var page = new WebClient().DownloadString("http://127.0.0.1:" + port + "/");
            Assert.Contains("Europe/Berlin", page);
            Assert.Contains(folder, page);
            // The server's record of the request reaches the logger as well.
            Assert.True(WaitForLog("GET / "));

            wrapper.Stop();

            Assert.False(wrapper.IsRunning);
            // Only the last notice is checked, because Stop and the Exited handler can both raise
            // one.
            Assert.Equal("IsRunning", _changes.Last());
        }

        [Fact]
        public void ServerThatEndsByItselfLogsItsErrorsAndExit()
        {
            // A port that is not a number makes the script fail by itself, with a ValueError and
            // exit code 1.
            var wrapper = CreateWrapper("python3", "no-port", "");

            wrapper.Start();

            Assert.True(WaitForLog("Process exited with code 1"));
            Assert.True(WaitForLog("ValueError"));
            Assert.False(wrapper.IsRunning);
            // Two notices: one from Start and one from Process_Exited.
            Assert.Equal(new[] { "IsRunning", "IsRunning" }, _changes);
        }

        [Fact]
        public void BinaryThatCannotStartThrows()
        {
            var wrapper = CreateWrapper(Path.Combine(Path.GetTempPath(), "missing", "python.exe"), "8000", "");

            // Process.Start throws Win32Exception for the missing binary, so the wrapper stores no
            // process and raises nothing.
            Assert.ThrowsAny<Win32Exception>(() => wrapper.Start());
            Assert.False(wrapper.IsRunning);
            Assert.Empty(_changes);
        }
    }
}
