/*
 * Builds the live parameter table from the schema and keeps it current. The constructor walks the
 * schema once, makes a Float, Int or UInt row for each entry, and files that one row object both
 * in a dictionary keyed by parameter and in a list in schema order. SetNewData routes each raw
 * value read from the board to its row by name. The typed properties fetch a row from the
 * dictionary and cast it to the class its schema entry declared. Rows are created only in the
 * constructor and are never added or removed afterwards, so any reference to a row stays valid.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// The live copy of the board's parameters: one typed row per schema entry. Every value read
    /// from the board is stored here with SetNewData, and the row raises Changed.
    /// </summary>
    public class RealTimeDataBase
    {
        /// <summary>
        /// Lookup by parameter for SetNewData and the properties. Each key maps to exactly one row
        /// object, the same instance held in _buffer, so an update made through either path is seen
        /// through both.
        /// </summary>
        private readonly Dictionary<ParameterNames, IRtdbRow> _rows;
        /// <summary>
        /// Holds the same rows as _rows in the order the schema yields them. It is kept separately
        /// because Dictionary enumeration order is not specified, and GetBuffer returns schema
        /// order.
        /// </summary>
        private readonly List<IRtdbRow> _buffer;

        /// <summary>
        /// The schema is read only here, so a later change to the storage's contents is not picked
        /// up by an existing instance. Construction throws if an entry's runtime class does not
        /// match its Type, or if a parameter appears twice.
        /// </summary>
        public RealTimeDataBase(RtdbConstStorage storage)
        {
            _rows = new Dictionary<ParameterNames, IRtdbRow>();
            _buffer = new List<IRtdbRow>();
            // Each entry yields exactly one row, so the number of rows equals the number of schema
            // entries.
            foreach (var entry in storage.GetStorage())
            {
                IRtdbRow row;
                // The entry's Type picks both the config cast and the row class, so how the 32 raw
                // bits are read is fixed here for the life of the row. An entry typed Float that
                // is not a FloatRtdbConfigEntry makes its cast throw InvalidCastException.
                switch (entry.Type)
                {
                    case ParameterTypes.Float:
                        row = new FloatRtdbRow((FloatRtdbConfigEntry)entry);
                        break;
                    case ParameterTypes.Int:
                        row = new IntRtdbRow((IntRtdbConfigEntry)entry);
                        break;
                    // UInt, and any Type value other than Float or Int, lands here. An
                    // unrecognised type is therefore read as unsigned instead of failing, provided
                    // the entry is a UIntRtdbConfigEntry.
                    default:
                        row = new UIntRtdbRow((UIntRtdbConfigEntry)entry);
                        break;
                }
                // Dictionary.Add throws ArgumentException on a repeated parameter. That aborts
                // construction before the duplicate reaches _buffer, and the whole half-built
                // object is discarded.
                _rows.Add(entry.Parameter, row);
                // Added after the dictionary succeeds, so _buffer never holds a row whose key was
                // rejected and the two collections always have the same count.
                _buffer.Add(row);
            }
        }

        /// <summary>
        /// All rows in schema order.
        /// </summary>
        public IEnumerable<IRtdbRow> GetBuffer()
        {
            // Returns the list itself rather than a copy. Callers therefore enumerate the very
            // rows that SetNewData updates, and they see the same order on every call.
            return _buffer;
        }

        /// <summary>
        /// Stores the value in the row of its parameter and raises the row's Changed, also when
        /// the value is the same as before. Null (a slot whose read failed) is ignored.
        /// </summary>
        public void SetNewData(ParameterRawData data)
        {
            // A null slot ends the call quietly, so a caller can pass a whole batch of read
            // results in without filtering it first.
            if (data == null)
            {
                return;
            }
            IRtdbRow row;
            // A name that has no row in the schema is skipped without error. The cast requires
            // every row built in the constructor to be an RtdbRow, and SetRaw runs only when the
            // lookup finds a row.
            if (_rows.TryGetValue(data.Name, out row))
            {
                ((RtdbRow)row).SetRaw(data.Data);
            }
        }

        /// <summary>
        /// Each property repeats the dictionary lookup on every read and returns the single row
        /// made for that parameter, so handlers attached to it stay attached. A parameter absent
        /// from the schema throws KeyNotFoundException, and a schema type that differs from the
        /// cast throws InvalidCastException. Both happen at first access, not at construction.
        /// </summary>
        public UIntRtdbRow AbsolutMAXSpeed => (UIntRtdbRow)_rows[ParameterNames.AbsolutMAXSpeed];

        /// <summary>
        /// The BSB_PARA_AutoSetbackTo row.
        /// </summary>
        public UIntRtdbRow AutoSetbackTo => (UIntRtdbRow)_rows[ParameterNames.BSB_PARA_AutoSetbackTo];

        /// <summary>
        /// FloatRtdbRow, so the schema must type BypassTmax as Float; its 32 raw bits are read as
        /// an IEEE-754 single, not as an integer.
        /// </summary>
        public FloatRtdbRow BypassTmax => (FloatRtdbRow)_rows[ParameterNames.BypassTmax];

        /// <summary>
        /// Has its own parameter key, separate from BypassTmax, and must also be Float-typed in the
        /// schema.
        /// </summary>
        public FloatRtdbRow BypassTmaxSummer => (FloatRtdbRow)_rows[ParameterNames.BypassTmaxSummer];

        /// <summary>
        /// The prmBypassTmin row.
        /// </summary>
        public FloatRtdbRow BypassTmin => (FloatRtdbRow)_rows[ParameterNames.prmBypassTmin];

        /// <summary>
        /// The prmBypassTminval row.
        /// </summary>
        public FloatRtdbRow BypassTminSummer => (FloatRtdbRow)_rows[ParameterNames.prmBypassTminval];

        /// <summary>
        /// BypassWaxMotor and the three rows after it are independent UInt rows. Each reflects only
        /// the last SetNewData for its own key.
        /// </summary>
        public UIntRtdbRow BypassWaxMotor => (UIntRtdbRow)_rows[ParameterNames.BypassWaxMotor];

        public UIntRtdbRow BypassWaxMotorBreak => (UIntRtdbRow)_rows[ParameterNames.BypassWaxMotorBreak];

        public UIntRtdbRow BypassWaxMotorDelayTime => (UIntRtdbRow)_rows[ParameterNames.BypassWaxMotorDelayTime];

        public UIntRtdbRow BypassWaxMotorOnLimit => (UIntRtdbRow)_rows[ParameterNames.BypassWaxMotorOnLimit];

        public UIntRtdbRow CalFlowEx => (UIntRtdbRow)_rows[ParameterNames.CalFlowEx];

        /// <summary>
        /// The prmComfortTempEnable row.
        /// </summary>
        public UIntRtdbRow ComfortTempEnable => (UIntRtdbRow)_rows[ParameterNames.prmComfortTempEnable];

        /// <summary>
        /// The prmComfortTempExtractFanRpmIncrease row.
        /// </summary>
        public UIntRtdbRow ComfortTempExtractFanRpmIncrease => (UIntRtdbRow)_rows[ParameterNames.prmComfortTempExtractFanRpmIncrease];

        /// <summary>
        /// Float-typed, while ComfortTempExtractFanRpmIncrease above is a UInt row. Each cast must
        /// match the Type of that parameter's schema entry, whatever its neighbours use.
        /// </summary>
        public FloatRtdbRow ComfortTempSupplyCurrentRpmIncreaseEx => (FloatRtdbRow)_rows[ParameterNames.ComfortTempSupplyCurrentRpmIncreaseEx];

        public FloatRtdbRow ComfortTempSupplyDeltaExpected => (FloatRtdbRow)_rows[ParameterNames.ComfortTempSupplyDeltaExpected];

        /// <summary>
        /// The prmComfortTempSupplyDeltaHighLimit row.
        /// </summary>
        public FloatRtdbRow ComfortTempSupplyDeltaHighLimit => (FloatRtdbRow)_rows[ParameterNames.prmComfortTempSupplyDeltaHighLimit];

        /// <summary>
        /// The prmComfortTempSupplyDeltaLowLimit row.
        /// </summary>
        public FloatRtdbRow ComfortTempSupplyDeltaLowLimit => (FloatRtdbRow)_rows[ParameterNames.prmComfortTempSupplyDeltaLowLimit];

        /// <summary>
        /// The prmComfortTempSupplyLimitPband row.
        /// </summary>
        public FloatRtdbRow ComfortTempSupplyLimitPband => (FloatRtdbRow)_rows[ParameterNames.prmComfortTempSupplyLimitPband];

        /// <summary>
        /// ComfortTempT1max and ComfortTempT1min are both Float rows. Each stores what was read for
        /// it, and this class makes no comparison between the two.
        /// </summary>
        public FloatRtdbRow ComfortTempT1max => (FloatRtdbRow)_rows[ParameterNames.ComfortTempT1max];

        public FloatRtdbRow ComfortTempT1min => (FloatRtdbRow)_rows[ParameterNames.ComfortTempT1min];

        public UIntRtdbRow CurrentBLState => (UIntRtdbRow)_rows[ParameterNames.CurrentBLState];

        /// <summary>
        /// The InCscaniaddr row.
        /// </summary>
        public UIntRtdbRow CurrentIPAddress => (UIntRtdbRow)_rows[ParameterNames.InCscaniaddr];

        /// <summary>
        /// The InCscaniGW row.
        /// </summary>
        public UIntRtdbRow CurrentIPGateway => (UIntRtdbRow)_rows[ParameterNames.InCscaniGW];

        /// <summary>
        /// The InCscanimask row.
        /// </summary>
        public UIntRtdbRow CurrentIPMask => (UIntRtdbRow)_rows[ParameterNames.InCscanimask];

        /// <summary>
        /// The InCscanidhcp row.
        /// </summary>
        public UIntRtdbRow DHCPEN => (UIntRtdbRow)_rows[ParameterNames.InCscanidhcp];

        /// <summary>
        /// The PrmDI1OverrideUsingMode row.
        /// </summary>
        public UIntRtdbRow DI1OverrideUsingMode => (UIntRtdbRow)_rows[ParameterNames.PrmDI1OverrideUsingMode];

        /// <summary>
        /// The PrmDI2OverrideUsingMode row.
        /// </summary>
        public UIntRtdbRow DI2OverrideUsingMode => (UIntRtdbRow)_rows[ParameterNames.PrmDI2OverrideUsingMode];

        /// <summary>
        /// The CurrentDateTime row.
        /// </summary>
        public UIntRtdbRow DateTime => (UIntRtdbRow)_rows[ParameterNames.CurrentDateTime];

        /// <summary>
        /// DefaultIPAddress, DefaultIPGateway and DefaultIPMask use their own keys, distinct from
        /// the InCscan keys behind the Current properties above. Updating one set leaves the other
        /// unchanged, and each UInt row keeps the whole 32-bit value as one number.
        /// </summary>
        public UIntRtdbRow DayLightSavingTimeEnabled => (UIntRtdbRow)_rows[ParameterNames.DayLightSavingTimeEnabled];

        public UIntRtdbRow DefaultIPAddress => (UIntRtdbRow)_rows[ParameterNames.DefaultIPAddress];

        public UIntRtdbRow DefaultIPGateway => (UIntRtdbRow)_rows[ParameterNames.DefaultIPGateway];

        public UIntRtdbRow DefaultIPMask => (UIntRtdbRow)_rows[ParameterNames.DefaultIPMask];

        /// <summary>
        /// The prmDefrostEffLimit row.
        /// </summary>
        public FloatRtdbRow DefrostEffLimit => (FloatRtdbRow)_rows[ParameterNames.prmDefrostEffLimit];

        /// <summary>
        /// The prmDefrostMinTime row.
        /// </summary>
        public UIntRtdbRow DefrostMinTime => (UIntRtdbRow)_rows[ParameterNames.prmDefrostMinTime];

        /// <summary>
        /// The prmDefrostMinTimeBefore row.
        /// </summary>
        public UIntRtdbRow DefrostMinTimeBefore => (UIntRtdbRow)_rows[ParameterNames.prmDefrostMinTimeBefore];

        /// <summary>
        /// The prmDefrostMinTimeBeforeWOPreheater row.
        /// </summary>
        public UIntRtdbRow DefrostMinTimeBeforeWOPreheater => (UIntRtdbRow)_rows[ParameterNames.prmDefrostMinTimeBeforeWOPreheater];

        /// <summary>
        /// The prmDefrostTempLowLimit row.
        /// </summary>
        public FloatRtdbRow DefrostTempLowLimit => (FloatRtdbRow)_rows[ParameterNames.prmDefrostTempLowLimit];

        /// <summary>
        /// The prmDefrostTempUpLimit row.
        /// </summary>
        public UIntRtdbRow DefrostTempUpLimit => (UIntRtdbRow)_rows[ParameterNames.prmDefrostTempUpLimit];

        /// <summary>
        /// The prmDemandTempControllerEnable row.
        /// </summary>
        public UIntRtdbRow DemandTempControllerEnable => (UIntRtdbRow)_rows[ParameterNames.prmDemandTempControllerEnable];

        /// <summary>
        /// The prmDemandTempControllerPBand row.
        /// </summary>
        public FloatRtdbRow DemandTempControllerPBand => (FloatRtdbRow)_rows[ParameterNames.prmDemandTempControllerPBand];

        /// <summary>
        /// ExtractFANCtrl and SupplyFANCtrl further down are separate UInt rows. Setting one
        /// through SetNewData does not touch the other.
        /// </summary>
        public UIntRtdbRow ExtractFANCtrl => (UIntRtdbRow)_rows[ParameterNames.ExtractFANCtrl];

        /// <summary>
        /// Min, max and two set points for the extract override, each under its own key. This class
        /// stores each value as read and keeps no ordering between min, set points and max.
        /// </summary>
        public UIntRtdbRow ExtractFanRpmMaxInUserdefinedoverride => (UIntRtdbRow)_rows[ParameterNames.ExtractFanRpmMaxInUserdefinedoverride];

        public UIntRtdbRow ExtractFanRpmMinInUserdefinedoverride => (UIntRtdbRow)_rows[ParameterNames.ExtractFanRpmMinInUserdefinedoverride];

        public UIntRtdbRow ExtractFanRpmSetPointUserdefinedoverride1 => (UIntRtdbRow)_rows[ParameterNames.ExtractFanRpmSetPointUserdefinedoverride1];

        public UIntRtdbRow ExtractFanRpmSetPointUserdefinedoverride2 => (UIntRtdbRow)_rows[ParameterNames.ExtractFanRpmSetPointUserdefinedoverride2];

        /// <summary>
        /// FANStep0Setting through FANStep4Setting are five separate rows. The class offers no
        /// indexed access, so code stepping through them must name each property.
        /// </summary>
        public UIntRtdbRow FANStep0Setting => (UIntRtdbRow)_rows[ParameterNames.FANStep0Setting];

        public UIntRtdbRow FANStep1Setting => (UIntRtdbRow)_rows[ParameterNames.FANStep1Setting];

        public UIntRtdbRow FANStep2Setting => (UIntRtdbRow)_rows[ParameterNames.FANStep2Setting];

        public UIntRtdbRow FANStep3Setting => (UIntRtdbRow)_rows[ParameterNames.FANStep3Setting];

        public UIntRtdbRow FANStep4Setting => (UIntRtdbRow)_rows[ParameterNames.FANStep4Setting];

        public UIntRtdbRow FPC => (UIntRtdbRow)_rows[ParameterNames.FPC];

        public UIntRtdbRow FPCMonthTest => (UIntRtdbRow)_rows[ParameterNames.FPCMonthTest];

        public UIntRtdbRow FPCMonthTime => (UIntRtdbRow)_rows[ParameterNames.FPCMonthTime];

        /// <summary>
        /// The FpcStateRecieve row.
        /// </summary>
        public UIntRtdbRow FPCRecevie => (UIntRtdbRow)_rows[ParameterNames.FpcStateRecieve];

        /// <summary>
        /// The key is the enum member, not the property name. Renaming FPCSend, or the FPC
        /// properties above whose names differ from their keys, leaves the row they read unchanged.
        /// </summary>
        public UIntRtdbRow FPCSend => (UIntRtdbRow)_rows[ParameterNames.FPCSend];

        /// <summary>
        /// The FpcTestType row.
        /// </summary>
        public UIntRtdbRow FPCTest => (UIntRtdbRow)_rows[ParameterNames.FpcTestType];

        /// <summary>
        /// The FpcTestTime row.
        /// </summary>
        public UIntRtdbRow FPCTestTime => (UIntRtdbRow)_rows[ParameterNames.FpcTestTime];

        /// <summary>
        /// The FirmwareVer row.
        /// </summary>
        public UIntRtdbRow FWVersion => (UIntRtdbRow)_rows[ParameterNames.FirmwareVer];

        /// <summary>
        /// Four maximum rows, one per property name, stand against the single FanSpeedMinInDemand
        /// row below. Each is a plain UInt row with no check between them.
        /// </summary>
        public UIntRtdbRow FanSpeedMaxInDemandCO2 => (UIntRtdbRow)_rows[ParameterNames.FanSpeedMaxInDemandCO2];

        public UIntRtdbRow FanSpeedMaxInDemandRH => (UIntRtdbRow)_rows[ParameterNames.FanSpeedMaxInDemandRH];

        public UIntRtdbRow FanSpeedMaxInDemandTemp => (UIntRtdbRow)_rows[ParameterNames.FanSpeedMaxInDemandTemp];

        public UIntRtdbRow FanSpeedMaxInDemandVOC => (UIntRtdbRow)_rows[ParameterNames.FanSpeedMaxInDemandVOC];

        public UIntRtdbRow FanSpeedMinInDemand => (UIntRtdbRow)_rows[ParameterNames.FanSpeedMinInDemand];

        public UIntRtdbRow FilterAlarm => (UIntRtdbRow)_rows[ParameterNames.FilterAlarm];

        /// <summary>
        /// The BoardFilterDefaultTime row.
        /// </summary>
        public UIntRtdbRow FilterDefaultTime => (UIntRtdbRow)_rows[ParameterNames.BoardFilterDefaultTime];

        public UIntRtdbRow FilterDirtinessDegree => (UIntRtdbRow)_rows[ParameterNames.FilterDirtinessDegree];

        public UIntRtdbRow FilterLifeBoost => (UIntRtdbRow)_rows[ParameterNames.FilterLifeBoost];

        public UIntRtdbRow FilterRemainingTime => (UIntRtdbRow)_rows[ParameterNames.FilterRemainingTime];

        /// <summary>
        /// The FireplacePresent row.
        /// </summary>
        public UIntRtdbRow FireplacePreset => (UIntRtdbRow)_rows[ParameterNames.FireplacePresent];

        /// <summary>
        /// UInt here and UIntParam in HistoryLogEntry, so both the live value and the logged value
        /// of HACCO2Val are unsigned numbers.
        /// </summary>
        public UIntRtdbRow HACCO2Val => (UIntRtdbRow)_rows[ParameterNames.HACCO2Val];

        public UIntRtdbRow HALLeft => (UIntRtdbRow)_rows[ParameterNames.HALLeft];

        public UIntRtdbRow HALRight => (UIntRtdbRow)_rows[ParameterNames.HALRight];

        /// <summary>
        /// HALTaho1 and HALTaho2 are Float rows. A FloatParam made from their RawData reads the
        /// bits as an IEEE-754 single, whereas a FloatParam made from a 16-bit log word keeps the
        /// number unchanged as rpm.
        /// </summary>
        public FloatRtdbRow HALTaho1 => (FloatRtdbRow)_rows[ParameterNames.HALTaho1];

        public FloatRtdbRow HALTaho2 => (FloatRtdbRow)_rows[ParameterNames.HALTaho2];

        /// <summary>
        /// The HistoryLogFunctionMask row.
        /// </summary>
        public UIntRtdbRow HistoryLogFunc => (UIntRtdbRow)_rows[ParameterNames.HistoryLogFunctionMask];

        /// <summary>
        /// HistoryLogInterval and HistoryRecordMask sit beside HistoryLogFunc above. All three are
        /// plain UInt rows, and nothing in this class decodes their bits.
        /// </summary>
        public UIntRtdbRow HistoryLogInterval => (UIntRtdbRow)_rows[ParameterNames.HistoryLogInterval];

        public UIntRtdbRow HistoryRecordMask => (UIntRtdbRow)_rows[ParameterNames.HistoryRecordMask];

        public UIntRtdbRow InitCalEx => (UIntRtdbRow)_rows[ParameterNames.InitCalEx];

        public UIntRtdbRow InitCalSupl => (UIntRtdbRow)_rows[ParameterNames.InitCalSupl];

        public UIntRtdbRow InitialCalDone => (UIntRtdbRow)_rows[ParameterNames.InitialCalDone];

        /// <summary>
        /// InitialNominalFlowEx and InitialNominalFlowSup are Float rows, while NominalFlowEx
        /// further down is a UInt row. The same bit pattern therefore reads as different numbers in
        /// them, so values must be converted, not copied raw, between the two kinds.
        /// </summary>
        public FloatRtdbRow InitialNominalFlowEx => (FloatRtdbRow)_rows[ParameterNames.InitialNominalFlowEx];

        public FloatRtdbRow InitialNominalFlowSup => (FloatRtdbRow)_rows[ParameterNames.InitialNominalFlowSup];

        public UIntRtdbRow IsHeaterOutUnit => (UIntRtdbRow)_rows[ParameterNames.IsHeaterOutUnit];

        public UIntRtdbRow LastActiveAlarm => (UIntRtdbRow)_rows[ParameterNames.LastActiveAlarm];

        /// <summary>
        /// The InnetMACMSB row.
        /// </summary>
        public UIntRtdbRow MACAddrHigh => (UIntRtdbRow)_rows[ParameterNames.InnetMACMSB];

        /// <summary>
        /// The InnetMACLSB row.
        /// </summary>
        public UIntRtdbRow MACAddrLow => (UIntRtdbRow)_rows[ParameterNames.InnetMACLSB];

        public UIntRtdbRow MinPreheaterDelta => (UIntRtdbRow)_rows[ParameterNames.MinPreheaterDelta];

        public UIntRtdbRow NeedInverseBypassState => (UIntRtdbRow)_rows[ParameterNames.NeedInverseBypassState];

        public UIntRtdbRow NightModeEnable => (UIntRtdbRow)_rows[ParameterNames.NightModeEnable];

        public UIntRtdbRow NominalFlowEx => (UIntRtdbRow)_rows[ParameterNames.NominalFlowEx];

        public UIntRtdbRow NominalRpmSetMax => (UIntRtdbRow)_rows[ParameterNames.NominalRpmSetMax];

        public UIntRtdbRow NominalRpmSetmin => (UIntRtdbRow)_rows[ParameterNames.NominalRpmSetmin];

        public UIntRtdbRow NumOfWeekProgram => (UIntRtdbRow)_rows[ParameterNames.NumOfWeekProgram];

        /// <summary>
        /// The prmOutdoorTempLimit row.
        /// </summary>
        public FloatRtdbRow OutdoorTempLimit => (FloatRtdbRow)_rows[ParameterNames.prmOutdoorTempLimit];

        /// <summary>
        /// The prmOutdoorTempUpperLimit row.
        /// </summary>
        public UIntRtdbRow OutdoorTempUpperLimit => (UIntRtdbRow)_rows[ParameterNames.prmOutdoorTempUpperLimit];

        /// <summary>
        /// The prmPPM1External row.
        /// </summary>
        public UIntRtdbRow PPM1External => (UIntRtdbRow)_rows[ParameterNames.prmPPM1External];

        /// <summary>
        /// The prmPPM1Unit row.
        /// </summary>
        public UIntRtdbRow PPM1Unit => (UIntRtdbRow)_rows[ParameterNames.prmPPM1Unit];

        /// <summary>
        /// The prmPPM2External row.
        /// </summary>
        public UIntRtdbRow PPM2External => (UIntRtdbRow)_rows[ParameterNames.prmPPM2External];

        /// <summary>
        /// The prmPPM2Unit row.
        /// </summary>
        public UIntRtdbRow PPM2Unit => (UIntRtdbRow)_rows[ParameterNames.prmPPM2Unit];

        /// <summary>
        /// The prmPPM3External row.
        /// </summary>
        public UIntRtdbRow PPM3External => (UIntRtdbRow)_rows[ParameterNames.prmPPM3External];

        /// <summary>
        /// The prmPPM3Unit row.
        /// </summary>
        public UIntRtdbRow PPM3Unit => (UIntRtdbRow)_rows[ParameterNames.prmPPM3Unit];

        public UIntRtdbRow PRpmMinPreheater => (UIntRtdbRow)_rows[ParameterNames.PRpmMinPreheater];

        /// <summary>
        /// UInt both here and in HistoryLogEntry, so a logged and a live duty cycle compare as
        /// whole numbers.
        /// </summary>
        public UIntRtdbRow PreheaterDutyCycle => (UIntRtdbRow)_rows[ParameterNames.PreheaterDutyCycle];

        /// <summary>
        /// Float, while the RomIdxAfterHeater set points further down are IntRtdbRow, read as two's
        /// complement. A value moved between them must be converted, not copied as raw bits.
        /// </summary>
        public FloatRtdbRow PreheaterT2Setpoint => (FloatRtdbRow)_rows[ParameterNames.PreheaterT2Setpoint];

        /// <summary>
        /// PressOut1 and PressOut2 are Float rows read as IEEE-754 bits. The history log's pressure
        /// inputs instead come as 12-bit ADC steps scaled to volts, so 4095 gives 3.3.
        /// </summary>
        public FloatRtdbRow PressOut1 => (FloatRtdbRow)_rows[ParameterNames.PressOut1];

        public FloatRtdbRow PressOut2 => (FloatRtdbRow)_rows[ParameterNames.PressOut2];

        public UIntRtdbRow RHSetpointSummer => (UIntRtdbRow)_rows[ParameterNames.RHSetpointSummer];

        /// <summary>
        /// The RtdbGenaratedVersion row.
        /// </summary>
        public UIntRtdbRow RTDBgenerateVers => (UIntRtdbRow)_rows[ParameterNames.RtdbGenaratedVersion];

        public UIntRtdbRow RadioSettings => (UIntRtdbRow)_rows[ParameterNames.RadioSettings];

        public UIntRtdbRow RamBypassTestTimeout => (UIntRtdbRow)_rows[ParameterNames.RamBypassTestTimeout];

        public UIntRtdbRow RamBypassTestType => (UIntRtdbRow)_rows[ParameterNames.RamBypassTestType];

        /// <summary>
        /// The ParamsWrite_MonitoringAlarm row.
        /// </summary>
        public UIntRtdbRow RamIdxAlarm1 => (UIntRtdbRow)_rows[ParameterNames.ParamsWrite_MonitoringAlarm];

        /// <summary>
        /// The BypassActualState row.
        /// </summary>
        public UIntRtdbRow RamIdxBypassActualState => (UIntRtdbRow)_rows[ParameterNames.BypassActualState];

        /// <summary>
        /// The IsHeatRecovery row.
        /// </summary>
        public UIntRtdbRow RamIdxBypassControl => (UIntRtdbRow)_rows[ParameterNames.IsHeatRecovery];

        /// <summary>
        /// The prmRamIdxBypassManualTimeout row.
        /// </summary>
        public UIntRtdbRow RamIdxBypassManualTimeout => (UIntRtdbRow)_rows[ParameterNames.prmRamIdxBypassManualTimeout];

        /// <summary>
        /// The FilterValue row.
        /// </summary>
        public UIntRtdbRow RamIdxFilterPeriod => (UIntRtdbRow)_rows[ParameterNames.FilterValue];

        /// <summary>
        /// The FilterTimer row.
        /// </summary>
        public UIntRtdbRow RamIdxFilterTime => (UIntRtdbRow)_rows[ParameterNames.FilterTimer];

        /// <summary>
        /// The ActiveComponets row.
        /// </summary>
        public UIntRtdbRow RamIdxHac1ActiveComponent => (UIntRtdbRow)_rows[ParameterNames.ActiveComponets];

        /// <summary>
        /// The CO2 row.
        /// </summary>
        public UIntRtdbRow RamIdxHac1Co2 => (UIntRtdbRow)_rows[ParameterNames.CO2];

        /// <summary>
        /// The Hac1Components row.
        /// </summary>
        public UIntRtdbRow RamIdxHac1Components => (UIntRtdbRow)_rows[ParameterNames.Hac1Components];

        /// <summary>
        /// The Hac1FirmwareVersion row.
        /// </summary>
        public UIntRtdbRow RamIdxHac1FirmwareVersion => (UIntRtdbRow)_rows[ParameterNames.Hac1FirmwareVersion];

        public UIntRtdbRow RamIdxHygrostatSignal => (UIntRtdbRow)_rows[ParameterNames.RamIdxHygrostatSignal];

        /// <summary>
        /// UInt, matching the UIntParam HistoryLogEntry uses for this name.
        /// </summary>
        public UIntRtdbRow RamIdxRh3Corrected => (UIntRtdbRow)_rows[ParameterNames.RamIdxRh3Corrected];

        /// <summary>
        /// RamIdxT1 to RamIdxT5 are Float rows, so a FloatParam built from their RawData takes
        /// IEEE-754 bits. One built from a 16-bit log word instead divides the signed value by ten,
        /// so 0x00FA (250) gives 25.0 only on the log path.
        /// </summary>
        public FloatRtdbRow RamIdxT1 => (FloatRtdbRow)_rows[ParameterNames.RamIdxT1];

        public FloatRtdbRow RamIdxT2 => (FloatRtdbRow)_rows[ParameterNames.RamIdxT2];

        public FloatRtdbRow RamIdxT3 => (FloatRtdbRow)_rows[ParameterNames.RamIdxT3];

        public FloatRtdbRow RamIdxT4 => (FloatRtdbRow)_rows[ParameterNames.RamIdxT4];

        public FloatRtdbRow RamIdxT5 => (FloatRtdbRow)_rows[ParameterNames.RamIdxT5];

        /// <summary>
        /// The IDxUnitMode row.
        /// </summary>
        public UIntRtdbRow RamIdxUnitMode => (UIntRtdbRow)_rows[ParameterNames.IDxUnitMode];

        public UIntRtdbRow RamPreheaterTestTimeout => (UIntRtdbRow)_rows[ParameterNames.RamPreheaterTestTimeout];

        /// <summary>
        /// The prmPreheaterTestType row.
        /// </summary>
        public UIntRtdbRow RamPreheaterTestType => (UIntRtdbRow)_rows[ParameterNames.prmPreheaterTestType];

        /// <summary>
        /// RefValCalibrEx, RefValCalibrSupl, RefValEx and RefValSupl are four independent UInt
        /// rows, each updated only by its own key.
        /// </summary>
        public UIntRtdbRow RefValCalibrEx => (UIntRtdbRow)_rows[ParameterNames.RefValCalibrEx];

        public UIntRtdbRow RefValCalibrSupl => (UIntRtdbRow)_rows[ParameterNames.RefValCalibrSupl];

        public UIntRtdbRow RefValEx => (UIntRtdbRow)_rows[ParameterNames.RefValEx];

        public UIntRtdbRow RefValSupl => (UIntRtdbRow)_rows[ParameterNames.RefValSupl];

        /// <summary>
        /// The prmRomIdxAfterHeaterT2SetPoint row.
        /// </summary>
        public IntRtdbRow RomIdxAfterHeaterT2SetPoint => (IntRtdbRow)_rows[ParameterNames.prmRomIdxAfterHeaterT2SetPoint];

        /// <summary>
        /// The prmRomIdxAfterHeaterT3SetPoint row.
        /// </summary>
        public IntRtdbRow RomIdxAfterHeaterT3SetPoint => (IntRtdbRow)_rows[ParameterNames.prmRomIdxAfterHeaterT3SetPoint];

        /// <summary>
        /// The prmRomIdxAfterHeaterT5SetPoint row.
        /// </summary>
        public IntRtdbRow RomIdxAfterHeaterT5SetPoint => (IntRtdbRow)_rows[ParameterNames.prmRomIdxAfterHeaterT5SetPoint];

        /// <summary>
        /// The IDxNightModeEndHour row.
        /// </summary>
        public UIntRtdbRow RomIdxNightModeEndHour => (UIntRtdbRow)_rows[ParameterNames.IDxNightModeEndHour];

        /// <summary>
        /// The IDxNightModeEndMin row.
        /// </summary>
        public UIntRtdbRow RomIdxNightModeEndMin => (UIntRtdbRow)_rows[ParameterNames.IDxNightModeEndMin];

        /// <summary>
        /// The IDxNightModeStartHour row.
        /// </summary>
        public UIntRtdbRow RomIdxNightModeStartHour => (UIntRtdbRow)_rows[ParameterNames.IDxNightModeStartHour];

        /// <summary>
        /// The IDxNightModeStartMin row.
        /// </summary>
        public UIntRtdbRow RomIdxNightModeStartMin => (UIntRtdbRow)_rows[ParameterNames.IDxNightModeStartMin];

        /// <summary>
        /// The RhSetpoint row.
        /// </summary>
        public UIntRtdbRow RomIdxRhSetPoint => (UIntRtdbRow)_rows[ParameterNames.RhSetpoint];

        /// <summary>
        /// The FanSpeed row.
        /// </summary>
        public UIntRtdbRow RomIdxSpeedLevel => (UIntRtdbRow)_rows[ParameterNames.FanSpeed];

        /// <summary>
        /// RpmSetMax and RpmSetMin have keys separate from NominalRpmSetMax and NominalRpmSetmin
        /// above. Writing one pair leaves the other as it was.
        /// </summary>
        public UIntRtdbRow RpmSetMax => (UIntRtdbRow)_rows[ParameterNames.RpmSetMax];

        public UIntRtdbRow RpmSetMin => (UIntRtdbRow)_rows[ParameterNames.RpmSetMin];

        /// <summary>
        /// SGP30LimitedMax and SGP30LimitedMin are plain UInt rows. SGP30VOC and
        /// SGP30VOCConvertedValue are separate rows too, and no conversion between them happens in
        /// this class.
        /// </summary>
        public UIntRtdbRow SGP30LimitedMax => (UIntRtdbRow)_rows[ParameterNames.SGP30LimitedMax];

        public UIntRtdbRow SGP30LimitedMin => (UIntRtdbRow)_rows[ParameterNames.SGP30LimitedMin];

        public UIntRtdbRow SGP30VOC => (UIntRtdbRow)_rows[ParameterNames.SGP30VOC];

        public UIntRtdbRow SGP30VOCConvertedValue => (UIntRtdbRow)_rows[ParameterNames.SGP30VOCConvertedValue];

        public UIntRtdbRow ServoflowEN => (UIntRtdbRow)_rows[ParameterNames.ServoflowEN];

        /// <summary>
        /// A UInt row holding the raw 32-bit number. No date conversion happens here.
        /// </summary>
        public UIntRtdbRow StartExploitationDateStamp => (UIntRtdbRow)_rows[ParameterNames.StartExploitationDateStamp];

        public UIntRtdbRow SupplyFANCtrl => (UIntRtdbRow)_rows[ParameterNames.SupplyFANCtrl];

        /// <summary>
        /// The supply override rows mirror the extract ones above key for key, but each side is
        /// stored and read independently.
        /// </summary>
        public UIntRtdbRow SupplyFanRpmMaxInUserdefinedoverride => (UIntRtdbRow)_rows[ParameterNames.SupplyFanRpmMaxInUserdefinedoverride];

        public UIntRtdbRow SupplyFanRpmMinInUserdefinedoverride => (UIntRtdbRow)_rows[ParameterNames.SupplyFanRpmMinInUserdefinedoverride];

        public UIntRtdbRow SupplyFanRpmSetPointUserdefinedoverride1 => (UIntRtdbRow)_rows[ParameterNames.SupplyFanRpmSetPointUserdefinedoverride1];

        public UIntRtdbRow SupplyFanRpmSetPointUserdefinedoverride2 => (UIntRtdbRow)_rows[ParameterNames.SupplyFanRpmSetPointUserdefinedoverride2];

        /// <summary>
        /// Apart from the three RomIdxAfterHeater set points, this is the only Int property, so its
        /// raw bits are read as two's complement: a raw 0xFFFFFFFF is -1.
        /// </summary>
        public IntRtdbRow SupplyFlowImbalance => (IntRtdbRow)_rows[ParameterNames.SupplyFlowImbalance];

        /// <summary>
        /// SystemID has its own key, separate from the Components key behind SystemIDComponents
        /// below.
        /// </summary>
        public UIntRtdbRow SystemID => (UIntRtdbRow)_rows[ParameterNames.SystemID];

        /// <summary>
        /// The Components row.
        /// </summary>
        public UIntRtdbRow SystemIDComponents => (UIntRtdbRow)_rows[ParameterNames.Components];

        /// <summary>
        /// The BoardName1 row.
        /// </summary>
        public UIntRtdbRow SystemName1 => (UIntRtdbRow)_rows[ParameterNames.BoardName1];

        /// <summary>
        /// The BoardName2 row.
        /// </summary>
        public UIntRtdbRow SystemName2 => (UIntRtdbRow)_rows[ParameterNames.BoardName2];

        /// <summary>
        /// The BoardName3 row.
        /// </summary>
        public UIntRtdbRow SystemName3 => (UIntRtdbRow)_rows[ParameterNames.BoardName3];

        /// <summary>
        /// The BoardName4 row.
        /// </summary>
        public UIntRtdbRow SystemName4 => (UIntRtdbRow)_rows[ParameterNames.BoardName4];

        /// <summary>
        /// The BoardName5 row.
        /// </summary>
        public UIntRtdbRow SystemName5 => (UIntRtdbRow)_rows[ParameterNames.BoardName5];

        /// <summary>
        /// The BoardName6 row.
        /// </summary>
        public UIntRtdbRow SystemName6 => (UIntRtdbRow)_rows[ParameterNames.BoardName6];

        /// <summary>
        /// The BoardName7 row.
        /// </summary>
        public UIntRtdbRow SystemName7 => (UIntRtdbRow)_rows[ParameterNames.BoardName7];

        /// <summary>
        /// The BoardName8 row.
        /// </summary>
        public UIntRtdbRow SystemName8 => (UIntRtdbRow)_rows[ParameterNames.BoardName8];

        /// <summary>
        /// The SerialNumLow row.
        /// </summary>
        public UIntRtdbRow SystemSerialNum => (UIntRtdbRow)_rows[ParameterNames.SerialNumLow];

        /// <summary>
        /// The SerialNumHigh row.
        /// </summary>
        public UIntRtdbRow SystemSerialNumHigh => (UIntRtdbRow)_rows[ParameterNames.SerialNumHigh];

        /// <summary>
        /// UInt here and in HistoryLogEntry. It is a different key from SGP30VOC above, so the two
        /// rows can hold different values.
        /// </summary>
        public UIntRtdbRow VOC => (UIntRtdbRow)_rows[ParameterNames.VOC];

        /// <summary>
        /// WeeklyCalEn, WeeklyCalEx, WeeklyCalSupl and WeeklyServoIsBad are separate UInt rows.
        /// This class updates each only from its own key.
        /// </summary>
        public UIntRtdbRow WeeklyCalEn => (UIntRtdbRow)_rows[ParameterNames.WeeklyCalEn];

        public UIntRtdbRow WeeklyCalEx => (UIntRtdbRow)_rows[ParameterNames.WeeklyCalEx];

        public UIntRtdbRow WeeklyCalSupl => (UIntRtdbRow)_rows[ParameterNames.WeeklyCalSupl];

        public UIntRtdbRow WeeklyServoIsBad => (UIntRtdbRow)_rows[ParameterNames.WeeklyServoIsBad];

        /// <summary>
        /// WorkTime and WorkTimeUnsafe are two keys with one row each; reading one property gives
        /// no information about the other's value.
        /// </summary>
        public UIntRtdbRow WorkTime => (UIntRtdbRow)_rows[ParameterNames.WorkTime];

        public UIntRtdbRow WorkTimeUnsafe => (UIntRtdbRow)_rows[ParameterNames.WorkTimeUnsafe];
    }
}
