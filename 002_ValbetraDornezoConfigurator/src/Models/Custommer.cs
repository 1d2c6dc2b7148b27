/*
 * Data contract for one customer entry of the release list: a name and the releases offered under
 * it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valbetra.Dornezo.Configurator.Models
{
    [DataContract]
    public class Custommer
    {
        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "Releases")]
        public List<Release> Releases { get; set; }
    }
}
