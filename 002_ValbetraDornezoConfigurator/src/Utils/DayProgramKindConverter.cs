using System;
using System.Windows.Data;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.Utils {
    /// <summary>Конвертер для обработки типа- день недели в локализованное</summary>
    public class DayProgramKindConverter : IValueConverter {
        #region Implementation of IValueConverter
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The value is cast straight to DayProgramKind, so a null or a value of another type
            // throws before any case is reached.
            switch ((DayProgramKind)value) {
                // Each day maps to its localized column header, and the two grouped kinds (work
                // days and the weekend one) have headers of their own.
                case DayProgramKind.Sunday:
                    return Resources.WeekProgramEditor_SundayColumnHeader;
                case DayProgramKind.Monday:
                    return Resources.WeekProgramEditor_MondayColumnHeader;
                case DayProgramKind.Tuesday:
                    return Resources.WeekProgramEditor_TuesdayColumnHeader;
                case DayProgramKind.Wednesday:
                    return Resources.WeekProgramEditor_WednesdayColumnHeader;
                case DayProgramKind.Thursday:
                    return Resources.WeekProgramEditor_ThursdayColumnHeader;
                case DayProgramKind.Friday:
                    return Resources.WeekProgramEditor_FridayColumnHeader;
                case DayProgramKind.Saturday:
                    return Resources.WeekProgramEditor_SaturdayColumnHeader;
                case DayProgramKind.WorkDay:
                    return Resources.WeekProgramEditor_WorkDaysColumnHeader;
                case DayProgramKind.WeekandDay:
                    return ResourcesUniq.WeekProgramEditor_WeekendColumnHeader;
                // Any DayProgramKind value not listed here throws, so adding a member to the enum
                // needs a matching case.
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }
        
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // One-way only; the header text cannot be turned back into a day kind.
            throw new NotSupportedException();
        }
        #endregion
    }
}
