using System;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// One file to download during an update and the folder it goes to.
    /// </summary>
    public class ModuleUpdate
    {
        public Uri Uri { get; set; }

        public string ArchiveName { get; set; }

        public string DestenetionFolder { get; set; }

        public bool Status { get; set; }
    }
}
