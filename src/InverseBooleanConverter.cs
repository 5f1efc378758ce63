/*
 * WPF binding converter that negates a boolean in both directions, e.g. enabling a control while a
 * bool property is false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinoseLauncher
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if value is null or not a bool.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
