/*
 * Exposes the launcher's persisted user settings as bindable properties for the GUI. Each setter
 * writes through to Properties.Settings.Default, saves immediately and raises PropertyChanged, so
 * no separate copy of the values is kept here. The constructor also builds the time zone list from
 * a resource and seeds a default time zone when none is stored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using WinoseLauncher.Properties;

namespace WinoseLauncher
{
    // <summary>
    // Simple class with data that can be bound in the GUI
    // </summary>
    public class LauncherSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled once in the constructor with one entry per line of the timezones resource, blank
        /// lines included.
        /// </summary>
        public List<string> AvailableTimeZones { get; }
        public string DatabasePath
        {
            get => Properties.Settings.Default.DatabasePath;
            set
            {
                Properties.Settings.Default.DatabasePath = value;
                Properties.Settings.Default.Save();

                OnPropertyChanged();
                // HasDataBasePath is derived from DatabasePath, so its change is announced too and
                // controls bound to it re-evaluate.
                OnPropertyChanged(nameof(HasDataBasePath));
            }
        }

        /// <summary>
        /// Checks the disk on every read, so it can turn false if the folder is removed later,
        /// without any PropertyChanged being raised.
        /// </summary>
        public bool HasDataBasePath => Directory.Exists(DatabasePath);

        public int HttpPort
        {
            get => Properties.Settings.Default.HttpPort;
            set
            {
                Properties.Settings.Default.HttpPort = value;
                Properties.Settings.Default.Save();

                OnPropertyChanged();
            }
        }

        public string TimeZone
        {
            get => Properties.Settings.Default.TimeZone;
            set
            {
                Properties.Settings.Default.TimeZone = value;
                Properties.Settings.Default.Save();

                OnPropertyChanged();
            }
        }

        public bool OpenBrowserOnStartup
        {
            get => Properties.Settings.Default.OpenBrowserOnStartup;
            set
            {
                Properties.Settings.Default.OpenBrowserOnStartup = value;
                Properties.Settings.Default.Save();

                OnPropertyChanged();
            }
        }
        
        public bool AutoStart
        {
            get => Properties.Settings.Default.AutoStart;
            set
            {
                Properties.Settings.Default.AutoStart = value;
                Properties.Settings.Default.Save();

                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LauncherSettings()
        {
            using (var reader = new StringReader(Resources.timezones))
            {
                AvailableTimeZones = new List<string>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    AvailableTimeZones.Add(line);
                }
            }

            // Going through the setter saves the default at once; the PropertyChanged it raises
            // has no subscribers yet inside the constructor.
            if (string.IsNullOrEmpty(TimeZone))
            {
                TimeZone = "Europe/Berlin";
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, e.g. a call from the HttpPort
        /// setter raises the event for "HttpPort".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
