using System;
using System.Windows.Data;

namespace Valbetra.Dornezo.Configurator.Utils {
    /// <summary>
    /// Одностороний конвертер значения типа bool.
    /// </summary>
    /// <remarks>
    /// На значение bool true -> false, false -> true.
    /// В обратную сторону - конвертер значения невозможен, и выбрасывает исключение.
    /// </remarks>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolNotConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            // The target type must be exactly bool; binding this converter to a property of any
            // other type throws.
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            // A null or non-bool value fails this cast and throws.
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            // One-way only; writing back through the binding throws.
            throw new NotSupportedException();
        }
    }
}
