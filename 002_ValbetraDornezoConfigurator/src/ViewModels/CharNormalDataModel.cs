/*
 * Chart point after normalization, with every signal as a Double axis position and the time kept
 * both as a DateTime and as display text.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public class CharNormalDataModel
   {
      public DateTime TimeStampValue { get; private set; }

      public Double BypassState { get; set; }
      public Double HACCO2Val { get; set; }
      public Double HALByp_F { get; set; }
      public Double HALByp_R { get; set; }
      public Double HALDI1 { get; set; }
      public Double HALDI2 { get; set; }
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

      public Double VOC { get; set; }
      public String TimeStamp { get; private set; }

      /// <summary>
      /// This is the only way to set both time properties, so they always stay in step.
      /// DateTime.MinValue shows as --:--:--, and any other time shows as 24-hour hours, minutes
      /// and seconds, e.g. 14:05:09.
      /// </summary>
      public void SetTimeStamp(DateTime dt)
      {
         TimeStampValue = dt;
         TimeStamp = dt == DateTime.MinValue ? "--:--:--" : dt.ToString("HH:mm:ss");
      }
   }
}
