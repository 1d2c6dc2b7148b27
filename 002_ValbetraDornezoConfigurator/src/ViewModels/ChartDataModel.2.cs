/*
 * Holds one raw chart sample before NormalizeData turns it into a plot point. It is built from a
 * history log entry by ChartDataFactory.CreateData, or generated by CreateRandomData.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ChartDataModel
    {
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Holds the plot index from NormalBypassBool (0 to 4), not the raw bypass code.
        /// </summary>
        public uint BypassState { get; set; }
        public Boolean HALByp_F { get; set; }
        public Boolean HALByp_R { get; set; }
        public Boolean HALDI1 { get; set; }
        public Boolean HALDI2 { get; set; }
        public Boolean HALLeft { get; set; }
        public Boolean HALRight { get; set; }
        public double RamIdxT5 { get; set; }
        public double RamIdxT1 { get; set; }
        public double RamIdxT2 { get; set; }
        public double RamIdxT3 { get; set; }
        public double RamIdxT4 { get; set; }
        public double HALPressIN1 { get; set; }
        public double HALPressIN2 { get; set; }
        public double HALTaho1 { get; set; }
        public double HALTaho2 { get; set; }
        public double RamIdxRh3Corrected { get; set; }
        public double VOC { get; set;}
        public double HACCO2Val { get; set; }
        public double PreheaterDutyCycle { get; set; }
    }
}
