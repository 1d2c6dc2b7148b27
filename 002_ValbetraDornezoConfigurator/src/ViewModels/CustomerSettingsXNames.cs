namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Schema file to manage customers setting file format
    /// </summary>
    public static class CustomerSettingsXNames
    {
        /// <summary>
        /// XML root element
        /// </summary>
        public const string RootXName = "customer";

        /// <summary>
        /// This node will be ignored on apply (in use for human future)
        /// </summary>
        public const string IdAttributName = "id";

        /// <summary>
        /// This node will be ignored on apply (in use for human future)
        /// </summary>
        public const string NameAttributName = "name";

        #region Setting led by value

        /// <summary>
        /// Root data element
        /// </summary>
        public const string HousIsolationXName = "house";

        /// <summary>
        /// House type attribute
        /// </summary>
        public const string IsolationTypeXName = "isolation";

        /// <summary>
        /// House kind attribute
        /// </summary>
        public const string KindeAttributName = "kinde";

        #endregion

        #region Setting lead by Demand

        /// <summary>
        /// Demand setting elements
        /// </summary>
        public const string SpRatioAttributName = "spRatio";

        /// <summary>
        /// Auto set back attribute
        /// </summary>
        public const string AutoSetbackAttributName = "autoSetback";

        /// <summary>
        /// Duty cycleCo2 attribute
        /// </summary>
        public const string DutyCycleAttributName = "dutyCycle";

        #endregion

        #region Demand coeffitiens table

        /// <summary>
        /// Demand coeffitiens setpoints enumeration
        /// </summary>
        public const string SetpointsTableXName = "setpoints";

        /// <summary>
        /// One demand setpoint value
        /// </summary>
        public const string SetpointXName = "setpoint";

        /// <summary>
        /// Diapason of measured values attribut for one setpoint
        /// </summary>
        public const string SensibilityAttributName = "sensibility";

        #endregion

        #region Setting pollution sensors

        /// <summary>
        /// Root data element
        /// </summary>
        public const string PollutionSensorXName = "sensor";

        /// <summary>
        /// First is "Voc"/"Co2" second is "serial"/"Analoge"
        /// </summary>
        public const string VocTypeAttributName = "vocType";

        /// <summary>
        /// Low setpoint attribute
        /// </summary>
        public const string Ppm1AttributName = "ppm1";

        /// <summary>
        /// Medium setpoint attribute
        /// </summary>
        public const string Ppm2AttributName = "ppm2";

        /// <summary>
        /// High setpoint attribute
        /// </summary>
        public const string Ppm3AttributName = "ppm3";

        #endregion

        #region Setting fan steps

        /// <summary>
        /// Sensor minimum value
        /// </summary>
        public const string MinAttributName = "min";

        /// <summary>
        /// Sensor maximum value
        /// </summary>
        public const string MaxAttributName = "max";

        /// <summary>
        /// Sensor setting value
        /// </summary>
        public const string ValueAttributName = "val";

        /// <summary>
        /// Enabled-flag attribute for the fan step settings. These strings name elements and
        /// attributes in exported settings files, so changing one stops older files from matching
        /// on import.
        /// </summary>
        public const string IsEnableAttributName = "isEnable";

        #endregion

        #region Defrost settings

        /// <summary>
        /// Root data element
        /// </summary>
        public const string DefrostSettingsXName = "defrost";


        /// <summary>
        /// Outdor temperature attribute
        /// </summary>
        public const string OutdorTempLimitXName = "outdorTemp";

        /// <summary>
        /// Exhaust temperature low limit
        /// </summary>
        public const string ExhaustTempLowLimitXName = "exhaustTempLow";

        /// <summary>
        /// Exhaust temperature up limit
        /// </summary>
        public const string ExhaustTempUpLimitXName = "exhaustTempUp";

        /// <summary>
        /// Min efficiency attribute
        /// </summary>
        public const string MinEfficiencyXName = "efficiency";

        /// <summary>
        /// Min time before defrost attribute
        /// </summary>
        public const string MinTimeBeforeDefrostXName = "defrostDelay";

        /// <summary>
        /// Min time before defrost
        /// </summary>
        public const string MinTimeBeforeDefrostWOPreheaterXName = "defrostDelayWOPreheater";

        /// <summary>
        /// Min defrost time attribute
        /// </summary>
        public const string MinDefrostTimeXName = "defrostTime";

        /// <summary>
        /// Outdoor temperature upper limit
        /// </summary>
        public const string OutdoorTempUpperLimitXName = "outdoorTempUpperLimit";

        #endregion

        #region Setting bypass

        /// <summary>
        /// Root element
        /// </summary>
        public const string SetDemandXName = "setDemand";

        /// <summary>
        /// Summer Set demand value
        /// </summary>
        public const string SetDemandSummerXName = "setDemandSummer";

        /// <summary>
        /// Root element
        /// </summary>
        public const string BypassXName = "bypass";

        /// <summary>
        /// Lover limit (t min)
        /// </summary>
        public const string TminXName = "tmin";

        /// <summary>
        /// Higher limit (t max)
        /// </summary>
        public const string TmaxXName = "tmax";

        /// <summary>
        /// Lover limit (t min)
        /// </summary>
        public const string TminSummerXName = "tminsummer";

        /// <summary>
        /// Higher limit (t max)
        /// </summary>
        public const string TmaxSummerXName = "tmaxsummer";

        /// <summary>
        /// Manual timeout attribute
        /// </summary>
        public const string ManualBypassTimeoutXName = "manualTimeout";

        #endregion

        #region Setting afterheat

        /// <summary>
        /// Root element
        /// </summary>
        public const string AccessoriesXName = "accessories";

        /// <summary>
        /// Servoflow attribute
        /// </summary>
        public const string ServoflowXName = "servoflow";

        /// <summary>
        /// Preheater attribute
        /// </summary>
        public const string PreheaterXName = "preheater";

        /// <summary>
        /// Afterheater attribute
        /// </summary>
        public const string AfterheaterXName = "afterheater";

        /// <summary>
        /// Supply air temperature attribute
        /// </summary>
        public const string SupplyAirTempXName = "supplyAirTemp";

        /// <summary>
        /// Extract air temperature attribute
        /// </summary>
        public const string ExtractAirTempXName = "extractAirTemp";

        /// <summary>
        /// Room temperature attribute
        /// </summary>
        public const string RoomTempXName = "roomTemp";
        #endregion

        #region OnReset

        /// <summary>
        /// Root element
        /// </summary>
        public const string onResetXName = "onReset";

        /// <summary>
        /// Attribute type
        /// </summary>
        public const string onResetAttribut = "type";

        #endregion

        #region Parameters

        #region Week program 1,2

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmWeekXName = "prmWeek";

        #endregion

        #region Filter

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmFilterDefaulTimeXName = "prmFilterDefaulTime";

        #endregion

        #region Date and time

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmDayLightSavingTimeEnabledXName = "prmDayLightSavingTimeEnabled";

        #endregion

        #region TCP IP

        /// <summary>
        /// DHCP enable attribute
        /// </summary>
        public const string prmDHCPENXName = "prmDHCPEN";

        /// <summary>
        /// Current IP address attribute
        /// </summary>
        public const string prmCurrentIPAddressXName = "prmCurrentIPAddress";

        /// <summary>
        /// Default IP address attribute
        /// </summary>
        public const string prmDefaultIPAddressXName = "prmDefaultIPAddress";

        /// <summary>
        /// Current IP netmask attribute
        /// </summary>
        public const string prmCurrentIPMaskXName = "prmCurrentIPMask";

        /// <summary>
        /// Default IP netmask attribute
        /// </summary>
        public const string prmDefaultIPMaskXName = "prmDefaultIPMask";

        /// <summary>
        /// Current IP gateway attribute
        /// </summary>
        public const string prmCurrentIPGatewayXName = "prmCurrentIPGateway";

        /// <summary>
        /// Default IP gateway attribute
        /// </summary>
        public const string prmDefaultIPGatewayXName = "prmDefaultIPGateway";

        #endregion

        #region Unit type

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmSystemNameXName = "prmSystemName";

        #endregion

        #region Unit settings

        #region Bypass

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmBypassTminvalXName = "prmBypassTminval";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmBypassTmaxvalXName = "prmBypassTmaxval";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmBypassSummerTminvalXName = "prmBypassTminvalSummer";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmBypassSummerTmaxvalXName = "prmBypassTmaxvalSummer";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmRamIdxBypassManualTimeoutXName = "prmRamIdxBypassManualTimeout";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmRomIdxRhSetPointvalXName = "prmRomIdxRhSetPointval";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmRomIdxRhSetPointvalSummerXName = "prmRomIdxRhSetPointvalSummer";

        #endregion

        #region External Override

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmPPM1UnitXName = "prmPPM1Unit";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmPPM2UnitXName = "prmPPM2Unit";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmPPM3UnitXName = "prmPPM3Unit";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmPPM1ExternalXName = "prmPPM1External";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmPPM2ExternalXName = "prmPPM2External";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmPPM3ExternalXName = "prmPPM3External";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmDI1OverrideUsingModeXName = "prmDI1OverrideUsingMode";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmDI2OverrideUsingModeXName = "prmDI2OverrideUsingMode";

        #endregion

        #region Aferheat

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmRomIdxAfterHeaterT2SetPointXName = "prmRomIdxAfterHeaterT2SetPoint";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmRomIdxAfterHeaterT3SetPointXName = "prmRomIdxAfterHeaterT3SetPoint";

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmRomIdxAfterHeaterT5SetPointXName = "prmRomIdxAfterHeaterT5SetPoint";

        #endregion

        #region Night mode

        /// <summary>
        /// Root element
        /// </summary>
        public const string prmNightModeEnableXName = "prmNightModeEnable";
        /// <summary>
        /// Root element
        /// </summary>
        public const string prmNightModeStartXName = "prmNightModeStart";
        /// <summary>
        /// Root element
        /// </summary>
        public const string prmNightModeEndXName = "prmNightModeEnd";

        #endregion

        #endregion

        #endregion

        #region Setting led by Demand

        /// <summary>
        /// Pband param
        /// </summary>
        public const string prmDemandTempControllerPBand = "prmDemandTempControllerPBand";

        /// <summary>
        /// Demand enable param
        /// </summary>
        public const string prmDemandTempControllerEnable = "prmDemandTempControllerEnable";

        /// <summary>
        /// Demand step 1 param
        /// </summary>
        public const string prmFANStep0Setting = "prmFANStep0Setting";

        /// <summary>
        /// Demand step 2 param
        /// </summary>
        public const string prmFANStep1Setting = "prmFANStep1Setting";

        /// <summary>
        /// Demand step 3 param
        /// </summary>
        public const string prmFANStep2Setting = "prmFANStep2Setting";

        /// <summary>
        /// Demand step 4 param
        /// </summary>
        public const string prmFANStep3Setting = "prmFANStep3Setting";

        /// <summary>
        /// Demand step 5 param
        /// </summary>
        public const string prmFANStep4Setting = "prmFANStep4Setting";

        /// <summary>
        /// Fan speed min in Demand mode param
        /// </summary>
        public const string prmFanSpeedMinInDemand = "prmFanSpeedMinInDemand";

        /// <summary>
        /// Autosetback param
        /// </summary>
        public const string prmAutoSetbackTo = "prmAutoSetbackTo";               

        /// <summary>
        /// Fan speed max in Demand mode (RH) param
        /// </summary>
        public const string prmFanSpeedMaxInDemandRH = "prmFanSpeedMaxInDemandRH";

        /// <summary>
        /// Fan speed max in Demand mode (VOC) param
        /// </summary>
        public const string prmFanSpeedMaxInDemandVOC = "prmFanSpeedMaxInDemandVOC";

        /// <summary>
        /// Fan speed max in Demand mode (CO2) param
        /// </summary>
        public const string prmFanSpeedMaxInDemandCO2 = "prmFanSpeedMaxInDemandCO2";

        /// <summary>
        /// Fan speed max in Demand mode (Temp) param
        /// </summary>
        public const string prmFanSpeedMaxInDemandTemp = "prmFanSpeedMaxInDemandTemp";

        /// <summary>
        /// Regulator supply (RPM) param
        /// </summary>
        public const string prmSupplyFanRpmSetPointUserdefinedoverride1 = "prmSupplyFanRpmSetPointUserdefinedoverride1";

        /// <summary>
        /// Regulator extract (RPM) param
        /// </summary>
        public const string prmSupplyFanRpmSetPointUserdefinedoverride2 = "prmSupplyFanRpmSetPointUserdefinedoverride2";

        /// <summary>
        /// Regulator supply (RPM) param
        /// </summary>
        public const string prmExtractFanRpmSetPointUserdefinedoverride1 = "prmExtractFanRpmSetPointUserdefinedoverride1";

        /// <summary>
        /// Regulator extract (RPM) param
        /// </summary>
        public const string prmExtractFanRpmSetPointUserdefinedoverride2 = "prmExtractFanRpmSetPointUserdefinedoverride2";

        #endregion
    }
}
