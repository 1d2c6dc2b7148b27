/*
 * Turns week-program hour states into fixed display labels through the GetGuiName extension
 * method, and declares a one-way value converter whose Convert returns null for any input and
 * whose ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;

using Valbetra.Dornezo.Configurator.Models;

namespace Valbetra.Dornezo.Configurator.Utils
{

    /// <summary>
    /// Converter from program day type state to desigated string
    /// </summary>
    public sealed class WeepProgramHourStateConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// The labels are constant strings rather than resource lookups, so they stay the same under
    /// any UI culture.
    /// </summary>
    public static class WeepProgramHourStateUtility
    {

        private const string NoneName = "Speed 0";

        private const string Fs1Name = "Speed 1";
        private const string Fs2Name = "Speed 2";
        private const string Fs3Name = "Speed 3";
        private const string Fs4Name = "Speed 4";
        private const string D1Name = "Auto";
        private const string D2Name = "D 2";
        private const string D3Name = "D 3";
        private const string D4Name = "D 4";
        private const string D5Name = "D 5";
        private const string IncorrectName = "BUG";

        /// <summary>
        /// FanStep1 to FanStep4 show as Speed 1 to Speed 4, Demand1 as Auto, and Demand2 to Demand5
        /// as D 2 to D 5. Any other value, such as an out-of-range cast from raw data, reaches the
        /// default branch and gets the fallback label instead of an exception.
        /// </summary>
        public static string GetGuiName(this WeekProgramHourState wphs)
        {
            switch (wphs)
            {
                case WeekProgramHourState.None:
                    return NoneName;
                case WeekProgramHourState.FanStep1:
                    return Fs1Name;
                case WeekProgramHourState.FanStep2:
                    return Fs2Name;
                case WeekProgramHourState.FanStep3:
                    return Fs3Name;
                case WeekProgramHourState.FanStep4:
                    return Fs4Name;
                case WeekProgramHourState.Demand1:
                    return D1Name;
                case WeekProgramHourState.Demand2:
                    return D2Name;
                case WeekProgramHourState.Demand3:
                    return D3Name;
                case WeekProgramHourState.Demand4:
                    return D4Name;
                case WeekProgramHourState.Demand5:
                    return D5Name;
                default:
                    return IncorrectName;
            }
        }
    }
}
