/*
 * Holds the configuration of one customer as plain settable properties, with no logic of its own.
 * Most values are stored in the types they are declared with: flags, numbers, range settings, text
 * and a per-isolation-kind table. Nothing here checks ranges, formats or consistency. Elsewhere in
 * this document, TestViewModel reads IsBypassInclude and IsPreheaterInclude from the system
 * settings' CustomerSettings to decide which test parts are offered.
 */
using System;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
  /// <summary>
  /// Reference-typed properties such as HousesSettings, the RangeSettingViewModel entries,
  /// SetpointsTable and the strings stay null until assigned, so readers must expect null.
  /// </summary>
  public class CustomerSettings
  {
    /// <summary>
    /// TestViewModel reads IsBypassInclude and IsPreheaterInclude when it builds its test list; a
    /// false value removes the matching test tab there.
    /// </summary>
    public bool IsBypassInclude { get; set; }
    public bool IsPreheaterInclude { get; set; }
    public bool IsServoflowInclude { get; set; }
    public bool prmDayLightSavingTimeEnabled { get; set; }
    public bool prmDHCPEN { get; set; }
    public bool prmNightModeEnable { get; set; }

    /// <summary>
    /// Holds at most one IsolationHouseParameters per IsolationOfHouseKind, because dictionary keys
    /// are unique. The dictionary itself is null until it is assigned.
    /// </summary>
    public Dictionary<IsolationOfHouseKind, IsolationHouseParameters> HousesSettings { get; set; }
    public double prmBypassTmaxval { get; set; }
    public double prmBypassTmaxvalSummer { get; set; }
    public double prmBypassTminval { get; set; }
    public double prmBypassTminvalSummer { get; set; }
    public double prmDI2OverrideUsingMode { get; set; }
    public double prmFilterDefaulTime { get; set; }
    /// <summary>
    /// These values are unsigned, so they cannot hold negative numbers.
    /// </summary>
    public UInt32 prmPPM1External { get; set; }
    public UInt32 prmPPM1Unit { get; set; }
    public UInt32 prmPPM2External { get; set; }
    public UInt32 prmPPM2Unit { get; set; }
    public UInt32 prmPPM3External { get; set; }
    public UInt32 prmPPM3Unit { get; set; }
    public double prmRamIdxBypassManualTimeout { get; set; }
    public double prmRomIdxRhSetPointval { get; set; }
    public double prmRomIdxRhSetPointvalSummer { get; set; }
    public Int32 CustomerId { get; set; }
    public Int32 prmDI1OverrideUsingMode { get; set; }
    public Int32 prmWeek { get; set; }
    public Int32 TypeReset { get; set; }
    /// <summary>
    /// Range values are kept as RangeSettingViewModel objects rather than plain numbers. Each one
    /// is null until it is set.
    /// </summary>
    public RangeSettingViewModel ExhaustTempLowLimit { get; set; }
    public RangeSettingViewModel ExhaustTempUpLimit { get; set; }
    public RangeSettingViewModel ExtractAirTemp { get; set; }
    public RangeSettingViewModel ManualBypassTimeout { get; set; }
    public RangeSettingViewModel MinDefrostTime { get; set; }
    public RangeSettingViewModel MinEfficiency { get; set; }
    public RangeSettingViewModel MinTimeBeforeDefrost { get; set; }
    public RangeSettingViewModel OutdorTempLimit { get; set; }
    public RangeSettingViewModel prmRomIdxAfterHeaterT2SetPoint { get; set; }
    public RangeSettingViewModel prmRomIdxAfterHeaterT3SetPoint { get; set; }
    public RangeSettingViewModel prmRomIdxAfterHeaterT5SetPoint { get; set; }
    public RangeSettingViewModel RoomTemp { get; set; }
    public RangeSettingViewModel MinTimeBeforeDefrostWOPreheater { get; set; }
    public RangeSettingViewModel OutdorTempUpperLimit { get; set; }
    public RangeSettingViewModel SetDemand { get; set; }
    public RangeSettingViewModel SetDemandSummer { get; set; }
    public RangeSettingViewModel SupplyAirTemp { get; set; }
    public RangeSettingViewModel Tmax { get; set; }
    public RangeSettingViewModel TmaxSummer { get; set; }
    public RangeSettingViewModel Tmin { get; set; }
    public RangeSettingViewModel TminSummer { get; set; }
    public String CustomerName { get; set; }
    /// <summary>
    /// IP address, gateway and mask values are kept as free text. Their format is not checked here.
    /// </summary>
    public String prmCurrentIPAddress { get; set; }
    public String prmCurrentIPGateway { get; set; }
    public String prmCurrentIPMask { get; set; }
    public String prmDefaultIPAddress { get; set; }
    public String prmDefaultIPGateway { get; set; }
    public String prmDefaultIPMask { get; set; }
    /// <summary>
    /// Night mode start and end times are stored as strings in whatever format the writer uses, and
    /// they are not parsed in this class.
    /// </summary>
    public String prmNightModeEnd { get; set; }
    public String prmNightModeStart { get; set; }
    public String prmSystemName { get; set; }
    public Table SetpointsTable { get; set; }
    public UInt32 prmDemandTempControllerEnable { get; set; }
    public double prmDemandTempControllerPBand { get; set; }
    public UInt32 prmFANStep0Setting { get; set; }
    public UInt32 prmFANStep1Setting { get; set; }
    public UInt32 prmFANStep2Setting { get; set; }
    public UInt32 prmFANStep3Setting { get; set; }
    public UInt32 prmFANStep4Setting { get; set; }
    public UInt32 prmFanSpeedMinInDemand { get; set; }
    public UInt32 prmAutoSetbackTo { get; set; }

    /// <summary>
    /// Separate maximum fan speeds are kept for the RH, VOC, CO2 and temperature demand inputs, all
    /// as unsigned integers.
    /// </summary>
    public UInt32 prmFanSpeedMaxInDemandRH { get; set; }
    public UInt32 prmFanSpeedMaxInDemandVOC { get; set; }
    public UInt32 prmFanSpeedMaxInDemandCO2 { get; set; }
    public UInt32 prmFanSpeedMaxInDemandTemp { get; set; }

    public RangeSettingViewModel prmSupplyFanRpmSetPointUserdefinedoverride1 { get; set; }
    public RangeSettingViewModel prmSupplyFanRpmSetPointUserdefinedoverride2 { get; set; }
    public RangeSettingViewModel prmExtractFanRpmSetPointUserdefinedoverride1 { get; set; }
    public RangeSettingViewModel prmExtractFanRpmSetPointUserdefinedoverride2 { get; set; }
  }

  /// <summary>
  /// Per-isolation-kind values are stored as bytes, so each one is limited to 0–255.
  /// </summary>
  public class IsolationHouseParameters
  {
    public Byte AutoSetback { get; set; }
    public Byte DutyCycle { get; set; }
    public Byte SpeedRatio { get; set; }
  }
}
