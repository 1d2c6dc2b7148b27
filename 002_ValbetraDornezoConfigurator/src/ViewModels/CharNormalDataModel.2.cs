/*
 * Plain holder for one sample of readings, with a timestamp kept both as a DateTime and as display
 * text. Apart from SetTimeStamp, its members are auto-properties with no checks.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class CharNormalDataModel
    {
        /// <summary>
        /// DateTime.MinValue marks a missing time and is shown as dashes. Any other value is
        /// formatted as 24-hour hours, minutes and seconds, for example 14:05:09, and the date is
        /// dropped. Both timestamp properties have private setters, so they only change together
        /// here.
        /// </summary>
        public void SetTimeStamp(DateTime dt)
        {
            TimeStampValue = dt;
            TimeStamp = dt == DateTime.MinValue ? "--:--:--" : dt.ToString("HH:mm:ss");
        }

        public DateTime TimeStampValue { get; private set; }
        public string TimeStamp { get; private set; }

        /// <summary>
        /// ЗАКРЫТА=0 (канал 1)
        /// </summary>
        public double HALByp_F { get; set; }

        /// <summary>
        /// ЗАКРЫТА=0 (канал 2)
        /// </summary>
        public double HALByp_R { get; set; }

        /// <summary>
        /// Состояние работы байпаса 0-закрыт, 1-открывается, 2-закрывается, 3-открыт
        /// </summary>
        public double BypassState { get; set; }

        public double HALDI1 { get; set; }

        public double HALDI2 { get; set; }

        public double RamIdxT5 { get; set; }
        public double RamIdxT1 { get; set; }
        public double RamIdxT2 { get; set; }
        public double RamIdxT3 { get; set; }

        public double RamIdxT4 { get; set; }

        ///Вход1-1 Поток
        public double HALPressIN1 { get; set; }

        ///Вход1-2 Поток
        public double HALPressIN2 { get; set; }

        public double HALTaho1 { get; set; }

        public double HALTaho2 { get; set; }

        public double RamIdxRh3Corrected { get; set; }

        public double VOC { get; set; }

        public double HACCO2Val { get; set; }

        public double PreheaterDutyCycle { get; set; }
    }
}
