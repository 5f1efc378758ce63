/*
 * WPF application class; the assembly attribute loads log4net configuration from XML.
 */
using System.Windows;

[assembly: log4net.Config.XmlConfigurator]

namespace WinoseLauncher
{
    // <summary>
    // App
    // </summary>
    public partial class App : Application
    {

        public App()
        {
        }
    }
}
