/*
 * Chart point as read from a history log entry, before normalization: digital signals as booleans,
 * analog readings as clamped Doubles, the entry time, and the bypass state already mapped to a 0
 * to 4 axis code.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public class ChartDataModel
   {
      public Boolean HALByp_F { get; set; }
      public Boolean HALByp_R { get; set; }
      public Boolean HALDI1 { get; set; }
      public Boolean HALDI2 { get; set; }
      public Boolean HALLeft { get; set; }
      public Boolean HALRight { get; set; }

      public Double HACCO2Val { get; set; }
      public Double HALPressIN1 { get; set; }
      public Double HALPressIN2 { get; set; }
      public Double HALTaho1 { get; set; }
      public Double HALTaho2 { get; set; }
      public Double PreheaterDutyCycle { get; set; }

      public Double RamIdxRh3Corrected { get; set; }
      public Double RamIdxT1 { get; set; }
      public Double RamIdxT2 { get; set; }
      public Double RamIdxT3 { get; set; }
      public Double RamIdxT4 { get; set; }
      public Double RamIdxT5 { get; set; }

      public DateTime TimeStamp { get; set; }
      public Double VOC { get; set; }

      /// <summary>
      /// Holds 0 for an unknown raw code, or else 1 to 4 from NormalBypassBool.
      /// </summary>
      public UInt32 BypassState {get; set;}
   }
}
