/*
 * Holds the unit configuration contract together with the shared enums, structs and constants the
 * view models use. ISystemSettings picks a unit by int id, gives customer and per-unit settings,
 * loads a unit's default parameters by name and turns them into raw parameter data.
 * UnitSettingsXNames lists element and attribute names, Table groups CO2 and VOC thresholds per
 * set-point level, and MonitoringAlarms is a bit set of alarm flags.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Valbetra.Dornezo.Rtdb.Models;

    public interface ISystemSettings
    {
        /// <summary>
        /// CurrentUnit is an int, the same type as the id taken by GetUnitSettings.
        /// </summary>
        int CurrentUnit { get; set; }
        Boolean IsDemoSettings { get; set; }
        CustomerSettings CustomerSettings { get; }
        IEnumerable<UnitSettings> UnitsSettings { get; }
        UnitSettings GetUnitSettings(int id);

        /// <summary>
        /// The output of OpenUnitDefaultSettings is the input type of GetParameterRawData, so the
        /// two calls chain: defaults for a unit name become one array of raw data.
        /// </summary>
        IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(string unitName);
        ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges);
    }
    public enum HousingKind
    {
        Social,
        NonSocial
    }
    /// <summary>
    /// Being const, each string is copied into every assembly compiled against it, so changing a
    /// value needs those callers rebuilt.
    /// </summary>
    public static class UnitSettingsXNames
    {
        public const string RootXName = "unit";
        public const string IdAttributName = "id";
        public const string NameAttributName = "name";
        public const string FullNameAttributName = "fullname";

        // images
        public const string ImagesLinkXName = "images";
        public const string CalibFlowXName = "calibFlow";
        public const string LowAttributeName = "low";
        public const string HighAttributeName = "high";
        public const string SwitchBLeftPathXName = "bLeft";
        public const string SwitchBRightPathXName = "bRight";
        public const string SwitchALeftPathXName = "aLeft";
        public const string SwitchARightPathXName = "aRight";
        public const string PathAttributName = "path";

        // ConfigurationFlow
        public const string ConfigurationFlowXName = "configFlow";
        public const string MinAttributeName = "min";
        public const string MaxAttributeName = "max";
        public const string ValAttributeName = "val";

        // SupplyFlowImbalance
        public const string SupplyFlowImbalanceXName = "flowImbalance";

        // SystemFlowPressureDrop
        public const string SystemFlowPressureDropXName = "flowPresDrop";

        // row
        public const string RowXName = "row";
        public const string FlowAttributeName = "flow";
        public const string Fan1AttributeName = "fan1";
        public const string Fan2AttributeName = "fan2";

        // ExtractAir, SupplyAir
        public const string ExtractAirAttributeName = "ExtractAir";
        public const string SupplyAirAttributeName = "SupplyAir";
    }
    public enum VocSetPointKind
    {
        Low,
        Medium,
        High
    }
    /// <summary>
    /// A struct, so assigning a Table copies all three columns and each column's two parts; editing
    /// a copy leaves the original unchanged.
    /// </summary>
    public struct Table
    {
        public Collumn Low;
        public Collumn Medium;
        public Collumn High;

        public struct Collumn
        {
            public VocSetPointKind SetPointKind;
            public Part Co2;
            public Part Voc;
        }

        /// <summary>
        /// The ppm fields are uint, so a threshold can never be negative.
        /// </summary>
        public struct Part
        {
            public PoluttionSensorKinde PoluttionSensor;
            public uint Ppm1;
            public uint Ppm2;
            public uint Ppm3;
        }
    }
    /// <summary>
    /// No member has an explicit value, so RamIdxT5 is 0 and HALDI2 is 13; reordering changes the
    /// number of every member after the move.
    /// </summary>
    public enum SeriesKind
    {
        RamIdxT5,
        RamIdxT1,
        RamIdxT2,
        RamIdxT3,
        RamIdxT4,
        HALTaho1,
        HALTaho2,
        RamIdxRh3Corrected,
        VOC,
        HACCO2Val,
        PreheaterDutyCycle,
        HALByp_St,
        HALDI1,
        HALDI2
    }
    public enum IsolationOfHouseKind
    {
        Good,
        Poor
    }
    public enum PoluttionSensorKinde
    {
        VOC,
        CO2
    }
    /// <summary>
    /// Declared from Level3 down to Level0, but comparisons use the explicit values, so Level3 &gt;
    /// Level0 holds and (PollutionLevels)2 is Level2.
    /// </summary>
    public enum PollutionLevels
    {
        Level3 = 3,
        Level2 = 2,
        Level1 = 1,
        Level0 = 0,
    }
    public enum ResetSettingsAvailable
    {
        Allowed,
        Prohibited
    }

    public enum TepmeratureErrors
    {
        Ok,
        Incorrect,
        ToSmall,
        ToBig,
    }

    /// <summary>
    /// Each of the fifteen members is a distinct single bit, so alarms combine with |; for example
    /// T1Error | T2Error is 0x3. No member is zero, so an empty set has no name and ToString gives
    /// 0.
    /// </summary>
    [Flags]
    public enum MonitoringAlarms : int
    {
        ExtractFanError = 0x00000020,
        SupplyFanError = 0x00000040,

        BypassDamperError = 0x00008000,

        T1Error = 0x00000001,

        T2Error = 0x00000002,

        T3Error = 0x00000004,

        T4Error = 0x00000008,

        T5Error = 0x00001000,

        RHError = 0x00000010,

        T1TooSmall = 0x00000200,

        T2TooSmall = 0x00000100,
        T1_2_3_4Fire = 0x00000080,

        T5Fire = 0x00002000,

        HighWaterLevel = 0x00000400,

        FPCDumperAlarm = 0x00000800
    }
}
