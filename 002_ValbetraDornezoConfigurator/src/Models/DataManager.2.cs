/*
 * Keeps one typed handler per real-time database entry that the configurator reads or writes, plus
 * one ApplicationInformation instance. The constructor only checks and stores the database and
 * creates the application information. Every handler is created later in Init, so each handler
 * member is null until Init runs, and each further Init call replaces all of them with new
 * instances. Most handlers wrap a single database entry. A few combine several entries, such as
 * the serial number, board name, MAC address, filter and VOC setpoints. Callers must pass a
 * non-null database and call Init before reading any handler.
 */
using System;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
	public class DataManager
	{
		/// <summary>
		/// Created once in the constructor and never reassigned. Init does not touch it, so the
		/// same instance survives any number of Init calls.
		/// </summary>
		private readonly ApplicationInformation appInfo;
		/// <summary>
		/// Every handler that Init builds takes its entries from this one database object, so all
		/// handlers of an instance refer to the same database.
		/// </summary>
		private readonly RealTimeDataBase rtdb;
		/// <summary>
		/// These three are public fields, not properties, so any caller can reassign them. Init
		/// assigns them along with the properties and overwrites anything set before it runs.
		/// </summary>
		public FloatRtdbDataHandler InitialNominalFlowSup;
		public FloatRtdbDataHandler InitialNominalFlowEx;
		public UIntRtdbDataHandler InverseBypassState;

		public DataManager(RealTimeDataBase rtdb)
		{
			// A null database raises ArgumentNullException naming "rtdb" before any field is set,
			// so no object is created without a database.
			var argumentNullException = rtdb == null ? new ArgumentNullException("rtdb") : null;
			if (argumentNullException != null)
				throw argumentNullException;
			this.rtdb = rtdb;
			// Built here rather than in Init, so AppInfo can be used right after construction,
			// before Init.
			appInfo = new ApplicationInformation();
		}
		/// <summary>
		/// Returns the same instance on every call; there is no setter.
		/// </summary>
		public ApplicationInformation AppInfo
		{
			get { return appInfo; }
		}
		/// <summary>
		/// Set only by Init; until then this and the other handler properties read as null.
		/// </summary>
		public FloatRtdbDataHandler T1 { get; private set;}
		public FloatRtdbDataHandler T2 { get; private set;}
		public FloatRtdbDataHandler T3 { get; private set; }
		public FloatRtdbDataHandler T4 { get; private set; }
		public FloatRtdbDataHandler T5 { get; private set; }        
		/// <summary>
		/// Unlike most handlers, this one has a public setter, but Init still replaces whatever a
		/// caller assigned earlier.
		/// </summary>
		public BoolRtdbDataHandler IsHeatRecovery { get; set; }
		/// <summary>
		/// Reads RamIdxHac1Co2, which is a different entry from the HACCO2Val entry that Co2Voc
		/// combines with VOC.
		/// </summary>
		public UIntRtdbDataHandler CO2Value { get; private set; }
        /// <summary>
        /// Wraps rtdb.VOC, the same entry that Co2Voc also reads, so two handler objects exist over
        /// that one entry.
        /// </summary>
        public UIntRtdbDataHandler VocSensor { get; private set; }
        public UIntRtdbDataHandler RHValue { get; private set; }
		public SystemIdRtdbDataHandler SystemID { get; private set; }
		/// <summary>
		/// Keeps the database-style name of the RamIdxUnitMode entry it wraps.
		/// </summary>
		public UIntRtdbDataHandler RamIdxUnitMode { get; private set; }
		/// <summary>
		/// Five step settings, one per step from 0 to 4, each bound to its own FANStepNSetting
		/// entry.
		/// </summary>
		public UIntRtdbDataHandler FANStep0Setting { get; private set; }
		public UIntRtdbDataHandler FANStep1Setting { get; private set; }
		public UIntRtdbDataHandler FANStep2Setting { get; private set; }
		public UIntRtdbDataHandler FANStep3Setting { get; private set; }
		public UIntRtdbDataHandler FANStep4Setting { get; private set; }
		/// <summary>
		/// RpmSetMin, NominalRpmSetmin, NominalRpmSetMax and RpmSetMax are four separate entries,
		/// each wrapped on its own.
		/// </summary>
		public UIntRtdbDataHandler RpmSetMin { get; private set; }
        public UIntRtdbDataHandler NominalRpmSetmin { get; private set; }
        public UIntRtdbDataHandler NominalRpmSetMax { get; private set; }
		public UIntRtdbDataHandler RpmSetMax { get; private set; }
		public UIntRtdbDataHandler RefValEx { get; private set; }
		public UIntRtdbDataHandler RefValSupl { get; private set; }
		public BusinessLogicStateRtdbDataHandler CurrentBLState { get; private set; }
		/// <summary>
		/// Combines four entries: filter period, filter time, dirtiness degree and filter alarm.
		/// FilterRemainingTime and FilterDefaultTime below are separate single-entry handlers.
		/// </summary>
		public FilterRtdbDataHandler FilterValue { get; private set; }
		public UIntRtdbDataHandler FilterRemainingTime { get; private set; }
		public UIntRtdbDataHandler FilterDefaultTime { get; private set; }		
		/// <summary>
		/// Despite its name, this handler reads the RomIdxSpeedLevel entry.
		/// </summary>
		public UIntRtdbDataHandler FanSpeed { get; private set; }
		/// <summary>
		/// Built from two entries, passed as SystemSerialNumHigh first and SystemSerialNum second.
		/// </summary>
		public SystemNumberRtdbDataHandler BoardSerNum { get; private set; }
		/// <summary>
		/// Built from the HALLeft and HALRight entries, in that order.
		/// </summary>
		public SwitchAorBRtdbDataHandler SwitchAB { get; private set; }
		public UIntRtdbDataHandler BrdDateTime { get; private set; }
		public UIntRtdbDataHandler BrdWorkTime { get; private set; }
		public UIntRtdbDataHandler FirmwareVer { get; private set; }
		/// <summary>
		/// Built from the eight SystemName entries, passed in order from 1 to 8.
		/// </summary>
		public StringRtdbDataHandler BoardName { get; private set; }
		/// <summary>
		/// DefIpAddr, DefGateway and DefMask read the Default* entries, while IpAddr, Gateway and
		/// Mask read the Current* entries. Both sets are kept side by side.
		/// </summary>
		public UIntRtdbDataHandler DefIpAddr { get; private set; }
		public UIntRtdbDataHandler DefGateway { get; private set; }
		public UIntRtdbDataHandler DefMask { get; private set; }
		public UIntRtdbDataHandler IpAddr { get; private set; }
		public UIntRtdbDataHandler Gateway { get; private set; }
		public UIntRtdbDataHandler Mask { get; private set; }
		/// <summary>
		/// Reads DHCPEN through an unsigned-integer handler rather than a Bool handler, so callers
		/// see the raw number.
		/// </summary>
		public UIntRtdbDataHandler Dhcp { get; private set; }
		/// <summary>
		/// Built from MACAddrLow first and MACAddrHigh second, the opposite order from the
		/// serial-number handler.
		/// </summary>
		public MacAddressRtdbDataHandler MacAddress { get; private set; }
		public UIntRtdbDataHandler NumOfWeekProgram { get; private set; }
		/// <summary>
		/// ActiveComponets and Hac1Components share a handler type but read different entries:
		/// RamIdxHac1ActiveComponent and RamIdxHac1Components.
		/// </summary>
		public ActiveComponetsRtdbDataHandler ActiveComponets { get; private set; }
		public SystemComponentsRtdbDataHandler Components { get; private set; }
		public ActiveComponetsRtdbDataHandler Hac1Components { get; private set; }
		/// <summary>
		/// Constructed from the single RamIdxAlarm1 entry.
		/// </summary>
		public MonitoringAlarmRtdbDataHandler MonitoringAlarms { get; private set; }
		public UIntRtdbDataHandler LastActiveAlarm { get; private set; }
		public FloatRtdbDataHandler PressOut1 { get; private set; }
		public FloatRtdbDataHandler PressOut2 { get; private set; }
		public UIntRtdbDataHandler SupplyFanCtrl { get; private set; }
		public UIntRtdbDataHandler ExtractFANCtrl { get; private set; }
		public IntRtdbDataHandler SupplyFlowImbalance { get; private set; }
		/// <summary>
		/// Reads the CalFlowEx entry.
		/// </summary>
		public UIntRtdbDataHandler CalibrationFlow { get; private set; }
        public UIntRtdbDataHandler NominalFlowEx { get; private set; }
        public UIntRtdbDataHandler InitCalibrationFlowEx { get; private set; }
		public UIntRtdbDataHandler WeeklyCalibrationFlowEx { get; private set; }
        public UIntRtdbDataHandler WeeklyCalibrationFlowSupl { get; private set; }
		public UIntRtdbDataHandler InitCalibrationFlowSupl { get; private set; }
		/// <summary>
		/// Reads the entry named FireplacePreset.
		/// </summary>
		public UIntRtdbDataHandler FireplacePresent { get; private set; }
		public FloatRtdbDataHandler BypassTmin { get; private set; }
		public FloatRtdbDataHandler BypassTmax { get; private set; }
		/// <summary>
		/// Reads the RamIdxBypassManualTimeout entry.
		/// </summary>
		public UIntRtdbDataHandler BypassTimeout { get; private set; }
		/// <summary>
		/// The three after-heater setpoints use the signed IntRtdbDataHandler, as
		/// SupplyFlowImbalance does, rather than the unsigned one.
		/// </summary>
		public IntRtdbDataHandler AfterHeaterT2Setpoint { get; private set; }
		public IntRtdbDataHandler AfterHeaterT3Setpoint { get; private set; }
		public IntRtdbDataHandler AfterHeaterT5Setpoint { get; private set; }
		public UIntRtdbDataHandler RhSetpoint { get; private set; }
		/// <summary>
		/// Combines six entries: PPM1Unit, PPM2Unit and PPM3Unit, then PPM1External, PPM2External
		/// and PPM3External.
		/// </summary>
		public VocSetpointRtdbDataHandler VocSetpoint { get; private set; }
		public BoolRtdbDataHandler HygrostatSignal { get; private set; }
		public Co2VocRtdbDataHandler Co2Voc { get; private set; }

		/// <summary>
		/// Each of these six wraps one of the entries that VocSetpoint also combines, so the same
		/// entries are reachable both singly and as a group.
		/// </summary>
		public UIntRtdbDataHandler PPM1Unit { get; private set; }
		public UIntRtdbDataHandler PPM2Unit { get; private set; }
		public UIntRtdbDataHandler PPM3Unit { get; private set; }
		public UIntRtdbDataHandler PPM1External { get; private set; }
		public UIntRtdbDataHandler PPM2External { get; private set; }
		public UIntRtdbDataHandler PPM3External { get; private set; }
		public UIntRtdbDataHandler DayLightSavingTimeEnabled { get; private set; }
		public BoolRtdbDataHandler InitialCalDone { get; private set; }
		public BoolRtdbDataHandler NightModeEnable { get; private set; }
		public UIntRtdbDataHandler RomIdxNightModeStartHour { get; private set; }
		public UIntRtdbDataHandler RomIdxNightModeStartMin { get; private set; }
		public UIntRtdbDataHandler RomIdxNightModeEndHour { get; private set; }
		public UIntRtdbDataHandler RomIdxNightModeEndMin { get; private set; }
		public UIntRtdbDataHandler HAC1FirmwareVersion { get; private set; }
		public FloatRtdbDataHandler OutdoorTempLimit { get; private set; }

		/// <summary>
		/// The lower defrost temperature limit is wrapped as float and the upper one as unsigned
		/// integer, so code that reads both gets two different handler types.
		/// </summary>
		public FloatRtdbDataHandler DefrostTempLowLimit { get; private set; }
		public UIntRtdbDataHandler DefrostTempUpLimit { get; private set; }
		public FloatRtdbDataHandler DefrostEffLimit { get; private set; }
		public UIntRtdbDataHandler DefrostMinTimeBefore { get; private set; }
		public UIntRtdbDataHandler DefrostMinTime { get; private set; }
		/// <summary>
		/// Exposed as an unsigned integer, not through a Bool handler.
		/// </summary>
		public UIntRtdbDataHandler WeeklyServoIsBad { get; private set; }
		public UIntRtdbDataHandler StartExploitationDateStamp { get; private set; }
		/// <summary>
		/// Reads the WeeklyCalEn entry and turns it into a boolean with val != 0.
		/// </summary>
		public BoolRtdbDataHandler WeeklyCanEnable { get; private set; }
		public BoolRtdbDataHandler ServoflowEnable { get; private set; }

		public UIntRtdbDataHandler DI1OverrideUsingMode { get; private set; }
		public UIntRtdbDataHandler DI2OverrideUsingMode { get; private set; }

		public UIntRtdbDataHandler BypassTestType { get; private set; }
		/// <summary>
		/// The second handler here with a public setter; Init overwrites any value assigned before
		/// it runs.
		/// </summary>
		public UIntRtdbDataHandler BypassTestTimeout { get; set; }
		public UIntRtdbDataHandler PreheaterTestType { get; private set; }
		public UIntRtdbDataHandler PreheaterTestTimeout { get; private set; }
		public UIntRtdbDataHandler PreheaterDutyCycle { get; private set; }
		public UIntRtdbDataHandler BypassActualState { get; private set; }

		/// <summary>
		/// FPC through FPCTestTime are six unsigned entries; the related FPCMonthTest further down
		/// is a Bool handler.
		/// </summary>
		public UIntRtdbDataHandler FPC { get; private set; }
		public UIntRtdbDataHandler FPCSend { get; private set; }
		public UIntRtdbDataHandler FPCRecevie { get; private set; }
		public UIntRtdbDataHandler FPCMonthTime { get; private set; }
		public UIntRtdbDataHandler FPCTest { get; private set; }
		public UIntRtdbDataHandler FPCTestTime { get; private set; }
		public UIntRtdbDataHandler HistoryLogInterval { get; private set; }
		public UIntRtdbDataHandler FanSpeedMinInDemand { get; private set; }
		public UIntRtdbDataHandler HistoryLogFunc { get; private set; }
		public UIntRtdbDataHandler HistoryRecordMask { get; private set; }
		public BoolRtdbDataHandler FPCMonthTest { get; private set; }

		/// <summary>
		/// Summer variants bound to their own entries, separate from BypassTmin, BypassTmax and
		/// RhSetpoint.
		/// </summary>
		public FloatRtdbDataHandler BypassTminSummer { get; private set; }
		public FloatRtdbDataHandler BypassTmaxSummer { get; private set; }
		public UIntRtdbDataHandler RHSetpointSummer { get; private set; }

		public BoolRtdbDataHandler DemandTempControllerEnable { get; private set; }
		public FloatRtdbDataHandler DemandTempControllerPBand { get; private set; }

		public UIntRtdbDataHandler RefValCalibrEx { get; private set; }
		public UIntRtdbDataHandler RefValCalibrSupl { get; private set; }

		public UIntRtdbDataHandler AutoSetbackTo { get; private set; }

		public UIntRtdbDataHandler FanSpeedMaxInDemandRH { get; private set; }
		public UIntRtdbDataHandler FanSpeedMaxInDemandVOC { get; private set; }
		public UIntRtdbDataHandler FanSpeedMaxInDemandCO2 { get; private set; }
		public UIntRtdbDataHandler FanSpeedMaxInDemandTemp { get; private set; }

		/// <summary>
		/// Eight override entries: the supply and extract fans each have a maximum, two setpoints
		/// and a minimum.
		/// </summary>
		public UIntRtdbDataHandler SupplyFanRpmMaxInUserdefinedoverride { get; private set; }
		public UIntRtdbDataHandler SupplyFanRpmSetPointUserdefinedoverride1 { get; private set; }
		public UIntRtdbDataHandler SupplyFanRpmSetPointUserdefinedoverride2 { get; private set; }
		public UIntRtdbDataHandler SupplyFanRpmMinInUserdefinedoverride { get; private set; }
		public UIntRtdbDataHandler ExtractFanRpmMaxInUserdefinedoverride { get; private set; }
		public UIntRtdbDataHandler ExtractFanRpmSetPointUserdefinedoverride1 { get; private set; }
		public UIntRtdbDataHandler ExtractFanRpmSetPointUserdefinedoverride2 { get; private set; }
		public UIntRtdbDataHandler ExtractFanRpmMinInUserdefinedoverride { get; private set; }

		/// <summary>
		/// Comfort-temperature group: an enable flag turned into bool by val != 0, seven float
		/// entries and one unsigned entry for the extract-fan rpm increase.
		/// </summary>
		public BoolRtdbDataHandler ComfortTempEnable { get; private set; }
		public FloatRtdbDataHandler ComfortTempSupplyDeltaLowLimit { get; private set; }
		public FloatRtdbDataHandler ComfortTempSupplyDeltaHighLimit { get; private set; }
		public FloatRtdbDataHandler ComfortTempT1max { get; private set; }
		public FloatRtdbDataHandler ComfortTempT1min { get; private set; }
		public FloatRtdbDataHandler ComfortTempSupplyDeltaExpected { get; private set; }
		public FloatRtdbDataHandler ComfortTempSupplyLimitPband { get; private set; }
		public UIntRtdbDataHandler ComfortTempExtractFanRpmIncrease { get; private set; }
		public FloatRtdbDataHandler ComfortTempSupplyCurrentRpmIncreaseEx { get; private set; }

		/// <summary>
		/// Four unsigned entries in the SGP30 group: raw VOC, lower limit, upper limit and
		/// converted value.
		/// </summary>
		public UIntRtdbDataHandler SGP30VOC { get; private set; }
		public UIntRtdbDataHandler SGP30LimitedMin { get; private set; }
		public UIntRtdbDataHandler SGP30LimitedMax { get; private set; }
		public UIntRtdbDataHandler SGP30VOCConvertedValue { get; private set; }

		/// <summary>
		/// Three unsigned wax-motor entries: motor, on-limit and break.
		/// </summary>
		public UIntRtdbDataHandler BypassWaxMotor { get; private set; }
		public UIntRtdbDataHandler BypassWaxMotorOnLimit { get; private set; }
		public UIntRtdbDataHandler BypassWaxMotorBreak { get; private set; }

		/// <summary>
		/// Builds every handler from the stored database. It must run after construction and before
		/// any handler is read. Calling it again makes new handler objects, so references taken
		/// earlier still point to the old ones.
		/// </summary>
		public void Init()
		{
			// T1 to T5 each wrap the matching RamIdxT entry as float.
			T1 = new FloatRtdbDataHandler(rtdb.RamIdxT1);
			T2 = new FloatRtdbDataHandler(rtdb.RamIdxT2);
			T3 = new FloatRtdbDataHandler(rtdb.RamIdxT3);
			T4 = new FloatRtdbDataHandler(rtdb.RamIdxT4);
			T5 = new FloatRtdbDataHandler(rtdb.RamIdxT5);
			// The lambda yields true only when the raw value is 0, the reverse of the val != 0
			// lambdas used elsewhere. For example, a raw bypass-control value of 0 gives true and
			// a value of 1 gives false.
			IsHeatRecovery = new BoolRtdbDataHandler(rtdb.RamIdxBypassControl, raw => raw == 0);
			CO2Value = new UIntRtdbDataHandler(rtdb.RamIdxHac1Co2);
			RHValue = new UIntRtdbDataHandler(rtdb.RamIdxRh3Corrected);
			// SystemID uses its own handler type over the single SystemID entry.
			SystemID = new SystemIdRtdbDataHandler(rtdb.SystemID);
			RamIdxUnitMode = new UIntRtdbDataHandler(rtdb.RamIdxUnitMode);
			FANStep0Setting = new UIntRtdbDataHandler(rtdb.FANStep0Setting);
			FANStep1Setting = new UIntRtdbDataHandler(rtdb.FANStep1Setting);
			FANStep2Setting = new UIntRtdbDataHandler(rtdb.FANStep2Setting);
			FANStep3Setting = new UIntRtdbDataHandler(rtdb.FANStep3Setting);
			FANStep4Setting = new UIntRtdbDataHandler(rtdb.FANStep4Setting);
			RpmSetMin = new UIntRtdbDataHandler(rtdb.RpmSetMin);
            NominalRpmSetmin = new UIntRtdbDataHandler(rtdb.NominalRpmSetmin);
            NominalRpmSetMax = new UIntRtdbDataHandler(rtdb.NominalRpmSetMax);
			RpmSetMax = new UIntRtdbDataHandler(rtdb.RpmSetMax);
			RefValEx = new UIntRtdbDataHandler(rtdb.RefValEx);
			RefValSupl = new UIntRtdbDataHandler(rtdb.RefValSupl);
			// The business-logic state gets its own handler type over CurrentBLState.
			CurrentBLState = new BusinessLogicStateRtdbDataHandler(rtdb.CurrentBLState);
			FanSpeed = new UIntRtdbDataHandler(rtdb.RomIdxSpeedLevel);
			// Order matters here: the high part comes first and the low part second.
			BoardSerNum = new SystemNumberRtdbDataHandler(rtdb.SystemSerialNumHigh, rtdb.SystemSerialNum);
			SwitchAB = new SwitchAorBRtdbDataHandler(rtdb.HALLeft, rtdb.HALRight);
			BrdDateTime = new UIntRtdbDataHandler(rtdb.DateTime);
			FirmwareVer = new UIntRtdbDataHandler(rtdb.FWVersion);
			HAC1FirmwareVersion = new UIntRtdbDataHandler(rtdb.RamIdxHac1FirmwareVersion);
			// The eight name entries are passed in order from SystemName1 to SystemName8.
			BoardName = new StringRtdbDataHandler(rtdb.SystemName1, rtdb.SystemName2, rtdb.SystemName3, rtdb.SystemName4,
				rtdb.SystemName5, rtdb.SystemName6, rtdb.SystemName7, rtdb.SystemName8);
			IpAddr = new UIntRtdbDataHandler(rtdb.CurrentIPAddress);
			Gateway = new UIntRtdbDataHandler(rtdb.CurrentIPGateway);
			Mask = new UIntRtdbDataHandler(rtdb.CurrentIPMask);
			DefIpAddr = new UIntRtdbDataHandler(rtdb.DefaultIPAddress);
			DefGateway = new UIntRtdbDataHandler(rtdb.DefaultIPGateway);
			DefMask = new UIntRtdbDataHandler(rtdb.DefaultIPMask);
			Dhcp = new UIntRtdbDataHandler(rtdb.DHCPEN);
			// The low part comes first here, unlike BoardSerNum above.
			MacAddress = new MacAddressRtdbDataHandler(rtdb.MACAddrLow, rtdb.MACAddrHigh);
			NumOfWeekProgram = new UIntRtdbDataHandler(rtdb.NumOfWeekProgram);
			FilterRemainingTime = new UIntRtdbDataHandler(rtdb.FilterRemainingTime);
			FilterDefaultTime = new UIntRtdbDataHandler(rtdb.FilterDefaultTime);
			// Four entries, given in the order period, time, dirtiness degree and alarm.
			FilterValue = new FilterRtdbDataHandler(rtdb.RamIdxFilterPeriod, rtdb.RamIdxFilterTime,
				rtdb.FilterDirtinessDegree, rtdb.FilterAlarm);
			ActiveComponets = new ActiveComponetsRtdbDataHandler(rtdb.RamIdxHac1ActiveComponent);
			// Reads SystemIDComponents, not one of the RamIdxHac1 component entries.
			Components = new SystemComponentsRtdbDataHandler(rtdb.SystemIDComponents);
			MonitoringAlarms = new MonitoringAlarmRtdbDataHandler(rtdb.RamIdxAlarm1);
			LastActiveAlarm = new UIntRtdbDataHandler(rtdb.LastActiveAlarm);
			PressOut1 = new FloatRtdbDataHandler(rtdb.PressOut1);
			PressOut2 = new FloatRtdbDataHandler(rtdb.PressOut2);
			SupplyFanCtrl = new UIntRtdbDataHandler(rtdb.SupplyFANCtrl);
			ExtractFANCtrl = new UIntRtdbDataHandler(rtdb.ExtractFANCtrl);
			// The same VOC entry is passed again to Co2Voc below.
			VocSensor = new UIntRtdbDataHandler(rtdb.VOC);
			Hac1Components = new ActiveComponetsRtdbDataHandler(rtdb.RamIdxHac1Components);
			// Signed handler, so this value is read as an int rather than a uint.
			SupplyFlowImbalance = new IntRtdbDataHandler(rtdb.SupplyFlowImbalance);
		    NominalFlowEx = new UIntRtdbDataHandler(rtdb.NominalFlowEx);
			CalibrationFlow = new UIntRtdbDataHandler(rtdb.CalFlowEx);
            InitCalibrationFlowEx = new UIntRtdbDataHandler(rtdb.InitCalEx);
			WeeklyCalibrationFlowEx = new UIntRtdbDataHandler(rtdb.WeeklyCalEx);
		    InitCalibrationFlowSupl = new UIntRtdbDataHandler(rtdb.InitCalSupl);
			WeeklyCalibrationFlowSupl = new UIntRtdbDataHandler(rtdb.WeeklyCalSupl);
			BypassTmin = new FloatRtdbDataHandler(rtdb.BypassTmin);
			BypassTmax = new FloatRtdbDataHandler(rtdb.BypassTmax);
			BypassTimeout = new UIntRtdbDataHandler(rtdb.RamIdxBypassManualTimeout);
			AfterHeaterT2Setpoint = new IntRtdbDataHandler(rtdb.RomIdxAfterHeaterT2SetPoint);
			AfterHeaterT3Setpoint = new IntRtdbDataHandler(rtdb.RomIdxAfterHeaterT3SetPoint);
			AfterHeaterT5Setpoint = new IntRtdbDataHandler(rtdb.RomIdxAfterHeaterT5SetPoint);
			// The property is FireplacePresent, but the entry it wraps is named FireplacePreset.
			FireplacePresent = new UIntRtdbDataHandler(rtdb.FireplacePreset);
			RhSetpoint = new UIntRtdbDataHandler(rtdb.RomIdxRhSetPoint);
			// The six PPM entries go in unit order first, then external order. The individual PPM
			// handlers further down wrap the same entries again.
			VocSetpoint = new VocSetpointRtdbDataHandler(rtdb.PPM1Unit, rtdb.PPM2Unit,
				rtdb.PPM3Unit, rtdb.PPM1External, rtdb.PPM2External,
				rtdb.PPM3External);
			// Any nonzero raw value maps to true; for example, 2 gives true and 0 gives false.
			HygrostatSignal = new BoolRtdbDataHandler(rtdb.RamIdxHygrostatSignal, val => val != 0);
			OutdoorTempLimit = new FloatRtdbDataHandler(rtdb.OutdoorTempLimit);
			DefrostTempLowLimit = new FloatRtdbDataHandler(rtdb.DefrostTempLowLimit);
			DefrostTempUpLimit = new UIntRtdbDataHandler(rtdb.DefrostTempUpLimit);
			DefrostEffLimit = new FloatRtdbDataHandler(rtdb.DefrostEffLimit);
			DefrostMinTimeBefore = new UIntRtdbDataHandler(rtdb.DefrostMinTimeBefore);
			DefrostMinTime = new UIntRtdbDataHandler(rtdb.DefrostMinTime);
			// BrdWorkTime is assigned here, apart from BrdDateTime, and reads the WorkTime entry.
			BrdWorkTime = new UIntRtdbDataHandler(rtdb.WorkTime);
			WeeklyServoIsBad = new UIntRtdbDataHandler(rtdb.WeeklyServoIsBad);
			// Pairs HACCO2Val with VOC, so it differs from CO2Value, which reads RamIdxHac1Co2.
			Co2Voc = new Co2VocRtdbDataHandler(rtdb.HACCO2Val, rtdb.VOC);
			StartExploitationDateStamp = new UIntRtdbDataHandler(rtdb.StartExploitationDateStamp);
			WeeklyCanEnable = new BoolRtdbDataHandler(rtdb.WeeklyCalEn, val => val != 0);
			ServoflowEnable = new BoolRtdbDataHandler(rtdb.ServoflowEN, val => val != 0);
			DI1OverrideUsingMode = new UIntRtdbDataHandler(rtdb.DI1OverrideUsingMode);
			DI2OverrideUsingMode = new UIntRtdbDataHandler(rtdb.DI2OverrideUsingMode);
			DayLightSavingTimeEnabled = new UIntRtdbDataHandler(rtdb.DayLightSavingTimeEnabled);
			// Single-entry views over the same six entries that VocSetpoint combines above.
			PPM1Unit = new UIntRtdbDataHandler(rtdb.PPM1Unit);
			PPM2Unit = new UIntRtdbDataHandler(rtdb.PPM2Unit);
			PPM3Unit = new UIntRtdbDataHandler(rtdb.PPM3Unit);
			PPM1External = new UIntRtdbDataHandler(rtdb.PPM1External);
			PPM2External = new UIntRtdbDataHandler(rtdb.PPM2External);
			PPM3External = new UIntRtdbDataHandler(rtdb.PPM3External);
			// InitialCalDone and NightModeEnable both use val != 0, so any nonzero value counts as
			// true.
			InitialCalDone = new BoolRtdbDataHandler(rtdb.InitialCalDone, val => val != 0);
			NightModeEnable = new BoolRtdbDataHandler(rtdb.NightModeEnable, val => val != 0);
			RomIdxNightModeStartHour = new UIntRtdbDataHandler(rtdb.RomIdxNightModeStartHour);
			RomIdxNightModeStartMin = new UIntRtdbDataHandler(rtdb.RomIdxNightModeStartMin);
			RomIdxNightModeEndHour = new UIntRtdbDataHandler(rtdb.RomIdxNightModeEndHour);
			RomIdxNightModeEndMin = new UIntRtdbDataHandler(rtdb.RomIdxNightModeEndMin);
            // The public fields are assigned here with the properties, replacing any value a
            // caller set before Init.
            InitialNominalFlowEx = new FloatRtdbDataHandler(rtdb.InitialNominalFlowEx);
            InitialNominalFlowSup = new FloatRtdbDataHandler(rtdb.InitialNominalFlowSup);

            // Reads the NeedInverseBypassState entry as an unsigned integer.
            InverseBypassState = new UIntRtdbDataHandler(rtdb.NeedInverseBypassState);

			BypassTestType = new UIntRtdbDataHandler(rtdb.RamBypassTestType);
			// This replaces any handler a caller put in through the public setter.
			BypassTestTimeout = new UIntRtdbDataHandler(rtdb.RamBypassTestTimeout);
			PreheaterTestType = new UIntRtdbDataHandler(rtdb.RamPreheaterTestType);
			PreheaterTestTimeout = new UIntRtdbDataHandler(rtdb.RamPreheaterTestTimeout);
			PreheaterDutyCycle = new UIntRtdbDataHandler(rtdb.PreheaterDutyCycle);
			BypassActualState = new UIntRtdbDataHandler(rtdb.RamIdxBypassActualState);

			FPC = new UIntRtdbDataHandler(rtdb.FPC);
			FPCSend = new UIntRtdbDataHandler(rtdb.FPCSend);
			FPCRecevie = new UIntRtdbDataHandler(rtdb.FPCRecevie);
			FPCMonthTime = new UIntRtdbDataHandler(rtdb.FPCMonthTime);
			FPCTest = new UIntRtdbDataHandler(rtdb.FPCTest);
			FPCTestTime = new UIntRtdbDataHandler(rtdb.FPCTestTime);
			HistoryLogInterval = new UIntRtdbDataHandler(rtdb.HistoryLogInterval);
			FanSpeedMinInDemand = new UIntRtdbDataHandler(rtdb.FanSpeedMinInDemand);
			HistoryLogFunc = new UIntRtdbDataHandler(rtdb.HistoryLogFunc);
			HistoryRecordMask = new UIntRtdbDataHandler(rtdb.HistoryRecordMask);
			// The only handler in the FPC group that turns its value into bool, using val != 0.
			FPCMonthTest = new BoolRtdbDataHandler(rtdb.FPCMonthTest, val => val != 0);

			BypassTminSummer = new FloatRtdbDataHandler(rtdb.BypassTminSummer);
			BypassTmaxSummer = new FloatRtdbDataHandler(rtdb.BypassTmaxSummer);
			RHSetpointSummer = new UIntRtdbDataHandler(rtdb.RHSetpointSummer);

			// The enable flag becomes bool through val != 0; the P-band next to it stays float.
			DemandTempControllerEnable = new BoolRtdbDataHandler(rtdb.DemandTempControllerEnable, val => val != 0);
			DemandTempControllerPBand = new FloatRtdbDataHandler(rtdb.DemandTempControllerPBand);

			RefValCalibrEx = new UIntRtdbDataHandler(rtdb.RefValCalibrEx);
			RefValCalibrSupl = new UIntRtdbDataHandler(rtdb.RefValCalibrSupl);

			AutoSetbackTo = new UIntRtdbDataHandler(rtdb.AutoSetbackTo);

			FanSpeedMaxInDemandRH = new UIntRtdbDataHandler(rtdb.FanSpeedMaxInDemandRH);
			FanSpeedMaxInDemandVOC = new UIntRtdbDataHandler(rtdb.FanSpeedMaxInDemandVOC);
			FanSpeedMaxInDemandCO2 = new UIntRtdbDataHandler(rtdb.FanSpeedMaxInDemandCO2);
			FanSpeedMaxInDemandTemp = new UIntRtdbDataHandler(rtdb.FanSpeedMaxInDemandTemp);

			SupplyFanRpmMaxInUserdefinedoverride = new UIntRtdbDataHandler(rtdb.SupplyFanRpmMaxInUserdefinedoverride);
			SupplyFanRpmSetPointUserdefinedoverride1 = new UIntRtdbDataHandler(rtdb.SupplyFanRpmSetPointUserdefinedoverride1);
			SupplyFanRpmSetPointUserdefinedoverride2 = new UIntRtdbDataHandler(rtdb.SupplyFanRpmSetPointUserdefinedoverride2);
			SupplyFanRpmMinInUserdefinedoverride = new UIntRtdbDataHandler(rtdb.SupplyFanRpmMinInUserdefinedoverride);
			ExtractFanRpmMaxInUserdefinedoverride = new UIntRtdbDataHandler(rtdb.ExtractFanRpmMaxInUserdefinedoverride);
			ExtractFanRpmSetPointUserdefinedoverride1 = new UIntRtdbDataHandler(rtdb.ExtractFanRpmSetPointUserdefinedoverride1);
			ExtractFanRpmSetPointUserdefinedoverride2 = new UIntRtdbDataHandler(rtdb.ExtractFanRpmSetPointUserdefinedoverride2);
			ExtractFanRpmMinInUserdefinedoverride = new UIntRtdbDataHandler(rtdb.ExtractFanRpmMinInUserdefinedoverride);

			// The enable flag uses val != 0, so any nonzero raw value enables it.
			ComfortTempEnable = new BoolRtdbDataHandler(rtdb.ComfortTempEnable, val => val != 0);
			ComfortTempSupplyDeltaLowLimit = new FloatRtdbDataHandler(rtdb.ComfortTempSupplyDeltaLowLimit);
			ComfortTempSupplyDeltaHighLimit = new FloatRtdbDataHandler(rtdb.ComfortTempSupplyDeltaHighLimit);
			ComfortTempT1max = new FloatRtdbDataHandler(rtdb.ComfortTempT1max);
			ComfortTempT1min = new FloatRtdbDataHandler(rtdb.ComfortTempT1min);
			ComfortTempSupplyDeltaExpected = new FloatRtdbDataHandler(rtdb.ComfortTempSupplyDeltaExpected);
			ComfortTempSupplyLimitPband = new FloatRtdbDataHandler(rtdb.ComfortTempSupplyLimitPband);
			ComfortTempExtractFanRpmIncrease = new UIntRtdbDataHandler(rtdb.ComfortTempExtractFanRpmIncrease);
			ComfortTempSupplyCurrentRpmIncreaseEx = new FloatRtdbDataHandler(rtdb.ComfortTempSupplyCurrentRpmIncreaseEx);

			SGP30VOC = new UIntRtdbDataHandler(rtdb.SGP30VOC);
			SGP30LimitedMin = new UIntRtdbDataHandler(rtdb.SGP30LimitedMin);
			SGP30LimitedMax = new UIntRtdbDataHandler(rtdb.SGP30LimitedMax);
			SGP30VOCConvertedValue = new UIntRtdbDataHandler(rtdb.SGP30VOCConvertedValue);

			// The wax-motor handlers are the last ones Init builds.
			BypassWaxMotor = new UIntRtdbDataHandler(rtdb.BypassWaxMotor);
			BypassWaxMotorOnLimit = new UIntRtdbDataHandler(rtdb.BypassWaxMotorOnLimit);
			BypassWaxMotorBreak = new UIntRtdbDataHandler(rtdb.BypassWaxMotorBreak);
		}
	}
}
