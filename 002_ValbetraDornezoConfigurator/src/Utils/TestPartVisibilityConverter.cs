using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.Utils {
    /// <summary>
    /// Одностороний конвертер: части страницы тестирования -> видимость вкладки.
    /// </summary>
    /// <remarks>
    /// Visible, если среди частей есть часть с Id, переданным в параметре; иначе Collapsed.
    /// В обратную сторону - конвертер значения невозможен, и выбрасывает исключение.
    /// </remarks>
    [ValueConversion(typeof(IEnumerable<TestPartViewModel>), typeof(Visibility))]
    public class TestPartVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            var parts = value as IEnumerable<TestPartViewModel>;
            return parts != null && parts.Any(part => part.Id.Equals(parameter)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
