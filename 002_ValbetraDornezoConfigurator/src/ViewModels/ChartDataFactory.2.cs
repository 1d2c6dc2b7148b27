/*
 * Turns raw history log entries, or random test values, into ChartDataModel samples and then into
 * CharNormalDataModel points for plotting. CreateData clamps analog readings to fixed ranges,
 * turns flag parameters into booleans and replaces absent nullable readings with 0. NormalizeData
 * then shifts each boolean into its own numeric band and copies the other values through
 * unchanged. The Old variants do the same work but leave BypassState out. Every member is static,
 * and the only shared state is the Random used for test data.
 */
using System;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public static class ChartDataFactory
    {
        /// <summary>
        /// One instance serves every CreateRandomData call, so successive calls continue a single
        /// pseudo-random sequence.
        /// </summary>
        private static readonly Random random = new Random();

        public const int ChartMaxValue = 10000;
        public const int ChartMinValue = 0;

        //温度显示曲线范围, (C)
        public const double MaxTemper = 100;
        /// <summary>
        /// ConvertToTemp clamps to this lower bound. CreateRandomData scales only by MaxTemper, so
        /// random temperatures stay in [0, 100).
        /// </summary>
        public const double MinTemper = -35;

        /// <summary>
        /// Upper clamp for ConvertToVoltage and the scale for random pressure inputs. The lower
        /// clamp in ConvertToVoltage is a literal 0, not MinVolt.
        /// </summary>
        public const double MaxVolt = 3.3;
        public const double MinVolt = 0;

        /// <summary>
        /// Each boolean becomes 0 or 1 and is then offset, so the four flags land in separate
        /// bands: HALByp_F at 3/4, HALByp_R at 5/6, HALDI1 at 9/10 and HALDI2 at 11/12. The
        /// temperature, voltage and tacho helpers return their input unchanged, so those values
        /// stay as CreateData clamped them.
        /// </summary>
        public static CharNormalDataModel NormalizeData(ChartDataModel cdm)
        {
            CharNormalDataModel result = new CharNormalDataModel
            {
                HALByp_F = NormalBool(cdm.HALByp_F) + 3,
                HALByp_R = NormalBool(cdm.HALByp_R) + 5,
                BypassState = cdm.BypassState,
                HALDI1 = NormalBool(cdm.HALDI1) + 9,
                HALDI2 = NormalBool(cdm.HALDI2) + 11,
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

            // The timestamp is set through SetTimeStamp, not the initializer; ChartViewModel later
            // reads it back as TimeStampValue.
            result.SetTimeStamp(cdm.TimeStamp);

            return result;
        }


        /// <summary>
        /// Same mapping as NormalizeData except that BypassState is not copied, so it keeps the
        /// CharNormalDataModel default. ChartViewModel uses this when IsOldVersion is set.
        /// </summary>
        public static CharNormalDataModel NormalizeDataOld(ChartDataModel cdm)
        {
            CharNormalDataModel result = new CharNormalDataModel
            {
                HALByp_F = NormalBool(cdm.HALByp_F) + 3,
                HALByp_R = NormalBool(cdm.HALByp_R) + 5,
                HALDI1 = NormalBool(cdm.HALDI1) + 9,
                HALDI2 = NormalBool(cdm.HALDI2) + 11,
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

            result.SetTimeStamp(cdm.TimeStamp);

            return result;
        }

        public static double NormalTemp(double temp)
        {
            return temp;
        }

        public static double NormalVoltage(double volt)
        {
            return volt;
        }

        public static double NormalBool(bool value)
        {
            return value ? 1 : 0;
        }
        /// <summary>
        /// Maps a raw bypass code to a plot index: 0→1, 32→2, 64→3, 255→4, and any other code, e.g.
        /// 16, gives 0. CreateData passes 0 when the log has no value, so a missing state plots as
        /// 1.
        /// </summary>
        public static uint NormalBypassBool(uint value)
        {
            switch (value)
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
        /// Yields the enum's underlying integer as a double.
        /// </summary>
        public static double NormalError(TepmeratureErrors error)
        {
            return Convert.ToDouble((int)error);
        }

        public static double NormalTaho(double value)
        {
            return value;
        }


        /// <summary>
        /// Builds a test sample stamped with the current time. Each flag is true with even odds,
        /// temperatures fall in [0, 100), pressures in [0, 3.3) and tacho values in [0, 5000);
        /// BypassState is left at 0.
        /// </summary>
        internal static ChartDataModel CreateRandomData()
        {
            ChartDataModel chart = new ChartDataModel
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

            return chart;
        }

        /// <summary>
        /// Throws for a null entry. Analog parameters go through the clamping converters, flag
        /// parameters become true on any non-zero value, and each null nullable reading becomes 0.
        /// </summary>
        public static ChartDataModel CreateData(HistoryLogEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            ChartDataModel chart = new ChartDataModel
            {
                TimeStamp = entry.TimeStamp,
                HALByp_F = ConvertToBool(entry.HALByp_F),
                HALByp_R = ConvertToBool(entry.HALByp_R),
                BypassState = NormalBypassBool(entry.BypassActualState==null?0:entry.BypassActualState.Value),
                HALDI1 = ConvertToBool(entry.HALDI1),
                HALDI2 = ConvertToBool(entry.HALDI2),
                RamIdxT5 = ConvertToTemp(entry.RamIdxT5),
                RamIdxT1 = ConvertToTemp(entry.RamIdxT1),
                RamIdxT2 = ConvertToTemp(entry.RamIdxT2),
                RamIdxT3 = ConvertToTemp(entry.RamIdxT3),
                RamIdxT4 = ConvertToTemp(entry.RamIdxT4),
                HALPressIN1 = ConvertToVoltage(entry.HALPressIN1),
                HALPressIN2 = ConvertToVoltage(entry.HALPressIN2),
                HALTaho1 = ConvertToTaho(entry.HALTaho1),
                HALTaho2 = ConvertToTaho(entry.HALTaho2),
                RamIdxRh3Corrected = entry.RamIdxRh3Corrected == null ? 0 : entry.RamIdxRh3Corrected.Value,
                VOC = entry.VOC == null ? 0 : entry.VOC.Value,
                HACCO2Val = entry.HACCO2Val == null ? 0 : entry.HACCO2Val.Value,
                PreheaterDutyCycle = entry.PreheaterDutyCycle == null ? 0 : entry.PreheaterDutyCycle.Value,
            };

            return chart;
        }

        /// <summary>
        /// Identical to CreateData except that BypassState is never set and stays 0.
        /// </summary>
        public static ChartDataModel CreateDataOld(HistoryLogEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            ChartDataModel chart = new ChartDataModel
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
                HALTaho1 = ConvertToTaho(entry.HALTaho1),
                HALTaho2 = ConvertToTaho(entry.HALTaho2),
                RamIdxRh3Corrected = entry.RamIdxRh3Corrected == null ? 0 : entry.RamIdxRh3Corrected.Value,
                VOC = entry.VOC == null ? 0 : entry.VOC.Value,
                HACCO2Val = entry.HACCO2Val == null ? 0 : entry.HACCO2Val.Value,
                PreheaterDutyCycle = entry.PreheaterDutyCycle == null ? 0 : entry.PreheaterDutyCycle.Value,
            };

            return chart;
        }

        /// <summary>
        /// Any non-zero raw value counts as true, e.g. 1 or 255.
        /// </summary>
        public static bool ConvertToBool(UIntParam prm)
        {
            return prm.Value != 0;
        }

        /// <summary>
        /// Codes 64 and 255 read as true; 0, 32 and every other code read as false.
        /// </summary>
        public static bool BypassToBool(UIntParam prm)
        {
            if (prm.Value == 0 || prm.Value == 32)
                return false;
            if (prm.Value == 255 || prm.Value == 64)
                return true;
            return false;

        }

        /// <summary>
        /// Casts the raw value straight to the enum, so a number with no named member still yields
        /// an enum value holding that number.
        /// </summary>
        public static TepmeratureErrors ConvertToTempError(UIntParam prm)
        {
            return (TepmeratureErrors)prm.Value;
        }

        /// <summary>
        /// Clamps to [0, 5000]: 6200 gives 5000, -3 gives 0, and 1450.5 passes through.
        /// </summary>
        public static double ConvertToTaho(FloatParam prm)
        {
            float value = prm.Value;
            if (value > 5000)
            {
                return 5000;
            }

            if (value < 0)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// Clamps to [0, MaxVolt]: 4.1 gives 3.3, and -0.2 gives 0.
        /// </summary>
        public static double ConvertToVoltage(FloatParam prm)
        {
            float value = prm.Value;

            if (value > MaxVolt)
            {
                return MaxVolt;
            }

            if (value < 0)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// Clamps to [MinTemper, MaxTemper]: 120 gives 100, -40 gives -35, and 21.5 passes through.
        /// </summary>
        public static double ConvertToTemp(FloatParam prm)
        {
            float value = prm.Value;

            if (value > MaxTemper)
            {
                return MaxTemper;
            }

            if (value < MinTemper)
            {
                return MinTemper;
            }

            return value;
        }
    }
}
