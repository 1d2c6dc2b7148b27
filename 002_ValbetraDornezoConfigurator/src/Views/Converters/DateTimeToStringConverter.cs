/*
 * Formats a DateTime for WPF bindings. A converter parameter is used as a composite format string
 * with the binding's culture; without one, a fixed day.month.year time pattern is used.
 * ConvertBack returns null.
 */
using System.Windows;

namespace Valbetra.Dornezo.Configurator.Views.Converters
{
	using System;
    using System.Windows.Data;
    using System.Windows.Controls;

	[ValueConversion(typeof(DateTime), typeof(string))]
	public class DateTimeToStringConverter : IValueConverter
	{
		public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			var dateStr = parameter as String;
			if (String.IsNullOrEmpty(dateStr))
			{
				// The value is unboxed to DateTime, so any other type throws InvalidCastException.
				return ((DateTime)value).ToString("dd.MM.yyyy HH:mm:ss");
			}
			else
			{
				// The parameter is a whole format string: "{0:yyyy}" gives the year alone.
				return String.Format(culture, dateStr, value);
			}
		}
		
		public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
