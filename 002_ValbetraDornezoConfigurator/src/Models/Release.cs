/*
 * Data contract for one release entry of the downloaded release list; each property maps to the
 * key named in its DataMember attribute, so renaming a property leaves the stored key unchanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// One release of the release list: PC tool, firmware and unit files.
    /// </summary>
    [DataContract]
    public class Release
    {
        [DataMember(Name = "Status")]
        public string Status { get; set; }

        [DataMember(Name = "PCVersion")]
        public string PCVersion { get; set; }

        [DataMember(Name = "Version")]
        public string Version { get; set; }

        [DataMember(Name = "PCTool_Url")]
        public string PCTool_Url { get; set; }

        [DataMember(Name = "Firmware_Version")]
        public string Firmware_Version { get; set; }

        [DataMember(Name = "Firmware_Url")]
        public string Firmware_Url { get; set; }

        /// <summary>
        /// Kept as text here; InfoRtdb reads the same key and turns it into a date, where text that
        /// is not a date counts as the oldest date.
        /// </summary>
        [DataMember(Name = "RTDB_RevsionDate")]
        public string RTDB_RevsionDate { get; set; }

        [DataMember(Name = "RTDB_Url")]
        public string RTDB_Url { get; set; }

        [DataMember(Name = "RTDB_Units")]
        public List<string> RTDB_Units { get; set; }
    }
}
