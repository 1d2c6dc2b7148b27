using System;
using System.Windows;
using System.Windows.Data;

namespace Valbetra.Dornezo.Configurator.Utils {
    /// <summary>
    /// Конвертер значения типа bool или его производных в <see cref="Visibility"/>.
    /// </summary>
    /// <remarks>
    /// При получении значения = true - <see cref="IMultiValueConverter.Convert"/> возвращает
    /// <see cref="Visibility.Visible"/> для значения = false-
    /// <see cref="Visibility.Collapsed"/>.
    /// Конвертация в обратном порядке - <see cref="IMultiValueConverter.ConvertBack"/>
    /// выбрасывает исколючение <see cref="NotSupportedException"/>.
    /// </remarks>
    public sealed class BooleanToVisibilityMultyConverter : IMultiValueConverter {
        #region Implementation of IMultiValueConverter
        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <param name="values">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        ///     A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public Object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // All values must parse as true for Visible; the first null, non-boolean or false
            // value collapses the element. An empty array has nothing to reject and yields
            // Visible.
            foreach (var v in values) {
                bool bval;
                // The value goes through ToString and bool.TryParse, so a string such as "True"
                // counts as true while numbers such as 1 do not parse and collapse.
                if (v == null || !bool.TryParse(v.ToString(), out bval) || !bval) {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }
        /// <summary>
        /// Конвертация в обратном порядке.
        /// </summary>
        /// <param name="value">Значение для конвертации в обратном порядке.</param>
        /// <param name="targetTypes">Тип значения, которое необходимо возвратить.</param>
        /// <param name="parameter">Парамер для конвертации.</param>
        /// <param name="culture">Культуры библиотек конвертера.</param>
        /// <exception cref="NotSupportedException">Исключение, конвертация в обратном порядке запрещена.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            // The converter is one-way; a TwoWay binding that pushes a value back throws here.
            throw new NotSupportedException("Not supported");
        }
        #endregion
    }
}
