/*
 * String constants for the XML element and attribute names of a unit settings document, so every
 * user of these names shares one spelling. By naming convention, XName constants hold element
 * names and AttributName or AttributeName constants hold attribute names; the last three constants
 * follow neither convention.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public static class UnitSettingsXNames
    {
        public const string RootXName = "unit";
        public const string IdAttributName = "id";
        public const string NameAttributName = "name";
        public const string FullNameAttributName = "fullname";
        public const string ImagesLinkXName = "images";
        public const string CalibFlowXName = "calibFlow";
        public const string LowAttributeName = "low";
        public const string HighAttributeName = "high";
        public const string SwitchBLeftPathXName = "bLeft";
        public const string SwitchBRightPathXName = "bRight";
        public const string SwitchALeftPathXName = "aLeft";
        public const string SwitchARightPathXName = "aRight";
        public const string PathAttributName = "path";
        public const string ConfigurationFlowXName = "configFlow";
        public const string MinAttributeName = "min";
        public const string MaxAttributeName = "max";
        public const string ValAttributeName = "val";
        public const string SupplyFlowImbalanceXName = "flowImbalance";
        public const string SystemFlowPressureDropXName = "flowPresDrop";
        public const string RowXName = "row";
        public const string FlowAttributeName = "flow";
        public const string Fan1AttributeName = "fan1";
        public const string Fan2AttributeName = "fan2";
        /// <summary>
        /// These two are the only values that begin with an uppercase letter. XML names match
        /// case-sensitively, so the casing must match the document exactly.
        /// </summary>
        public const string ExtractAirAttributeName = "ExtractAir";
        public const string SupplyAirAttributeName = "SupplyAir";
        /// <summary>
        /// These three values are lowercase words with no separators, and a lookup must use them
        /// exactly as written.
        /// </summary>
        public const string EnaPreheater = "enapreheaterselect";
        public const string EnaFirePlace = "enafireplaseselect";
        public const string PreheaterLimit = "preheatertestlimit";
    }
}
