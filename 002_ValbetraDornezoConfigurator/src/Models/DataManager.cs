/*
 * Builds and holds a set of typed handler objects, each bound to one or more rows of a real-time
 * database passed in at construction. The constructor only checks and stores that database and
 * creates the application information object. Every handler member stays null until Init is
 * called, which creates all of them in one pass. Most handlers wrap a single row, while a few
 * combine several rows, such as a name spread over eight rows or a value split into high and low
 * parts. Callers read the handlers through the public members after Init. The manager itself keeps
 * no state beyond the database reference and the application information.
 */
using System;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
	/// <summary>
	/// Groups the handlers for one database instance in one place. The raw row chosen for a member
	/// and the handler type it is wrapped in (float, signed, unsigned, boolean or a composite)
	/// together decide how that member's value is seen by callers.
	/// </summary>
	public class DataManager
	{
		/// <summary>
		/// Row source for every handler created in Init. It is assigned once in the constructor and
		/// cannot be null afterwards, because a null argument throws before assignment.
		/// </summary>
		private readonly RealTimeDataBase _rtdb;

		public DataManager(RealTimeDataBase rtdb)
		{
			// A null database is rejected here, so Init can read rows from _rtdb without checks of
			// its own.
			if (rtdb == null)
			{
				throw new ArgumentNullException(nameof(rtdb));
			}

			_rtdb = rtdb;
			// AppInfo is the only member created in the constructor and it has no setter, so it
			// exists before Init and is never replaced. All handler members are created later, by
			// Init.
			AppInfo = new ApplicationInformation();
		}

		/// <summary>
		/// These are public fields rather than properties, so any caller can overwrite them. Init
		/// assigns them the same way it assigns the properties, from the InitialNominalFlowEx and
		/// InitialNominalFlowSup rows.
		/// </summary>
		public FloatRtdbDataHandler InitialNominalFlowEx;
		public FloatRtdbDataHandler InitialNominalFlowSup;

		/// <summary>
		/// Public field wrapping the NeedInverseBypassState row. It is not the BypassActualState
		/// row, which has its own handler further down.
		/// </summary>
		public UIntRtdbDataHandler InverseBypassState;

		/// <summary>
		/// ActiveComponets and Hac1Components share a handler type but wrap different rows:
		/// RamIdxHac1ActiveComponent and RamIdxHac1Components.
		/// </summary>
		public ActiveComponetsRtdbDataHandler ActiveComponets { get; private set; }

		public ActiveComponetsRtdbDataHandler Hac1Components { get; private set; }

		public ApplicationInformation AppInfo { get; }
		/// <summary>
		/// Each boolean handler is built with a conversion from the raw row value. For this one and
		/// most others the conversion is val != 0, so a raw 0 reads as false and any other value,
		/// such as 1 or 5, reads as true.
		/// </summary>
		public BoolRtdbDataHandler ComfortTempEnable { get; private set; }

		public BoolRtdbDataHandler DemandTempControllerEnable { get; private set; }

		public BoolRtdbDataHandler FPCMonthTest { get; private set; }

		/// <summary>
		/// Reads the RamIdxHygrostatSignal row with the non-zero test, so a raw 0 gives false.
		/// </summary>
		public BoolRtdbDataHandler HygrostatSignal { get; private set; }

		public BoolRtdbDataHandler InitialCalDone { get; private set; }

		/// <summary>
		/// Unlike the other boolean members, this one has a public setter and an inverted
		/// conversion. It wraps RamIdxBypassControl with raw == 0, so a raw 0 reads as true and a
		/// raw 1 reads as false.
		/// </summary>
		public BoolRtdbDataHandler IsHeatRecovery { get; set; }

		public BoolRtdbDataHandler NightModeEnable { get; private set; }
		public BoolRtdbDataHandler ServoflowEnable { get; private set; }

		public BoolRtdbDataHandler WeeklyCanEnable { get; private set; }

		/// <summary>
		/// Wraps the CurrentBLState row in its own handler type instead of a plain unsigned one.
		/// </summary>
		public BusinessLogicStateRtdbDataHandler CurrentBLState { get; private set; }

		/// <summary>
		/// Combines the HACCO2Val and VOC rows. The VOC row is also wrapped separately by
		/// VocSensor, so two handlers refer to the same row object.
		/// </summary>
		public Co2VocRtdbDataHandler Co2Voc { get; private set; }

		/// <summary>
		/// Built from four rows in this order: RamIdxFilterPeriod, RamIdxFilterTime,
		/// FilterDirtinessDegree and FilterAlarm. FilterRemainingTime and FilterDefaultTime are
		/// wrapped separately as plain unsigned values.
		/// </summary>
		public FilterRtdbDataHandler FilterValue { get; private set; }

		public FloatRtdbDataHandler BypassTmax { get; private set; }

		public FloatRtdbDataHandler BypassTmaxSummer { get; private set; }

		public FloatRtdbDataHandler BypassTmin { get; private set; }

		public FloatRtdbDataHandler BypassTminSummer { get; private set; }

		public FloatRtdbDataHandler ComfortTempSupplyCurrentRpmIncreaseEx { get; private set; }

		public FloatRtdbDataHandler ComfortTempSupplyDeltaExpected { get; private set; }

		public FloatRtdbDataHandler ComfortTempSupplyDeltaHighLimit { get; private set; }

		public FloatRtdbDataHandler ComfortTempSupplyDeltaLowLimit { get; private set; }

		public FloatRtdbDataHandler ComfortTempSupplyLimitPband { get; private set; }

		public FloatRtdbDataHandler ComfortTempT1max { get; private set; }

		public FloatRtdbDataHandler ComfortTempT1min { get; private set; }

		public FloatRtdbDataHandler DefrostEffLimit { get; private set; }

		public FloatRtdbDataHandler DefrostTempLowLimit { get; private set; }

		public FloatRtdbDataHandler DemandTempControllerPBand { get; private set; }

		public FloatRtdbDataHandler OutdoorTempLimit { get; private set; }

		public FloatRtdbDataHandler PressOut1 { get; private set; }

		public FloatRtdbDataHandler PressOut2 { get; private set; }

		/// <summary>
		/// T1 to T5 each wrap the matching RamIdxT row as a float.
		/// </summary>
		public FloatRtdbDataHandler T1 { get; private set; }

		public FloatRtdbDataHandler T2 { get; private set; }

		public FloatRtdbDataHandler T3 { get; private set; }

		public FloatRtdbDataHandler T4 { get; private set; }

		public FloatRtdbDataHandler T5 { get; private set; }

		/// <summary>
		/// The after-heater setpoints use the signed integer handler, while PreheaterT2Setpoint
		/// further down uses the float handler.
		/// </summary>
		public IntRtdbDataHandler AfterHeaterT2Setpoint { get; private set; }

		public IntRtdbDataHandler AfterHeaterT3Setpoint { get; private set; }

		public IntRtdbDataHandler AfterHeaterT5Setpoint { get; private set; }

		/// <summary>
		/// Wraps SupplyFlowImbalance with the signed handler, the same kind used for the
		/// after-heater setpoints.
		/// </summary>
		public IntRtdbDataHandler SupplyFlowImbalance { get; private set; }

		/// <summary>
		/// Takes the low row first and the high row second. BoardSerNum is built in the opposite
		/// order, high row first, so the argument order must follow each constructor.
		/// </summary>
		public MacAddressRtdbDataHandler MacAddress { get; private set; }

		public MonitoringAlarmRtdbDataHandler MonitoringAlarms { get; private set; }

		/// <summary>
		/// Assembled from eight consecutive name rows. The order of the array is the order the
		/// handler receives them.
		/// </summary>
		public StringRtdbDataHandler BoardName { get; private set; }

		/// <summary>
		/// Built from two rows, HALLeft then HALRight.
		/// </summary>
		public SwitchAorBRtdbDataHandler SwitchAB { get; private set; }

		public SystemComponentsRtdbDataHandler Components { get; private set; }

		/// <summary>
		/// Wraps the SystemID row in its own handler type. The component list is read from
		/// SystemIDComponents through Components.
		/// </summary>
		public SystemIdRtdbDataHandler SystemID { get; private set; }

		/// <summary>
		/// Built from SystemSerialNumHigh followed by SystemSerialNum.
		/// </summary>
		public SystemNumberRtdbDataHandler BoardSerNum { get; private set; }

		public UIntRtdbDataHandler AutoSetbackTo { get; private set; }

		public UIntRtdbDataHandler BrdDateTime { get; private set; }

		public UIntRtdbDataHandler BrdWorkTime { get; private set; }

		public UIntRtdbDataHandler BrdWorkTimeUnsafe { get; private set; }

		public UIntRtdbDataHandler BypassActualState { get; private set; }

		/// <summary>
		/// This member and IsHeatRecovery are the only properties with a public setter, so code
		/// outside this class can replace the handler Init created.
		/// </summary>
		public UIntRtdbDataHandler BypassTestTimeout { get; set; }

		public UIntRtdbDataHandler BypassTestType { get; private set; }

		public UIntRtdbDataHandler BypassTimeout { get; private set; }

		public UIntRtdbDataHandler BypassWaxMotor { get; private set; }

		public UIntRtdbDataHandler BypassWaxMotorBreak { get; private set; }

		public UIntRtdbDataHandler BypassWaxMotorOnLimit { get; private set; }

		public UIntRtdbDataHandler BypassWaxMotorDelayTime { get; private set; }

		public UIntRtdbDataHandler CalibrationFlow { get; private set; }

		/// <summary>
		/// Wraps RamIdxHac1Co2. Co2Voc reads its CO2 part from the HACCO2Val row instead, so the
		/// two members are bound to different rows.
		/// </summary>
		public UIntRtdbDataHandler CO2Value { get; private set; }

		public UIntRtdbDataHandler ComfortTempExtractFanRpmIncrease { get; private set; }

		public UIntRtdbDataHandler DayLightSavingTimeEnabled { get; private set; }

		/// <summary>
		/// The Def members wrap the DefaultIP rows. IpAddr, Gateway and Mask wrap the CurrentIP
		/// rows, and Dhcp wraps DHCPEN.
		/// </summary>
		public UIntRtdbDataHandler DefGateway { get; private set; }

		public UIntRtdbDataHandler DefIpAddr { get; private set; }

		public UIntRtdbDataHandler DefMask { get; private set; }

		public UIntRtdbDataHandler DefrostMinTime { get; private set; }

		public UIntRtdbDataHandler DefrostMinTimeBefore { get; private set; }

		public UIntRtdbDataHandler DefrostTempUpLimit { get; private set; }

		public UIntRtdbDataHandler Dhcp { get; private set; }
		public UIntRtdbDataHandler DI1OverrideUsingMode { get; private set; }

		public UIntRtdbDataHandler DI2OverrideUsingMode { get; private set; }

		public UIntRtdbDataHandler ExtractFANCtrl { get; private set; }

		public UIntRtdbDataHandler ExtractFanRpmMaxInUserdefinedoverride { get; private set; }

		public UIntRtdbDataHandler ExtractFanRpmMinInUserdefinedoverride { get; private set; }

		public UIntRtdbDataHandler ExtractFanRpmSetPointUserdefinedoverride1 { get; private set; }

		public UIntRtdbDataHandler ExtractFanRpmSetPointUserdefinedoverride2 { get; private set; }

		/// <summary>
		/// Despite the member name, this reads the RomIdxSpeedLevel row.
		/// </summary>
		public UIntRtdbDataHandler FanSpeed { get; private set; }

		public UIntRtdbDataHandler FanSpeedMaxInDemandCO2 { get; private set; }

		public UIntRtdbDataHandler FanSpeedMaxInDemandRH { get; private set; }

		public UIntRtdbDataHandler FanSpeedMaxInDemandTemp { get; private set; }

		public UIntRtdbDataHandler FanSpeedMaxInDemandVOC { get; private set; }

		public UIntRtdbDataHandler FanSpeedMinInDemand { get; private set; }

		public UIntRtdbDataHandler AbsolutMAXSpeed { get; private set; }
		public UIntRtdbDataHandler FANStep0Setting { get; private set; }

		public UIntRtdbDataHandler FANStep1Setting { get; private set; }

		public UIntRtdbDataHandler FANStep2Setting { get; private set; }

		public UIntRtdbDataHandler FANStep3Setting { get; private set; }

		public UIntRtdbDataHandler FANStep4Setting { get; private set; }

		public UIntRtdbDataHandler FilterDefaultTime { get; private set; }

		public UIntRtdbDataHandler FilterRemainingTime { get; private set; }

		public UIntRtdbDataHandler FireplacePresent { get; private set; }

		public UIntRtdbDataHandler FirmwareVer { get; private set; }

		public UIntRtdbDataHandler FPC { get; private set; }

		public UIntRtdbDataHandler FPCMonthTime { get; private set; }

		public UIntRtdbDataHandler FPCRecevie { get; private set; }

		public UIntRtdbDataHandler FPCSend { get; private set; }

		public UIntRtdbDataHandler FPCTest { get; private set; }

		public UIntRtdbDataHandler FPCTestTime { get; private set; }

		public UIntRtdbDataHandler Gateway { get; private set; }

		public UIntRtdbDataHandler HAC1FirmwareVersion { get; private set; }

		public UIntRtdbDataHandler HistoryLogFunc { get; private set; }

		public UIntRtdbDataHandler HistoryLogInterval { get; private set; }

		public UIntRtdbDataHandler HistoryRecordMask { get; private set; }

		public UIntRtdbDataHandler InitCalibrationFlowEx { get; private set; }

		public UIntRtdbDataHandler InitCalibrationFlowSupl { get; private set; }

		public UIntRtdbDataHandler IpAddr { get; private set; }

		public UIntRtdbDataHandler LastActiveAlarm { get; private set; }

		public UIntRtdbDataHandler Mask { get; private set; }

		public UIntRtdbDataHandler NominalFlowEx { get; private set; }

		public UIntRtdbDataHandler NominalRpmSetMax { get; private set; }

		public UIntRtdbDataHandler NominalRpmSetmin { get; private set; }

		public UIntRtdbDataHandler NumOfWeekProgram { get; private set; }

		/// <summary>
		/// The six PPM members wrap the same rows that are also passed together to VocSetpoint, so
		/// each of those rows is held by two handlers.
		/// </summary>
		public UIntRtdbDataHandler PPM1External { get; private set; }

		public UIntRtdbDataHandler PPM1Unit { get; private set; }

		public UIntRtdbDataHandler PPM2External { get; private set; }

		public UIntRtdbDataHandler PPM2Unit { get; private set; }

		public UIntRtdbDataHandler PPM3External { get; private set; }

		public UIntRtdbDataHandler PPM3Unit { get; private set; }

		public UIntRtdbDataHandler PreheaterDutyCycle { get; private set; }

		public UIntRtdbDataHandler PreheaterTestTimeout { get; private set; }

		public UIntRtdbDataHandler PreheaterTestType { get; private set; }

		public UIntRtdbDataHandler RamIdxUnitMode { get; private set; }

		public UIntRtdbDataHandler RefValCalibrEx { get; private set; }

		public UIntRtdbDataHandler RefValCalibrSupl { get; private set; }

		public UIntRtdbDataHandler RefValEx { get; private set; }

		public UIntRtdbDataHandler RefValSupl { get; private set; }

		public UIntRtdbDataHandler RhSetpoint { get; private set; }

		public UIntRtdbDataHandler RHSetpointSummer { get; private set; }

		public UIntRtdbDataHandler RHValue { get; private set; }

		public UIntRtdbDataHandler RomIdxNightModeEndHour { get; private set; }

		public UIntRtdbDataHandler RomIdxNightModeEndMin { get; private set; }

		public UIntRtdbDataHandler RomIdxNightModeStartHour { get; private set; }

		public UIntRtdbDataHandler RomIdxNightModeStartMin { get; private set; }

		public UIntRtdbDataHandler RpmSetMax { get; private set; }

		public UIntRtdbDataHandler RpmSetMin { get; private set; }

		public UIntRtdbDataHandler SGP30LimitedMax { get; private set; }

		public UIntRtdbDataHandler SGP30LimitedMin { get; private set; }

		public UIntRtdbDataHandler SGP30VOC { get; private set; }

		public UIntRtdbDataHandler SGP30VOCConvertedValue { get; private set; }

		public UIntRtdbDataHandler StartExploitationDateStamp { get; private set; }

		public UIntRtdbDataHandler SupplyFanCtrl { get; private set; }

		public UIntRtdbDataHandler SupplyFanRpmMaxInUserdefinedoverride { get; private set; }

		public UIntRtdbDataHandler SupplyFanRpmMinInUserdefinedoverride { get; private set; }

		public UIntRtdbDataHandler SupplyFanRpmSetPointUserdefinedoverride1 { get; private set; }

		public UIntRtdbDataHandler SupplyFanRpmSetPointUserdefinedoverride2 { get; private set; }

		public UIntRtdbDataHandler VocSensor { get; private set; }

		public UIntRtdbDataHandler WeeklyCalibrationFlowEx { get; private set; }

		public UIntRtdbDataHandler WeeklyCalibrationFlowSupl { get; private set; }

		public UIntRtdbDataHandler WeeklyServoIsBad { get; private set; }
		/// <summary>
		/// A composite of six rows: the three Unit rows first, then the three External rows.
		/// </summary>
		public VocSetpointRtdbDataHandler VocSetpoint { get; private set; }

		public FloatRtdbDataHandler Taho1 { get; private set; }

		public FloatRtdbDataHandler Taho2 { get; private set; }

		public UIntRtdbDataHandler IsHeaterOutUnit { get; private set; }

		public UIntRtdbDataHandler RadioSettings { get; private set; }

		public UIntRtdbDataHandler DefrostMinTimeBeforeWOPreheater { get; private set; }

		public UIntRtdbDataHandler OutdoorTempUpperLimit { get; private set; }

		public UIntRtdbDataHandler FilterLifeBoost { get; private set; }

		public FloatRtdbDataHandler PreheaterT2Setpoint { get; private set; }

		public UIntRtdbDataHandler PRpmMinPreheater { get; private set; }

		public UIntRtdbDataHandler MinPreheaterDelta { get; private set; }

		/// <summary>
		/// Creates every handler from its row on _rtdb and assigns it to its member. Each handler
		/// member declared here is assigned in this method. Until it runs they are all null, and
		/// reading a value through them throws NullReferenceException. Calling it again replaces
		/// every handler with a new instance, and callers that kept references to the earlier
		/// handlers still hold the old objects.
		/// </summary>
		public void Init()
		{
			// The temperature rows are read as floats.
			T1 = new FloatRtdbDataHandler(_rtdb.RamIdxT1);
			T2 = new FloatRtdbDataHandler(_rtdb.RamIdxT2);
			T3 = new FloatRtdbDataHandler(_rtdb.RamIdxT3);
			T4 = new FloatRtdbDataHandler(_rtdb.RamIdxT4);
			T5 = new FloatRtdbDataHandler(_rtdb.RamIdxT5);

			// Unlike the other boolean handlers, this one tests raw == 0, so the mapping is
			// inverted.
			IsHeatRecovery = new BoolRtdbDataHandler(
				_rtdb.RamIdxBypassControl,
				raw => raw == 0);
			// CO2Value and RHValue wrap the RamIdxHac1Co2 and RamIdxRh3Corrected rows.
			CO2Value = new UIntRtdbDataHandler(_rtdb.RamIdxHac1Co2);
			RHValue = new UIntRtdbDataHandler(_rtdb.RamIdxRh3Corrected);

			SystemID = new SystemIdRtdbDataHandler(_rtdb.SystemID);
			RamIdxUnitMode = new UIntRtdbDataHandler(_rtdb.RamIdxUnitMode);

			// The five fan step settings map one to one onto the FANStep rows, numbered 0 to 4.
			FANStep0Setting = new UIntRtdbDataHandler(_rtdb.FANStep0Setting);
			FANStep1Setting = new UIntRtdbDataHandler(_rtdb.FANStep1Setting);
			FANStep2Setting = new UIntRtdbDataHandler(_rtdb.FANStep2Setting);
			FANStep3Setting = new UIntRtdbDataHandler(_rtdb.FANStep3Setting);
			FANStep4Setting = new UIntRtdbDataHandler(_rtdb.FANStep4Setting);

			AbsolutMAXSpeed = new UIntRtdbDataHandler(_rtdb.AbsolutMAXSpeed);

			RpmSetMin = new UIntRtdbDataHandler(_rtdb.RpmSetMin);
			NominalRpmSetmin = new UIntRtdbDataHandler(_rtdb.NominalRpmSetmin);
			NominalRpmSetMax = new UIntRtdbDataHandler(_rtdb.NominalRpmSetMax);
			RpmSetMax = new UIntRtdbDataHandler(_rtdb.RpmSetMax);

			RefValEx = new UIntRtdbDataHandler(_rtdb.RefValEx);
			RefValSupl = new UIntRtdbDataHandler(_rtdb.RefValSupl);

			CurrentBLState = new BusinessLogicStateRtdbDataHandler(_rtdb.CurrentBLState);
			// FanSpeed is bound to RomIdxSpeedLevel, not to a row of the same name.
			FanSpeed = new UIntRtdbDataHandler(_rtdb.RomIdxSpeedLevel);

			// The high row comes first here. MacAddress below takes the low row first.
			BoardSerNum = new SystemNumberRtdbDataHandler(_rtdb.SystemSerialNumHigh, _rtdb.SystemSerialNum);
			SwitchAB = new SwitchAorBRtdbDataHandler(_rtdb.HALLeft, _rtdb.HALRight);
			BrdDateTime = new UIntRtdbDataHandler(_rtdb.DateTime);
			FirmwareVer = new UIntRtdbDataHandler(_rtdb.FWVersion);
			HAC1FirmwareVersion = new UIntRtdbDataHandler(_rtdb.RamIdxHac1FirmwareVersion);
			// Eight name rows are passed in order 1 to 8 as one array, and the handler builds the
			// board name from them.
			BoardName = new StringRtdbDataHandler(new UIntRtdbRow[]
			{
				_rtdb.SystemName1,
				_rtdb.SystemName2,
				_rtdb.SystemName3,
				_rtdb.SystemName4,
				_rtdb.SystemName5,
				_rtdb.SystemName6,
				_rtdb.SystemName7,
				_rtdb.SystemName8
			});

			// The current network settings come first, then the default ones and the DHCP flag.
			IpAddr = new UIntRtdbDataHandler(_rtdb.CurrentIPAddress);
			Gateway = new UIntRtdbDataHandler(_rtdb.CurrentIPGateway);
			Mask = new UIntRtdbDataHandler(_rtdb.CurrentIPMask);

			DefIpAddr = new UIntRtdbDataHandler(_rtdb.DefaultIPAddress);
			DefGateway = new UIntRtdbDataHandler(_rtdb.DefaultIPGateway);
			DefMask = new UIntRtdbDataHandler(_rtdb.DefaultIPMask);
			Dhcp = new UIntRtdbDataHandler(_rtdb.DHCPEN);
			// Low row first, then high. This is the reverse of BoardSerNum.
			MacAddress = new MacAddressRtdbDataHandler(_rtdb.MACAddrLow, _rtdb.MACAddrHigh);

			NumOfWeekProgram = new UIntRtdbDataHandler(_rtdb.NumOfWeekProgram);

			FilterRemainingTime = new UIntRtdbDataHandler(_rtdb.FilterRemainingTime);
			FilterDefaultTime = new UIntRtdbDataHandler(_rtdb.FilterDefaultTime);
			// FilterValue combines period, time, dirtiness degree and alarm rows, while the two
			// filter time members above expose single rows.
			FilterValue = new FilterRtdbDataHandler(_rtdb.RamIdxFilterPeriod, _rtdb.RamIdxFilterTime, _rtdb.FilterDirtinessDegree, _rtdb.FilterAlarm);

			// Two component handlers of the same type are bound to different rows.
			ActiveComponets = new ActiveComponetsRtdbDataHandler(_rtdb.RamIdxHac1ActiveComponent);
			Components = new SystemComponentsRtdbDataHandler(_rtdb.SystemIDComponents);
			MonitoringAlarms = new MonitoringAlarmRtdbDataHandler(_rtdb.RamIdxAlarm1);
			LastActiveAlarm = new UIntRtdbDataHandler(_rtdb.LastActiveAlarm);

			PressOut1 = new FloatRtdbDataHandler(_rtdb.PressOut1);
			PressOut2 = new FloatRtdbDataHandler(_rtdb.PressOut2);
			SupplyFanCtrl = new UIntRtdbDataHandler(_rtdb.SupplyFANCtrl);
			ExtractFANCtrl = new UIntRtdbDataHandler(_rtdb.ExtractFANCtrl);
			// The VOC row given here is passed again to Co2Voc below.
			VocSensor = new UIntRtdbDataHandler(_rtdb.VOC);

			Hac1Components = new ActiveComponetsRtdbDataHandler(_rtdb.RamIdxHac1Components);
			// The flow members mix signed and unsigned handlers: only SupplyFlowImbalance is
			// signed.
			SupplyFlowImbalance = new IntRtdbDataHandler(_rtdb.SupplyFlowImbalance);
			NominalFlowEx = new UIntRtdbDataHandler(_rtdb.NominalFlowEx);
			CalibrationFlow = new UIntRtdbDataHandler(_rtdb.CalFlowEx);
			InitCalibrationFlowEx = new UIntRtdbDataHandler(_rtdb.InitCalEx);
			WeeklyCalibrationFlowEx = new UIntRtdbDataHandler(_rtdb.WeeklyCalEx);
			InitCalibrationFlowSupl = new UIntRtdbDataHandler(_rtdb.InitCalSupl);
			WeeklyCalibrationFlowSupl = new UIntRtdbDataHandler(_rtdb.WeeklyCalSupl);

			BypassTmin = new FloatRtdbDataHandler(_rtdb.BypassTmin);
			BypassTmax = new FloatRtdbDataHandler(_rtdb.BypassTmax);
			// BypassTimeout wraps RamIdxBypassManualTimeout. BypassTestTimeout, created later,
			// wraps a different row.
			BypassTimeout =
				new UIntRtdbDataHandler(_rtdb.RamIdxBypassManualTimeout);

			AfterHeaterT2Setpoint = new IntRtdbDataHandler(_rtdb.RomIdxAfterHeaterT2SetPoint);
			AfterHeaterT3Setpoint = new IntRtdbDataHandler(_rtdb.RomIdxAfterHeaterT3SetPoint);
			AfterHeaterT5Setpoint = new IntRtdbDataHandler(_rtdb.RomIdxAfterHeaterT5SetPoint);

			FireplacePresent = new UIntRtdbDataHandler(_rtdb.FireplacePreset);
			RhSetpoint = new UIntRtdbDataHandler(_rtdb.RomIdxRhSetPoint);
			// The six PPM rows are passed to the composite, and later also wrapped one by one in
			// PPM1Unit to PPM3External.
			VocSetpoint = new VocSetpointRtdbDataHandler(
				_rtdb.PPM1Unit,
				_rtdb.PPM2Unit,
				_rtdb.PPM3Unit,
				_rtdb.PPM1External,
				_rtdb.PPM2External,
				_rtdb.PPM3External);
			// Boolean handlers from here on use the non-zero test, so a raw 0 is false and any
			// other value is true.
			HygrostatSignal = new BoolRtdbDataHandler(_rtdb.RamIdxHygrostatSignal, val => val != 0);

			OutdoorTempLimit = new FloatRtdbDataHandler(_rtdb.OutdoorTempLimit);

			DefrostTempLowLimit = new FloatRtdbDataHandler(_rtdb.DefrostTempLowLimit);
			// The upper defrost limit is wrapped as unsigned and the lower one as float, so the
			// two limits are read through different handler kinds.
			DefrostTempUpLimit = new UIntRtdbDataHandler(_rtdb.DefrostTempUpLimit);
			DefrostEffLimit = new FloatRtdbDataHandler(_rtdb.DefrostEffLimit);
			DefrostMinTimeBefore = new UIntRtdbDataHandler(_rtdb.DefrostMinTimeBefore);
			DefrostMinTime = new UIntRtdbDataHandler(_rtdb.DefrostMinTime);

			PreheaterT2Setpoint = new FloatRtdbDataHandler(_rtdb.PreheaterT2Setpoint);
			PRpmMinPreheater = new UIntRtdbDataHandler(_rtdb.PRpmMinPreheater);
			MinPreheaterDelta = new UIntRtdbDataHandler(_rtdb.MinPreheaterDelta);

			BrdWorkTime = new UIntRtdbDataHandler(_rtdb.WorkTime);
			BrdWorkTimeUnsafe = new UIntRtdbDataHandler(_rtdb.WorkTimeUnsafe);
			WeeklyServoIsBad = new UIntRtdbDataHandler(_rtdb.WeeklyServoIsBad);
			// Combines HACCO2Val with VOC. This CO2 row differs from the one behind CO2Value.
			Co2Voc = new Co2VocRtdbDataHandler(_rtdb.HACCO2Val, _rtdb.VOC);
			StartExploitationDateStamp = new UIntRtdbDataHandler(_rtdb.StartExploitationDateStamp);

			WeeklyCanEnable = new BoolRtdbDataHandler(_rtdb.WeeklyCalEn, val => val != 0);
			ServoflowEnable = new BoolRtdbDataHandler(_rtdb.ServoflowEN, val => val != 0);

			DI1OverrideUsingMode = new UIntRtdbDataHandler(_rtdb.DI1OverrideUsingMode);
			DI2OverrideUsingMode = new UIntRtdbDataHandler(_rtdb.DI2OverrideUsingMode);
			DayLightSavingTimeEnabled = new UIntRtdbDataHandler(_rtdb.DayLightSavingTimeEnabled);

			// These individual PPM handlers share their rows with VocSetpoint, created above.
			PPM1Unit = new UIntRtdbDataHandler(_rtdb.PPM1Unit);
			PPM2Unit = new UIntRtdbDataHandler(_rtdb.PPM2Unit);
			PPM3Unit = new UIntRtdbDataHandler(_rtdb.PPM3Unit);
			PPM1External = new UIntRtdbDataHandler(_rtdb.PPM1External);
			PPM2External = new UIntRtdbDataHandler(_rtdb.PPM2External);
			PPM3External = new UIntRtdbDataHandler(_rtdb.PPM3External);

			InitialCalDone = new BoolRtdbDataHandler(_rtdb.InitialCalDone, val => val != 0);
			NightModeEnable = new BoolRtdbDataHandler(_rtdb.NightModeEnable, val => val != 0);

			RomIdxNightModeStartHour = new UIntRtdbDataHandler(_rtdb.RomIdxNightModeStartHour);
			RomIdxNightModeStartMin = new UIntRtdbDataHandler(_rtdb.RomIdxNightModeStartMin);
			RomIdxNightModeEndHour = new UIntRtdbDataHandler(_rtdb.RomIdxNightModeEndHour);
			RomIdxNightModeEndMin = new UIntRtdbDataHandler(_rtdb.RomIdxNightModeEndMin);
			// These three assignments set the public fields, not properties.
			InitialNominalFlowEx = new FloatRtdbDataHandler(_rtdb.InitialNominalFlowEx);
			InitialNominalFlowSup = new FloatRtdbDataHandler(_rtdb.InitialNominalFlowSup);
			InverseBypassState = new UIntRtdbDataHandler(_rtdb.NeedInverseBypassState);

			// The test type and timeout handlers for bypass and preheater each wrap their own Ram
			// rows.
			BypassTestType = new UIntRtdbDataHandler(_rtdb.RamBypassTestType);
			BypassTestTimeout = new UIntRtdbDataHandler(_rtdb.RamBypassTestTimeout);
			PreheaterTestType = new UIntRtdbDataHandler(_rtdb.RamPreheaterTestType);
			PreheaterTestTimeout = new UIntRtdbDataHandler(_rtdb.RamPreheaterTestTimeout);
			PreheaterDutyCycle = new UIntRtdbDataHandler(_rtdb.PreheaterDutyCycle);

			BypassActualState = new UIntRtdbDataHandler(_rtdb.RamIdxBypassActualState);
			FPC = new UIntRtdbDataHandler(_rtdb.FPC);
			FPCSend = new UIntRtdbDataHandler(_rtdb.FPCSend);
			FPCRecevie = new UIntRtdbDataHandler(_rtdb.FPCRecevie);
			FPCMonthTime = new UIntRtdbDataHandler(_rtdb.FPCMonthTime);
			FPCTest = new UIntRtdbDataHandler(_rtdb.FPCTest);
			FPCTestTime = new UIntRtdbDataHandler(_rtdb.FPCTestTime);
			HistoryLogInterval = new UIntRtdbDataHandler(_rtdb.HistoryLogInterval);
			FanSpeedMinInDemand = new UIntRtdbDataHandler(_rtdb.FanSpeedMinInDemand);
			HistoryLogFunc = new UIntRtdbDataHandler(_rtdb.HistoryLogFunc);
			HistoryRecordMask = new UIntRtdbDataHandler(_rtdb.HistoryRecordMask);
			// FPCMonthTest is the one FPC member read as a boolean. The other FPC members are
			// unsigned.
			FPCMonthTest = new BoolRtdbDataHandler(_rtdb.FPCMonthTest, val => val != 0);

			// The summer bypass and humidity values are separate rows from the ordinary
			// BypassTmin, BypassTmax and RhSetpoint.
			BypassTminSummer = new FloatRtdbDataHandler(_rtdb.BypassTminSummer);
			BypassTmaxSummer = new FloatRtdbDataHandler(_rtdb.BypassTmaxSummer);
			RHSetpointSummer = new UIntRtdbDataHandler(_rtdb.RHSetpointSummer);

			DemandTempControllerEnable = new BoolRtdbDataHandler(_rtdb.DemandTempControllerEnable, val => val != 0);
			DemandTempControllerPBand = new FloatRtdbDataHandler(_rtdb.DemandTempControllerPBand);

			RefValCalibrEx = new UIntRtdbDataHandler(_rtdb.RefValCalibrEx);
			RefValCalibrSupl = new UIntRtdbDataHandler(_rtdb.RefValCalibrSupl);
			AutoSetbackTo = new UIntRtdbDataHandler(_rtdb.AutoSetbackTo);

			FanSpeedMaxInDemandRH = new UIntRtdbDataHandler(_rtdb.FanSpeedMaxInDemandRH);
			FanSpeedMaxInDemandVOC = new UIntRtdbDataHandler(_rtdb.FanSpeedMaxInDemandVOC);
			FanSpeedMaxInDemandCO2 = new UIntRtdbDataHandler(_rtdb.FanSpeedMaxInDemandCO2);
			FanSpeedMaxInDemandTemp = new UIntRtdbDataHandler(_rtdb.FanSpeedMaxInDemandTemp);

			// The user-defined override limits and setpoints for the supply and extract fans each
			// map to a row of the same name.
			SupplyFanRpmMaxInUserdefinedoverride =
				new UIntRtdbDataHandler(_rtdb.SupplyFanRpmMaxInUserdefinedoverride);
			SupplyFanRpmSetPointUserdefinedoverride1 =
				new UIntRtdbDataHandler(_rtdb.SupplyFanRpmSetPointUserdefinedoverride1);
			SupplyFanRpmSetPointUserdefinedoverride2 =
				new UIntRtdbDataHandler(_rtdb.SupplyFanRpmSetPointUserdefinedoverride2);
			SupplyFanRpmMinInUserdefinedoverride =
				new UIntRtdbDataHandler(_rtdb.SupplyFanRpmMinInUserdefinedoverride);
			ExtractFanRpmMaxInUserdefinedoverride =
				new UIntRtdbDataHandler(_rtdb.ExtractFanRpmMaxInUserdefinedoverride);
			ExtractFanRpmSetPointUserdefinedoverride1 =
				new UIntRtdbDataHandler(_rtdb.ExtractFanRpmSetPointUserdefinedoverride1);
			ExtractFanRpmSetPointUserdefinedoverride2 =
				new UIntRtdbDataHandler(_rtdb.ExtractFanRpmSetPointUserdefinedoverride2);
			ExtractFanRpmMinInUserdefinedoverride =
				new UIntRtdbDataHandler(_rtdb.ExtractFanRpmMinInUserdefinedoverride);

			// The comfort temperature values mix float and unsigned handlers: only
			// ComfortTempExtractFanRpmIncrease is unsigned.
			ComfortTempEnable = new BoolRtdbDataHandler(_rtdb.ComfortTempEnable, val => val != 0);
			ComfortTempSupplyDeltaLowLimit = new FloatRtdbDataHandler(_rtdb.ComfortTempSupplyDeltaLowLimit);
			ComfortTempSupplyDeltaHighLimit = new FloatRtdbDataHandler(_rtdb.ComfortTempSupplyDeltaHighLimit);
			ComfortTempT1max = new FloatRtdbDataHandler(_rtdb.ComfortTempT1max);
			ComfortTempT1min = new FloatRtdbDataHandler(_rtdb.ComfortTempT1min);
			ComfortTempSupplyDeltaExpected = new FloatRtdbDataHandler(_rtdb.ComfortTempSupplyDeltaExpected);
			ComfortTempSupplyLimitPband = new FloatRtdbDataHandler(_rtdb.ComfortTempSupplyLimitPband);
			ComfortTempExtractFanRpmIncrease = new UIntRtdbDataHandler(_rtdb.ComfortTempExtractFanRpmIncrease);
			ComfortTempSupplyCurrentRpmIncreaseEx =
				new FloatRtdbDataHandler(_rtdb.ComfortTempSupplyCurrentRpmIncreaseEx);

			SGP30VOC = new UIntRtdbDataHandler(_rtdb.SGP30VOC);
			SGP30LimitedMin = new UIntRtdbDataHandler(_rtdb.SGP30LimitedMin);
			SGP30LimitedMax = new UIntRtdbDataHandler(_rtdb.SGP30LimitedMax);
			SGP30VOCConvertedValue = new UIntRtdbDataHandler(_rtdb.SGP30VOCConvertedValue);

			BypassWaxMotor = new UIntRtdbDataHandler(_rtdb.BypassWaxMotor);
			BypassWaxMotorOnLimit = new UIntRtdbDataHandler(_rtdb.BypassWaxMotorOnLimit);
			BypassWaxMotorBreak = new UIntRtdbDataHandler(_rtdb.BypassWaxMotorBreak);
			BypassWaxMotorDelayTime = new UIntRtdbDataHandler(_rtdb.BypassWaxMotorDelayTime);

			// Taho1 and Taho2 wrap the HALTaho1 and HALTaho2 rows as floats.
			Taho1 = new FloatRtdbDataHandler(_rtdb.HALTaho1);
			Taho2 = new FloatRtdbDataHandler(_rtdb.HALTaho2);
			IsHeaterOutUnit = new UIntRtdbDataHandler(_rtdb.IsHeaterOutUnit);
			RadioSettings = new UIntRtdbDataHandler(_rtdb.RadioSettings);

			// OutdoorTempUpperLimit is unsigned while OutdoorTempLimit, created earlier, is a
			// float.
			DefrostMinTimeBeforeWOPreheater = new UIntRtdbDataHandler(_rtdb.DefrostMinTimeBeforeWOPreheater);
			OutdoorTempUpperLimit = new UIntRtdbDataHandler(_rtdb.OutdoorTempUpperLimit);
			FilterLifeBoost = new UIntRtdbDataHandler(_rtdb.FilterLifeBoost);
		}
	}
}
