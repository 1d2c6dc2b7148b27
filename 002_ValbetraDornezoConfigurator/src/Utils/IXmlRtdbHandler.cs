/*
 * Exports an Rtdb table with its id and ranges to an XML document, and imports such a document
 * into an RtbdXmlImportResult.
 */
namespace Valbetra.Dornezo.Configurator.Utils
{
    #region Using Directives.

    using System.Collections.Generic;
    using System.Xml.Linq;
    using Rtdb;
    using Rtdb.Models;
    #endregion

    public interface IXmlRtdbHandler
    {
        XDocument Export(long rtdbId, IEnumerable<IRtdbRow> table, IEnumerable<Range> ranges);

        RtbdXmlImportResult Import(XDocument xdoc);
    }
}
