/*
 * Supplies fixed label tables that put discrete states at whole-number axis positions, and a
 * one-way WPF converter base that turns a position into its label. Each table has 18 entries at
 * positions 0 to 17. Positions 0 and 17 carry empty labels, and positions 1 to 16 repeat a short
 * cycle of localized state names. A converter subclass chooses which table to use by overriding
 * GetLabels.
 */
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core.Containers;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public static class AxisDefine
    {
        /// <summary>
        /// Two labels alternate, so the odd positions 1 to 15 read Off and the even positions 2 to
        /// 16 read On.
        /// </summary>
        private static readonly AxisLabels[] DigLabels = new AxisLabels[]
        {
            new AxisLabels(string.Empty,                0.0),
            new AxisLabels(Resources.Axis_DigLabels_Off, 1.0),
            new AxisLabels(Resources.Axis_DigLabels_On,  2.0),
            new AxisLabels(Resources.Axis_DigLabels_Off, 3.0),
            new AxisLabels(Resources.Axis_DigLabels_On,  4.0),
            new AxisLabels(Resources.Axis_DigLabels_Off, 5.0),
            new AxisLabels(Resources.Axis_DigLabels_On,  6.0),
            new AxisLabels(Resources.Axis_DigLabels_Off, 7.0),
            new AxisLabels(Resources.Axis_DigLabels_On,  8.0),
            new AxisLabels(Resources.Axis_DigLabels_Off, 9.0),
            new AxisLabels(Resources.Axis_DigLabels_On, 10.0),
            new AxisLabels(Resources.Axis_DigLabels_Off,11.0),
            new AxisLabels(Resources.Axis_DigLabels_On, 12.0),
            new AxisLabels(Resources.Axis_DigLabels_Off,13.0),
            new AxisLabels(Resources.Axis_DigLabels_On, 14.0),
            new AxisLabels(Resources.Axis_DigLabels_Off,15.0),
            new AxisLabels(Resources.Axis_DigLabels_On, 16.0),
            new AxisLabels(string.Empty,               17.0)
        };

        /// <summary>
        /// Cycles through four labels, so position p in 1 to 16 gets label number (p - 1) mod 4.
        /// For example, 1, 5, 9 and 13 are Ok, and 4, 8, 12 and 16 are Big.
        /// </summary>
        private static readonly AxisLabels[] ErrorLabels = new AxisLabels[]
        {
            new AxisLabels(string.Empty,                     0.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Ok,    1.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Incorrect,  2.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Small, 3.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Big,   4.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Ok,    5.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Incorrect,  6.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Small, 7.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Big,   8.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Ok,    9.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Incorrect, 10.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Small, 11.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Big,   12.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Ok,    13.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Incorrect, 14.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Small, 15.0),
            new AxisLabels(Resources.Axis_ErrorLabels_Big,   16.0),
            new AxisLabels(string.Empty,                    17.0)
        };

        /// <summary>
        /// Uses the same four-step cycle as ErrorLabels, in the order closed, closing, opening,
        /// opened; for example, position 7 is opening.
        /// </summary>
        private static readonly AxisLabels[] BypassLabels = new AxisLabels[]
        {
            new AxisLabels(string.Empty,                      0.0),
            new AxisLabels(Resources.BypassSettings_BypassClosedTitle,  1.0),
            new AxisLabels(Resources.BypassSettings_BypassClosingTitle, 2.0),
            new AxisLabels(Resources.BypassSettings_BypassOpeningTitle, 3.0),
            new AxisLabels(Resources.BypassSettings_BypassOpenedTitle,  4.0),
            new AxisLabels(Resources.BypassSettings_BypassClosedTitle,  5.0),
            new AxisLabels(Resources.BypassSettings_BypassClosingTitle, 6.0),
            new AxisLabels(Resources.BypassSettings_BypassOpeningTitle, 7.0),
            new AxisLabels(Resources.BypassSettings_BypassOpenedTitle,  8.0),
            new AxisLabels(Resources.BypassSettings_BypassClosedTitle,  9.0),
            new AxisLabels(Resources.BypassSettings_BypassClosingTitle, 10.0),
            new AxisLabels(Resources.BypassSettings_BypassOpeningTitle, 11.0),
            new AxisLabels(Resources.BypassSettings_BypassOpenedTitle,  12.0),
            new AxisLabels(Resources.BypassSettings_BypassClosedTitle,  13.0),
            new AxisLabels(Resources.BypassSettings_BypassClosingTitle, 14.0),
            new AxisLabels(Resources.BypassSettings_BypassOpeningTitle, 15.0),
            new AxisLabels(Resources.BypassSettings_BypassOpenedTitle,  16.0),
            new AxisLabels(string.Empty,                     17.0),
        };

        /// <summary>
        /// Each property returns the shared static array itself, not a copy.
        /// </summary>
        public static AxisLabels[] DigitalAxis { get { return DigLabels; } }
        public static AxisLabels[] ErrorAxis { get { return ErrorLabels; } }
        public static AxisLabels[] BypassAxis { get { return BypassLabels; } }
    }

    /// <summary>
    /// Pairs a label with its axis position. The base class types First as object, but this
    /// constructor only ever stores a string there, and ToString relies on that.
    /// </summary>
    public class AxisLabels : Pair<object, double>
    {
        public AxisLabels(string f, double s)
        {
            First = f;
            Second = s;
        }

        public override string ToString()
        {
            return (string)First;
        }
    }

    public abstract class AxisValueToLabelConverter : IValueConverter
    {
        /// <summary>
        /// Called on every Convert, so an override should return an existing array, such as those
        /// in AxisDefine, rather than build a new one each time.
        /// </summary>
        protected abstract AxisLabels[] GetLabels();

        [Localizable(false)]
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value == null)
                return "null value";

            // The unboxing cast needs the bound value to be a boxed double; a boxed int or a
            // string throws InvalidCastException.
            var doubleValue = (double)value;

            // Matches within 0.1 rather than exactly, so values with floating-point noise still
            // find their label. For example, 2.96 finds position 3, while 3.5 matches nothing. If
            // several entries match, the first in table order wins.
            var first = (from label in GetLabels()
                         where Math.Abs(label.Second - doubleValue) < 0.1
                         select label).FirstOrDefault();

            if (first != null)
                return first.First;

            // Null and unmatched inputs produce these fixed texts instead of throwing.
            // Localizable(false) marks the texts as not meant for translation.
            return "not found";
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Labels repeat within each table, so a label cannot be mapped back to a single
            // position.
            throw new NotSupportedException();
        }
    }
}
