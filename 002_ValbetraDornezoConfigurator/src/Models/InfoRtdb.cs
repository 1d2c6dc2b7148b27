using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// Contents of SystemSettings\Version.json: the revision date of the installed unit files and
    /// the names of the files to keep.
    /// </summary>
    [DataContract]
    public class InfoRtdb
    {
        [DataMember(Name = "RTDB_RevsionDate")]
        public string RTDB_RevsionDate { get; set; }

        [DataMember(Name = "RTDB_Units")]
        public List<string> RTDB_Units { get; set; } = new List<string>();

        /// <summary>
        /// The revision date as a date; a text that is no date counts as the oldest date.
        /// </summary>
        public DateTime RTDB_Date
        {
            get
            {
                DateTime date;
                return DateTime.TryParse(RTDB_RevsionDate, out date) ? date.Date : DateTime.MinValue;
            }
        }
    }
}
