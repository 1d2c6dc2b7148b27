/*
 * Builds the schema in the constructor by walking every distinct value of ParameterNames in
 * ascending numeric order and creating one entry for each. An entry's type comes from list
 * membership: FloatParameters is tested first, then IntParameters, and any other name is unsigned.
 * Access is ReadOnly for names in ReadOnlyParameters and ReadWrite for all others. Every entry
 * gets a zero default and the full range of its type as limits. The same entry objects are
 * reachable by name through a dictionary and in numeric order through a list, and neither
 * collection is changed after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// The database schema: one entry per parameter, in register order. A parameter is an unsigned
    /// read-write value with the full range of its type unless the lists below say otherwise.
    /// </summary>
    public class RtdbConstStorage
    {
        /// <summary>
        /// Parameters carried as IEEE-754 single floats. This list is tested before IntParameters,
        /// so a name placed in both would become a float entry.
        /// </summary>
        private static readonly ParameterNames[] FloatParameters =
        {
            ParameterNames.RamIdxT1,
            ParameterNames.RamIdxT2,
            ParameterNames.RamIdxT3,
            ParameterNames.RamIdxT4,
            ParameterNames.RamIdxT5,
            ParameterNames.BypassTmax,
            ParameterNames.BypassTmaxSummer,
            ParameterNames.ComfortTempSupplyCurrentRpmIncreaseEx,
            ParameterNames.ComfortTempSupplyDeltaExpected,
            ParameterNames.ComfortTempT1max,
            ParameterNames.ComfortTempT1min,
            ParameterNames.DayHourTemperatureLeft1,
            ParameterNames.DayHourTemperatureLeft2,
            ParameterNames.DayHourTemperatureRight,
            ParameterNames.DayHourTemperatureRight1,
            ParameterNames.HALPressIN1,
            ParameterNames.HALPressIN2,
            ParameterNames.HALTaho1,
            ParameterNames.HALTaho2,
            ParameterNames.InitialNominalFlowEx,
            ParameterNames.InitialNominalFlowSup,
            ParameterNames.PreheaterT2Setpoint,
            ParameterNames.PressOut1,
            ParameterNames.PressOut2,
            ParameterNames.prmBypassTmin,
            ParameterNames.prmBypassTminval,
            ParameterNames.prmComfortTempSupplyDeltaHighLimit,
            ParameterNames.prmComfortTempSupplyDeltaLowLimit,
            ParameterNames.prmComfortTempSupplyLimitPband,
            ParameterNames.prmDefrostEffLimit,
            ParameterNames.prmDefrostTempLowLimit,
            ParameterNames.prmDemandTempControllerPBand,
            ParameterNames.prmOutdoorTempLimit,
        };

        /// <summary>
        /// Parameters carried as signed 32-bit values. A name in neither this list nor
        /// FloatParameters becomes an unsigned entry.
        /// </summary>
        private static readonly ParameterNames[] IntParameters =
        {
            ParameterNames.SupplyFlowImbalance,
            ParameterNames.prmRomIdxAfterHeaterT2SetPoint,
            ParameterNames.prmRomIdxAfterHeaterT3SetPoint,
            ParameterNames.prmRomIdxAfterHeaterT5SetPoint,
        };

        /// <summary>
        /// Values the board measures or reports.
        /// </summary>
        private static readonly ParameterNames[] ReadOnlyParameters =
        {
            ParameterNames.RamIdxT1,
            ParameterNames.RamIdxT2,
            ParameterNames.RamIdxT3,
            ParameterNames.RamIdxT4,
            ParameterNames.RamIdxT5,
            ParameterNames.ActiveComponets,
            ParameterNames.ActiveSPTemp1,
            ParameterNames.ActiveSPTemp2,
            ParameterNames.Alarms_1,
            ParameterNames.Alarms_2,
            ParameterNames.Alarms_3,
            ParameterNames.Alarms_4,
            ParameterNames.Alarms_5,
            ParameterNames.BoardBusinessLogicState,
            ParameterNames.BoardVariant,
            ParameterNames.BuildFirmwareVersion,
            ParameterNames.BypassActualState,
            ParameterNames.Bypass_State,
            ParameterNames.CO2,
            ParameterNames.CalFlowEx,
            ParameterNames.Components,
            ParameterNames.ControlActual1,
            ParameterNames.ControlActual2,
            ParameterNames.CurrentBLState,
            ParameterNames.CurrentDateTime,
            ParameterNames.DataForTIUStatus,
            ParameterNames.ExtractFANCtrl,
            ParameterNames.FPCAlarmCount,
            ParameterNames.FPCTestLogCount,
            ParameterNames.Fan1Taho_VAL,
            ParameterNames.Fan2Taho_VAL,
            ParameterNames.FilterAlarm,
            ParameterNames.FilterDirtinessDegree,
            ParameterNames.FilterRemainingTime,
            ParameterNames.FpcStateRecieve,
            ParameterNames.HACCO2Val,
            ParameterNames.HAC_CO2Val,
            ParameterNames.HALByp_F,
            ParameterNames.HALByp_R,
            ParameterNames.HALDI1,
            ParameterNames.HALDI2,
            ParameterNames.HALLeft,
            ParameterNames.HALPressIN1,
            ParameterNames.HALPressIN2,
            ParameterNames.HALRight,
            ParameterNames.HALTaho1,
            ParameterNames.HALTaho2,
            ParameterNames.HC2_CurrentTemper_VAL,
            ParameterNames.Hac1Components,
            ParameterNames.Hac1FirmwareVersion,
            ParameterNames.Hf1BoardVariant,
            ParameterNames.Hf1BuildFirmwareVersion,
            ParameterNames.Hf1MajorFirmwareVersion,
            ParameterNames.Hf1MinorFirmwareVersion,
            ParameterNames.HistoryLogCount,
            ParameterNames.Humidity,
            ParameterNames.InitialCalDone,
            ParameterNames.LastActiveAlarm,
            ParameterNames.LeftUValveActualStep,
            ParameterNames.MajorFirmwareVersion,
            ParameterNames.MinorFirmwareVersion,
            ParameterNames.NominalFlowEx,
            ParameterNames.OptionStatus,
            ParameterNames.OptionStatus3,
            ParameterNames.OutdoorTemperatureRaw,
            ParameterNames.ParamsWrite_MonitoringAlarm,
            ParameterNames.PreheaterDutyCycle,
            ParameterNames.PressOut1,
            ParameterNames.PressOut2,
            ParameterNames.Pressure,
            ParameterNames.PressureRaw,
            ParameterNames.RH3_Corrected_VAL,
            ParameterNames.RamIdxHygrostatSignal,
            ParameterNames.RamIdxRh3Corrected,
            ParameterNames.RangeTempActual1,
            ParameterNames.RangeTempActual2,
            ParameterNames.RightUValveActualStep,
            ParameterNames.RtdbGenaratedVersion,
            ParameterNames.SGP30LimitedMax,
            ParameterNames.SGP30LimitedMin,
            ParameterNames.SGP30VOC,
            ParameterNames.SGP30VOCConvertedValue,
            ParameterNames.SPTempActual1,
            ParameterNames.SPTempActual2,
            ParameterNames.SoftTypeLow,
            ParameterNames.StartExploitationDateStamp,
            ParameterNames.StdAlarmLogCount,
            ParameterNames.SupplyFANCtrl,
            ParameterNames.T1_CurrentTemper_VAL,
            ParameterNames.T2_CurrentTemper_VAL,
            ParameterNames.T3_CurrentTemper_VAL,
            ParameterNames.T4_CurrentTemper_VAL,
            ParameterNames.T_Room,
            ParameterNames.UValveActualPosition,
            ParameterNames.UValveActualStep,
            ParameterNames.VOC,
            ParameterNames.VOCStatus,
            ParameterNames.ValveStatus,
            ParameterNames.WeeklyServoIsBad,
            ParameterNames.WorkTime,
            ParameterNames.WorkTimeUnsafe,
        };

        /// <summary>
        /// Lookup for GetEntry, keyed by the distinct enum values. Names that share a value are the
        /// same key, so they find the same entry.
        /// </summary>
        private readonly Dictionary<ParameterNames, IRtdbConfigEntry> _entries;
        /// <summary>
        /// The same entries as _entries, in ascending numeric order of their ParameterNames value;
        /// GetStorage hands this order out.
        /// </summary>
        private readonly List<IRtdbConfigEntry> _storage;

        /// <summary>
        /// Takes no input; each instance builds its own dictionary, list and entry objects.
        /// </summary>
        public RtdbConstStorage()
        {
            _entries = new Dictionary<ParameterNames, IRtdbConfigEntry>();
            _storage = new List<IRtdbConfigEntry>();
            // Names that share a value are one parameter, so Distinct keeps one entry each.
            foreach (var name in Enum.GetValues(typeof(ParameterNames)).Cast<ParameterNames>().Distinct().OrderBy(n => (int)n))
            {
                // Contains scans the array linearly. Access is decided by membership alone,
                // independently of the type chosen below. For example, RamIdxT1 is in both
                // ReadOnlyParameters and FloatParameters, so it becomes a read-only float entry,
                // while SupplyFlowImbalance is only in IntParameters and becomes a read-write int
                // entry.
                var access = ReadOnlyParameters.Contains(name) ? ParameterAccess.ReadOnly : ParameterAccess.ReadWrite;
                IRtdbConfigEntry entry;
                if (FloatParameters.Contains(name))
                {
                    // The limits are float.MinValue and float.MaxValue, the most negative and most
                    // positive finite floats, so NaN and the infinities fall outside them.
                    entry = new FloatRtdbConfigEntry(name, access, 0f, float.MinValue, float.MaxValue);
                }
                else if (IntParameters.Contains(name))
                {
                    // A signed entry spans int.MinValue to int.MaxValue, which covers every result
                    // of the two's complement decoding IntRtdbRow applies to the raw 32 bits.
                    entry = new IntRtdbConfigEntry(name, access, 0, int.MinValue, int.MaxValue);
                }
                else
                {
                    // Limits of 0 to uint.MaxValue cover every 32-bit raw value, so any value read
                    // for an unsigned parameter is within range.
                    entry = new UIntRtdbConfigEntry(name, access, 0u, uint.MinValue, uint.MaxValue);
                }
                // Dictionary.Add throws on a duplicate key. Distinct in the loop's source keeps
                // each value once, so aliased names never reach this call twice.
                _entries.Add(name, entry);
                // Entries are appended in loop order, so a list position follows the numeric value
                // of the name. A name with a higher value always comes later.
                _storage.Add(entry);
            }
        }

        /// <summary>
        /// The generation of this schema. A board built for another generation reports a
        /// different RtdbGenaratedVersion.
        /// </summary>
        public uint DbGenerationId => 352480;

        public IRtdbConfigEntry GetEntry(ParameterNames name)
        {
            // Only defined members of ParameterNames were added. A value cast from an integer that
            // matches no member throws KeyNotFoundException here.
            return _entries[name];
        }

        public IEnumerable<IRtdbConfigEntry> GetStorage()
        {
            // Returns the same list object on every call rather than a copy, so repeated
            // enumeration yields the same entry objects in the same order.
            return _storage;
        }
    }
}
