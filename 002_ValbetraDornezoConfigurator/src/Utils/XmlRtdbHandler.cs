/*
 * Writes RTDB parameter tables to XML and reads them back. Export emits one row element per table
 * row under an rtdb root that carries the database id. Each row holds the parameter name, the raw
 * value as a decimal string, display data, access, type and, when supplied, a min/max range.
 * Import and ImportFromSetting read this layout, from a document or from the root element itself,
 * and return the id, raw values and ranges. ExportforInstaller writes a reduced name-and-raw form,
 * and the two OnlyWritable methods filter imported values by each parameter's access in the RTDB
 * configuration.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using NLog;


using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Core.Exceptions;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.Utils
{

    /// <summary>
    /// Realizate interfaces which complies with work with RTDB xml configuration file
    /// </summary>
    public class XmlRtdbHandler : IXmlRtdbHandler
    {
        /// <summary>
        /// Root xml element name
        /// </summary>
        private const string RootXName = "rtdb";

        /// <summary>
        /// Row xml element name
        /// </summary>
        private const string RowXName = "row";

        /// <summary>
        /// Parameter name
        /// </summary>
        private const string ParameterXName = "parameter";

        /// <summary>
        /// Raw value xname
        /// </summary>
        private const string RawXName = "raw";

        /// <summary>
        /// XName of string with user representation of value
        /// </summary>
        private const string DataXName = "data";

        /// <summary>
        /// Row access
        /// </summary>
        private const string AccessXName = "access";

        /// <summary>
        /// Row type
        /// </summary>
        private const string TypeXName = "type";
       
        /// <summary>
        /// Rtdb id name
        /// </summary>
        private const string RtdbIdXName = "rtdbId";
        
        /// <summary>
        /// min value in rtdb range
        /// </summary>
        private const string MinAttributName = "overMin";

        /// <summary>
        /// max value in rtd brange
        /// </summary>
        private const string MaxAttributName = "overMax";

        /// <summary>
        /// Export configuration in xml
        /// </summary>
        /// <param name="rtdbId">Rtdb id</param>
        /// <param name="table">Table wiith human readable form</param>
        /// <param name="ranges">Value ranges of parameters</param>
        public XDocument Export(long rtdbId, IEnumerable<IRtdbRow> table, IEnumerable<Range> ranges)
        {
            // Ranges may be null, in which case no row gets overMin or overMax attributes.
            if (table == null) throw new ArgumentNullException("table");
            // Init document
            XElement root = new XElement(RootXName);
            root.Add(new XAttribute(RtdbIdXName, rtdbId));
            // Fill root element
            foreach (IRtdbRow row in table)
            {
                XElement rowElement = new XElement(RowXName);
                root.Add(rowElement);
                rowElement.Add(new XAttribute(ParameterXName, row.Name.ToString()));
                // The raw value is written as an unsigned decimal number, the form that the import
                // methods read back with uint.Parse.
                rowElement.Add(new XAttribute(RawXName, RtdbDataConverter.ToRaw(row).RawValue.ToString()));
                rowElement.Add(new XAttribute(DataXName, row.Data.ToString()));
                rowElement.Add(new XAttribute(AccessXName, row.Config.Access.ToString()));
                rowElement.Add(new XAttribute(TypeXName, row.Config.Type.ToString()));
                if (ranges != null)
                {
                    // Only the first range with a matching name is used; later ranges for the same
                    // parameter are ignored.
                    var range = ranges.Where(ran => ran.Name == row.Name).FirstOrDefault();
                    if (range != null)
                    {
                        rowElement.Add(new XAttribute(MinAttributName, range.Min));
                        rowElement.Add(new XAttribute(MaxAttributName, range.Max));
                    }
                }
            }
            XDocument doc = new XDocument();
            doc.AddFirst(root);
            return doc;
        }

        /// <summary>
        /// Import configuration from xml element
        /// </summary>
        /// <param name="rdtb">Root rtdb xml element</param>
        public RtbdXmlImportResult ImportFromSetting(XElement rdtb)
        {
            // Try load xml document
            if (rdtb == null) throw new ArgumentNullException("xdoc");
            // Verify root XName
            if (rdtb == null || rdtb.Name != RootXName)
            {
                // A root with any name other than rtdb is rejected before any row is read.
                throw new DornezoException("Rtdb xml file parse error, root element not correct.");
            }
            var rows = rdtb.Elements(RowXName);
            // A missing or unparseable rtdbId leaves the id at 0, because TryParse writes 0 on
            // failure and its result is not checked.
            XAttribute rtdbIdAttrib = rdtb.Attributes(RtdbIdXName).FirstOrDefault();
            long rtdbId = 0;
            if (rtdbIdAttrib != null)
            {
                long.TryParse(rtdbIdAttrib.Value, out rtdbId);
            }
            List<ParameterRawData> ret = new List<ParameterRawData>();
            List<Range> ranges = new List<Range>();
            // Each row must carry both parameter and raw attributes; a row missing either one
            // aborts the import with a DornezoException.
            foreach (XElement element in rows)
            {
                XAttribute parameterAttrib = element.Attribute(ParameterXName);
                XAttribute rawAttrib = element.Attribute(RawXName);
                XAttribute minAttrib = element.Attribute(MinAttributName);
                XAttribute maxAttrib = element.Attribute(MaxAttributName);
                if (parameterAttrib != null && rawAttrib != null)
                {
                    try
                    {
                        // An unknown parameter name makes Enum.Parse throw, which the general
                        // catch below only logs, so that row is skipped and the import continues.
                        ParameterNames pName = (ParameterNames)Enum.Parse(typeof(ParameterNames), parameterAttrib.Value);
                        String str = rawAttrib.Value;
                        uint rawValue = 0;
                        // A bad raw value is logged and aborts the whole import.
                        try
                        {
                            // uint.Parse rejects empty, negative, non-numeric or
                            // above-uint.MaxValue text; that failure is logged and turned into a
                            // DornezoException, which the next catch rethrows.
                            rawValue = uint.Parse(str); ;
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetCurrentClassLogger().Fatal("Parameter in RTDB xml file not corrert. Parameter name: " + parameterAttrib.Value, ex);
                            throw new DornezoException("Rtdb xml file parse error, raw value not correct. Parameter name: " + parameterAttrib.Value);
                        }
                        // A range is recorded only when both bounds are present, and their strings
                        // are stored exactly as read.
                        if (minAttrib != null && maxAttrib != null)
                        {
                            Range range = new Range(pName);
                            range.Max = maxAttrib.Value;
                            range.Min = minAttrib.Value;
                            ranges.Add(range);
                        }
                        // Duplicate rows for one parameter are all kept, in document order.
                        ret.Add(new ParameterRawData(pName, new RawData(rawValue)));
                    }
                    catch (DornezoException)
                    {
                        // Passes the raw-value DornezoException out unchanged so the general catch
                        // below cannot swallow it.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetCurrentClassLogger().Fatal("Parameter in RTDB xml file not corrert. Parameter name: " + parameterAttrib.Value, ex);
                    }
                }
                else
                    throw new DornezoException("Rtdb xml file parse error, root element not correct.");
            }
            // Any ParameterNames member missing from the file is only logged as fatal; the import
            // still returns the rows it found.
            var prmValues = Enum.GetValues(typeof(ParameterNames));
            foreach (ParameterNames pn in prmValues)
            {
                int i = ret.FindIndex(prd => prd.Name == pn);
                if (i == -1)
                {
                    LogManager.GetCurrentClassLogger().Fatal("Parameter in RTDB xml file not found. Parameter name: " + pn.ToString());
                }
            }
            return new RtbdXmlImportResult(rtdbId, ret, ranges);
        }
        /// <summary>
        /// Import configuration from xml document
        /// </summary>
        /// <param name="xdoc">Xml document with configuration</param>
        public RtbdXmlImportResult Import(XDocument xdoc)
        {
            // Try load xml document
            if (xdoc == null) throw new ArgumentNullException("xdoc");
            // Verify root XName
            if (xdoc.Root == null || xdoc.Root.Name != RootXName)
            {
                // Applies the same checks and row handling as ImportFromSetting to the document's
                // root, and also rejects a document that has no root.
                throw new DornezoException("Rtdb xml file parse error, root element not correct.");
            }
            var rows = xdoc.Root.Elements(RowXName);
            XAttribute rtdbIdAttrib = xdoc.Root.Attributes(RtdbIdXName).FirstOrDefault();
            long rtdbId = 0;
            if (rtdbIdAttrib != null)
            {
                long.TryParse(rtdbIdAttrib.Value ,out rtdbId);
            }
            List<ParameterRawData> ret = new List<ParameterRawData>();
            List<Range> ranges = new List<Range>();
            foreach (XElement element in rows)
            {
                XAttribute parameterAttrib = element.Attribute(ParameterXName);
                XAttribute rawAttrib = element.Attribute(RawXName);
                XAttribute minAttrib = element.Attribute(MinAttributName);
                XAttribute maxAttrib = element.Attribute(MaxAttributName);
                if (parameterAttrib != null && rawAttrib != null)
                {
                    try
                    {
                        ParameterNames pName = (ParameterNames)Enum.Parse(typeof(ParameterNames), parameterAttrib.Value);
                        String str = rawAttrib.Value;
                        uint rawValue = 0;
                        // An unparseable raw value is logged and aborts the import.
                        try
                        {
                            rawValue = uint.Parse(str); ;
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetCurrentClassLogger().Fatal("Parameter in RTDB xml file not corrert. Parameter name: " + parameterAttrib.Value, ex);
                            throw new DornezoException("Rtdb xml file parse error, raw value not correct. Parameter name: " + parameterAttrib.Value);
                        }
                        if (minAttrib!= null && maxAttrib != null)
                        {
                            Range range = new Range(pName);
                            range.Max = maxAttrib.Value;
                            range.Min = minAttrib.Value;
                            ranges.Add(range);
                        }
                        ret.Add(new ParameterRawData(pName, new RawData(rawValue)));
                    }
                    catch (DornezoException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetCurrentClassLogger().Fatal("Parameter in RTDB xml file not corrert. Parameter name: " + parameterAttrib.Value, ex);
                    }
                }
                else
                    throw new DornezoException("Rtdb xml file parse error, root element not correct.");
            }
            // As in ImportFromSetting, parameters absent from the document are logged and do not
            // stop the import.
            var prmValues = Enum.GetValues(typeof(ParameterNames));
            foreach (ParameterNames pn in prmValues)
            {
                int i = ret.FindIndex(prd => prd.Name == pn);
                if (i == -1)
                {
                    LogManager.GetCurrentClassLogger().Fatal("Parameter in RTDB xml file not found. Parameter name: " + pn.ToString());
                }
            }
            return new RtbdXmlImportResult(rtdbId, ret, ranges);
        }

        /// <summary>
        /// Export writable configuration for installer in xml
        /// </summary>
        /// <param name="rtdbId">Rtdb id</param>
        /// <param name="table">Table wiith human readable form</param>
        /// <param name="paramistaller">Parameters to export for installer</param>
        public XDocument ExportforInstaller(long rtdbId, IEnumerable<IRtdbRow> table, ParameterRawData[] paramistaller)
        {
            // Unlike Export, only name and raw value are written, and only for rows that are
            // read-write or TIME_DATE and are also named in paramistaller.
            if (table == null) throw new ArgumentNullException("table");
            // Init document
            XElement root = new XElement(RootXName);
            root.Add(new XAttribute(RtdbIdXName, rtdbId));
            // Fill root element
            int parCount = 0;
            int passCount = 0;
            foreach (IRtdbRow row in table)
            {

                // TIME_DATE is included even when its access is not ReadWrite.
                if (row.Config.Access == ParameterAccess.ReadWrite || row.Name == ParameterNames.TIME_DATE)
                {
                    // Any exception while matching or writing this row is swallowed, and the loop
                    // moves on to the next row.
                    try
                    {
                        int index;
                        // With a null paramistaller no row matches, so the document holds only the
                        // root and its id.
                        if (paramistaller != null)
                        {
                            index = paramistaller.ToList().FindIndex(x => x.Name == row.Name);
                        }
                        else
                        {
                            index = -1;
                        }
                        if (index != -1)
                        {
                            XElement rowElement = new XElement(RowXName);
                            root.Add(rowElement);
                            rowElement.Add(new XAttribute(ParameterXName, row.Name.ToString()));
                            // The raw value comes from the table row; the matching paramistaller
                            // entry serves only as a name filter.
                            rowElement.Add(new XAttribute(RawXName, RtdbDataConverter.ToRaw(row).RawValue.ToString()));
                            parCount++;
                        }
                    }
                    catch (Exception) { }
                }
                passCount++;
            }
            XDocument doc = new XDocument();
            doc.AddFirst(root);
            return doc;
        }


        /// <summary>
        /// Keeps only imported values whose configuration entry is ReadWrite, in their original
        /// order, calling GetEntry once per value.
        /// </summary>
        public ParameterRawData[] OnlyWritable(RtbdXmlImportResult result, RtdbConstStorage rtdbConfig)
        {
            return result.Data.Select(parameterRawData => new { prd = parameterRawData, cnf = rtdbConfig.GetEntry(parameterRawData.Name)})
                .Where(a => a.cnf.Access == ParameterAccess.ReadWrite)
                .Select(a => a.prd).ToArray();
        }

        /// <summary>
        /// Applies the same filter as OnlyWritable but also keeps TIME_DATE, matching the rows that
        /// ExportforInstaller writes.
        /// </summary>
        public ParameterRawData[] OnlyWritableForInstaller(RtbdXmlImportResult result, RtdbConstStorage rtdbConfig)
        {
            return result.Data.Select(parameterRawData => new { prd = parameterRawData, cnf = rtdbConfig.GetEntry(parameterRawData.Name) })
                .Where(a => a.cnf.Access == ParameterAccess.ReadWrite || a.cnf.Parameter == ParameterNames.TIME_DATE)
                .Select(a => a.prd).ToArray();
        }
    }
}
