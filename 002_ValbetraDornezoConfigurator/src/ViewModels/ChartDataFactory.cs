/*
 * Builds chart points from history log entries in two steps. CreateData reads an entry's params
 * into a ChartDataModel, clamping temperatures, voltages and tachometer readings to chart ranges,
 * mapping raw bypass codes and turning digital inputs into booleans. NormalizeData then turns that
 * model into a CharNormalDataModel whose digital signals sit at fixed offsets matching
 * AxisDefine.DigitalAxis and whose bypass state is a position on AxisDefine.BypassAxis. The Old
 * variants do the same without the bypass state, and CreateRandomData fills a model with random
 * values within the same ranges.
 */
using System;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public static class ChartDataFactory
   {
      /// <summary>
      /// Clamp bounds used by ConvertToTemp and ConvertToVoltage, and as scales for
      /// CreateRandomData.
      /// </summary>
      public const Double MaxTemper = 100;
      public const Double MinTemper = -35;
      public const Double MaxVolt = 3.3;
      public const Double MinVolt = 0;

      /// <summary>
      /// One generator shared by all CreateRandomData calls.
      /// </summary>
      private static readonly Random random = new Random();

      /// <summary>
      /// Turns a raw bypass code into an open flag: 255 and 64 give true, while 0, 32 and every
      /// other code give false.
      /// </summary>
      public static Boolean BypassToBool(UIntParam prm)
      {
         if (prm.Value == 0 || prm.Value == 32)
            return false;
         if (prm.Value == 255 || prm.Value == 64)
            return true;
         return false;
      }

      /// <summary>
      /// Any nonzero raw value counts as true.
      /// </summary>
      public static Boolean ConvertToBool(UIntParam prm)
      {
         return prm.Value != 0;
      }

      /// <summary>
      /// Clamps to 0 through maxvalue, e.g. with maxvalue 5000 a reading of 6000 gives 5000 and -3
      /// gives 0.
      /// </summary>
      public static Double ConvertToTaho(FloatParam prm, UInt32 maxvalue)
      {
         var value = prm.Value;
         if (value > maxvalue)
            return maxvalue;
         if (value < 0)
            return 0;
         return value;
      }

      /// <summary>
      /// Clamps to MinTemper through MaxTemper, so -40 gives -35 and 120 gives 100.
      /// </summary>
      public static Double ConvertToTemp(FloatParam prm)
      {
         var value = prm.Value;
         if (value > MaxTemper)
            return MaxTemper;
         if (value < MinTemper)
            return MinTemper;
         return value;
      }

      /// <summary>
      /// Casts the raw value straight to the enum with no range check, so unknown codes pass
      /// through as undefined enum values.
      /// </summary>
      public static TepmeratureErrors ConvertToTempError(UIntParam prm)
      {
         return (TepmeratureErrors)(Int32)prm.Value;
      }

      /// <summary>
      /// Clamps to 0 through MaxVolt, so 4.0 gives 3.3.
      /// </summary>
      public static Double ConvertToVoltage(FloatParam prm)
      {
         var value = prm.Value;
         if (value > MaxVolt)
            return MaxVolt;
         if (value < 0)
            return 0;
         return value;
      }

      /// <summary>
      /// Reads the params of a non-null entry. BypassActualState, RamIdxRh3Corrected, VOC,
      /// HACCO2Val and PreheaterDutyCycle become 0 when missing, while the other params are read
      /// without a null check.
      /// </summary>
      public static ChartDataModel CreateData(HistoryLogEntry entry, UInt32 maxRpmValue)
      {
         if (entry == null)
            throw new ArgumentNullException("entry");

         return new ChartDataModel
         {
            TimeStamp = entry.TimeStamp,
          
            HALByp_F = ConvertToBool(entry.HALByp_F),
            HALByp_R = ConvertToBool(entry.HALByp_R),
            BypassState = NormalBypassBool(entry.BypassActualState == null ? 0u : entry.BypassActualState.Value),
            HALDI1 = ConvertToBool(entry.HALDI1),
            HALDI2 = ConvertToBool(entry.HALDI2),
            RamIdxT5 = ConvertToTemp(entry.RamIdxT5),
            RamIdxT1 = ConvertToTemp(entry.RamIdxT1),
            RamIdxT2 = ConvertToTemp(entry.RamIdxT2),
            RamIdxT3 = ConvertToTemp(entry.RamIdxT3),
            RamIdxT4 = ConvertToTemp(entry.RamIdxT4),
            HALPressIN1 = ConvertToVoltage(entry.HALPressIN1),
            HALPressIN2 = ConvertToVoltage(entry.HALPressIN2),
            HALTaho1 = ConvertToTaho(entry.HALTaho1, maxRpmValue),
            HALTaho2 = ConvertToTaho(entry.HALTaho2, maxRpmValue),
            RamIdxRh3Corrected = entry.RamIdxRh3Corrected == null ? 0u : entry.RamIdxRh3Corrected.Value,
            VOC = entry.VOC == null ? 0u : entry.VOC.Value,
            HACCO2Val = entry.HACCO2Val == null ? 0u : entry.HACCO2Val.Value,
            PreheaterDutyCycle = entry.PreheaterDutyCycle == null ? 0u : entry.PreheaterDutyCycle.Value,
         };
      }

      /// <summary>
      /// Same as CreateData, except BypassState is never set and stays 0.
      /// </summary>
      public static ChartDataModel CreateDataOld(HistoryLogEntry entry, UInt32 maxRpmValue)
      {
         if (entry == null)
            throw new ArgumentNullException("entry");

         return new ChartDataModel
         {
            TimeStamp = entry.TimeStamp,
      
            HALByp_F = ConvertToBool(entry.HALByp_F),
            HALByp_R = ConvertToBool(entry.HALByp_R),
            HALDI1 = ConvertToBool(entry.HALDI1),
            HALDI2 = ConvertToBool(entry.HALDI2),
            RamIdxT5 = ConvertToTemp(entry.RamIdxT5),
            RamIdxT1 = ConvertToTemp(entry.RamIdxT1),
            RamIdxT2 = ConvertToTemp(entry.RamIdxT2),
            RamIdxT3 = ConvertToTemp(entry.RamIdxT3),
            RamIdxT4 = ConvertToTemp(entry.RamIdxT4),
            HALPressIN1 = ConvertToVoltage(entry.HALPressIN1),
            HALPressIN2 = ConvertToVoltage(entry.HALPressIN2),
            HALTaho1 = ConvertToTaho(entry.HALTaho1, maxRpmValue),
            HALTaho2 = ConvertToTaho(entry.HALTaho2, maxRpmValue),
            RamIdxRh3Corrected = entry.RamIdxRh3Corrected == null ? 0u : entry.RamIdxRh3Corrected.Value,
            VOC = entry.VOC == null ? 0u : entry.VOC.Value,
            HACCO2Val = entry.HACCO2Val == null ? 0u : entry.HACCO2Val.Value,
            PreheaterDutyCycle = entry.PreheaterDutyCycle == null ? 0u : entry.PreheaterDutyCycle.Value,
         };
      }

      /// <summary>
      /// True gives 1 and false gives 0, the unit step added to each digital signal's axis offset.
      /// </summary>
      public static Double NormalBool(Boolean value)
      {
         return value ? 1 : 0;
      }

      /// <summary>
      /// Maps raw bypass codes 0, 32, 64 and 255 to axis positions 1 to 4, the closed, closing,
      /// opening and opened labels of AxisDefine.BypassAxis. Any other code gives 0, which has an
      /// empty label.
      /// </summary>
      public static UInt32 NormalBypassBool(UInt32 value)
      {
         switch(value)
         {
            case 0:
               return 1;
            case 32:
               return 2;
            case 64:
               return 3;
            case 255:
               return 4;
            default:
               return 0;
         }
      }

      /// <summary>
      /// Returns the enum's integer value as a Double axis position.
      /// </summary>
      public static Double NormalError(TepmeratureErrors error)
      {
         return Convert.ToDouble((Int32)error);
      }

      /// <summary>
      /// Stacks the four digital signals at offsets 3, 5, 9 and 11, with bool_y_add at zero. For
      /// example, HALDI1 plots at 10 when true and 9 when false, matching on and off on the digital
      /// axis. Analog values pass through the identity Normal methods, and the rest are copied as
      /// is.
      /// </summary>
      public static CharNormalDataModel NormalizeData(ChartDataModel cdm)
      {
         var bool_y_add = 0;

         var cndm = new CharNormalDataModel
         {
            HALByp_F = NormalBool(cdm.HALByp_F) + (3 + bool_y_add),
            HALByp_R = NormalBool(cdm.HALByp_R) + (5 + bool_y_add),
            BypassState = cdm.BypassState,
            HALDI1 = NormalBool(cdm.HALDI1) + (9 + bool_y_add),
            HALDI2 = NormalBool(cdm.HALDI2) + (11 + bool_y_add),
            RamIdxT5 = NormalTemp(cdm.RamIdxT5),
            RamIdxT1 = NormalTemp(cdm.RamIdxT1),
            RamIdxT2 = NormalTemp(cdm.RamIdxT2),
            RamIdxT3 = NormalTemp(cdm.RamIdxT3),
            RamIdxT4 = NormalTemp(cdm.RamIdxT4),
            HALPressIN1 = NormalVoltage(cdm.HALPressIN1),
            HALPressIN2 = NormalVoltage(cdm.HALPressIN2),
            HALTaho1 = NormalTaho(cdm.HALTaho1),
            HALTaho2 = NormalTaho(cdm.HALTaho2),
            RamIdxRh3Corrected = cdm.RamIdxRh3Corrected,
            VOC = cdm.VOC,
            HACCO2Val = cdm.HACCO2Val,
            PreheaterDutyCycle = cdm.PreheaterDutyCycle,
         };
         // The time can only be set through SetTimeStamp, which also builds the display text, so
         // it runs after the initializer.
         cndm.SetTimeStamp(cdm.TimeStamp);
         return cndm;
      }

      /// <summary>
      /// Same as NormalizeData, but BypassState is not copied and stays 0, which has an empty
      /// bypass label.
      /// </summary>
      public static CharNormalDataModel NormalizeDataOld(ChartDataModel cdm)
      {
         var bool_y_add = 0;

         var cndm = new CharNormalDataModel
         {
            HALByp_F = NormalBool(cdm.HALByp_F) + (3 + bool_y_add),
            HALByp_R = NormalBool(cdm.HALByp_R) + (5 + bool_y_add),
            HALDI1 = NormalBool(cdm.HALDI1) + (9 + bool_y_add),
            HALDI2 = NormalBool(cdm.HALDI2) + (11 + bool_y_add),
            RamIdxT5 = NormalTemp(cdm.RamIdxT5),
            RamIdxT1 = NormalTemp(cdm.RamIdxT1),
            RamIdxT2 = NormalTemp(cdm.RamIdxT2),
            RamIdxT3 = NormalTemp(cdm.RamIdxT3),
            RamIdxT4 = NormalTemp(cdm.RamIdxT4),
            HALPressIN1 = NormalVoltage(cdm.HALPressIN1),
            HALPressIN2 = NormalVoltage(cdm.HALPressIN2),
            HALTaho1 = NormalTaho(cdm.HALTaho1),
            HALTaho2 = NormalTaho(cdm.HALTaho2),
            RamIdxRh3Corrected = cdm.RamIdxRh3Corrected,
            VOC = cdm.VOC,
            HACCO2Val = cdm.HACCO2Val,
            PreheaterDutyCycle = cdm.PreheaterDutyCycle,
         };
         cndm.SetTimeStamp(cdm.TimeStamp);
         return cndm;
      }

      /// <summary>
      /// Identity hooks; values are already clamped in the Convert methods.
      /// </summary>
      public static Double NormalTaho(Double value)
      {
         return value;
      }

      public static Double NormalTemp(Double temp)
      {
         return temp;
      }

      public static Double NormalVoltage(Double volt)
      {
         return volt;
      }

      /// <summary>
      /// Test data with random booleans, temperatures from 0 up to MaxTemper, voltages up to
      /// MaxVolt, tachometer values up to 5000 and the rest up to 1000 or 10000. BypassState stays
      /// 0 and the time is now.
      /// </summary>
      internal static ChartDataModel CreateRandomData()
      {
         return new ChartDataModel
         {
            TimeStamp = DateTime.Now,
            HALByp_F = random.NextDouble() > 0.5,
            HALByp_R = random.NextDouble() > 0.5,
            HALDI1 = random.NextDouble() > 0.5,
            HALDI2 = random.NextDouble() > 0.5,
            RamIdxT5 = random.NextDouble() * MaxTemper,
            RamIdxT1 = random.NextDouble() * MaxTemper,
            RamIdxT2 = random.NextDouble() * MaxTemper,
            RamIdxT3 = random.NextDouble() * MaxTemper,
            RamIdxT4 = random.NextDouble() * MaxTemper,
            HALPressIN1 = random.NextDouble() * MaxVolt,
            HALPressIN2 = random.NextDouble() * MaxVolt,
            HALTaho1 = random.NextDouble() * 5000,
            HALTaho2 = random.NextDouble() * 5000,
            RamIdxRh3Corrected = random.NextDouble() * 1000,
            VOC = random.NextDouble() * 1000,    
            HACCO2Val = random.NextDouble() * 1000,    
            PreheaterDutyCycle = random.NextDouble() * 10000,    
         };
      }
   }
}
