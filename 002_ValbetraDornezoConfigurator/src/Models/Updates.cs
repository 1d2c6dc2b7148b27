using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// The release list downloaded from SourceUpdates.URlListOfVersion.
    /// </summary>
    [DataContract]
    public class Updates
    {
        [DataMember(Name = "Custommers")]
        public List<Custommer> Custommers { get; set; }
    }
}
