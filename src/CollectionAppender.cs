using System;
using System.Windows.Controls;
using log4net.Appender;
using log4net.Core;

namespace WinoseLauncher
{
    // <summary>
    // log4net appender that writes each event into the log box of the main window
    // </summary>
    public class CollectionAppender : AppenderSkeleton
    {
        public TextBox LogBox { get; set; }

        /// <summary>
        /// Events arrive on other threads; BeginInvoke does not wait, as Invoke would deadlock while
        /// the UI thread waits for the server to stop.
        /// </summary>
        protected override void Append(LoggingEvent loggingEvent)
        {
            var logBox = LogBox;
            var text = RenderLoggingEvent(loggingEvent);

            logBox?.Dispatcher.BeginInvoke(new Action(() =>
            {
                logBox.AppendText(text);
                logBox.ScrollToEnd();
            }));
        }
    }
}
