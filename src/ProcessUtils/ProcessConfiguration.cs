using log4net;

namespace WinoseLauncher.ProcessUtils
{
    // <summary>
    // What ProcessWrapper starts, where, and the logger that takes its output
    // </summary>
    public class ProcessConfiguration
    {
        public string Binary { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public ILog LogHandler { get; set; }
    }
}
