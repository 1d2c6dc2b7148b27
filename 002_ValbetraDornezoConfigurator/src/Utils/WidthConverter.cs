/*
 * One-way value converter that divides the bound value by the converter parameter, both parsed
 * from their string forms with the current culture: value 300 and parameter 3 give 100.0.
 */
using System;
using System.Windows.Data;

namespace Valbetra.Dornezo.Configurator.Utils
{
    internal class WidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return double.Parse(value.ToString()) / double.Parse(parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
