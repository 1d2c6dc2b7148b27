using System.Runtime.Serialization;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// Contents of Updates.json in the user folder: where the release list is and which PC tool
    /// version is wanted.
    /// </summary>
    [DataContract]
    public class SourceUpdates
    {
        [DataMember(Name = "IsLastVersion")]
        public bool IsLastVersion { get; set; }

        [DataMember(Name = "PreferredVersion")]
        public string PreferredVersion { get; set; }

        [DataMember(Name = "URlListOfVersion")]
        public string URlListOfVersion { get; set; }

        [DataMember(Name = "PCVersion")]
        public string PCVersion { get; set; }
    }
}
