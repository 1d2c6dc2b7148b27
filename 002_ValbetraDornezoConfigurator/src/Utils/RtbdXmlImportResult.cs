using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// What an RTDB xml import read: the file's rtdb id, the parameter values and the ranges.
    /// </summary>
    public class RtbdXmlImportResult
    {
        public RtbdXmlImportResult(long rtdbId, IEnumerable<ParameterRawData> data, IEnumerable<Range> ranges)
        {
            RtdbId = rtdbId;
            Data = data;
            Ranges = ranges;
        }

        public long RtdbId { get; }

        public IEnumerable<ParameterRawData> Data { get; }

        public IEnumerable<Range> Ranges { get; }
    }
}
