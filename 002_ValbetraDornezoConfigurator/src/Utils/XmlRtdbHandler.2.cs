/*
 * Writes the parameter table to an rtdb XML document and reads such a document back into raw
 * parameter values and ranges. Export writes every row with its raw value, data text, access, type
 * and any matching override range. ExportforInstaller writes only read-write rows named in the
 * given list, with just name and raw value. Import checks the root, reads the rtdbId and each row,
 * aborting on malformed rows or raw values and logging unknown names and parameters absent from
 * the file. OnlyWritable filters an import result to parameters whose configured access is
 * ReadWrite, keeping their order.
 */
namespace Valbetra.Dornezo.Configurator.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	using Valbetra.Dornezo.Core.Exceptions;
	using Valbetra.Dornezo.Rtdb;
	using Valbetra.Dornezo.Rtdb.Models;

	using NLog;

	/// <summary>
	/// Holds no state; each method builds or reads a whole document in one call.
	/// </summary>
	public class XmlRtdbHandler : IXmlRtdbHandler
	{
		//--------------------------------------------------------------
		// RTDB xml
		private const string RootXName = "rtdb";
		/// <summary>
		/// Import reads back the same element and attribute names, so renaming one stops files
		/// already written from being read.
		/// </summary>
		private const string RowXName = "row";
		private const string ParameterXName = "parameter";
		private const string RawXName = "raw";
		private const string DataXName = "data";
		private const string AccessXName = "access";
		private const string TypeXName = "type";
		private const string RtdbIdXName = "rtdbId";
		private const string MinAttributName = "overMin";
		private const string MaxAttributName = "overMax";
		//--------------------------------------------------------------
		public XDocument Export(long rtdbId, IEnumerable<IRtdbRow> table, IEnumerable<Rtdb.Models.Range> ranges)
		{
			//----------------------------------------------------------
			if (table == null)
			{
				throw new ArgumentNullException("table");
			}
			//----------------------------------------------------------
			var xroot = new XElement(RootXName);
			// rtdbId is written as decimal text; Import reads it back with long.TryParse.
			xroot.Add(new XAttribute(RtdbIdXName, rtdbId));
			//----------------------------------------------------------
			foreach (var row in table)
			{
				var xrow = new XElement(RowXName);
				xroot.Add(xrow);
				//------------------------------------------------------
				xrow.Add(new XAttribute(ParameterXName, row.Name.ToString()));
				// Raw is the decimal text of the row's unsigned raw value, the form uint.Parse
				// expects on import; Import ignores data, access and type.
				xrow.Add(new XAttribute(RawXName, RtdbDataConverter.ToRaw(row).RawValue.ToString()));
				xrow.Add(new XAttribute(DataXName, row.Data.ToString()));
				xrow.Add(new XAttribute(AccessXName, row.Config.Access.ToString()));
				xrow.Add(new XAttribute(TypeXName, row.Config.Type.ToString()));
				//------------------------------------------------------
				if (ranges != null)
				{
					//--------------------------------------------------
					var rowRange = ranges.Where(ran => ran.Name == row.Name).FirstOrDefault();
					//--------------------------------------------------
					if (rowRange != null)
					{
						// Only the first range whose name matches the row is used.
						xrow.Add(new XAttribute(MinAttributName, rowRange.Min));
						xrow.Add(new XAttribute(MaxAttributName, rowRange.Max));
					}
					//--------------------------------------------------
				}
				//------------------------------------------------------
			}
			//----------------------------------------------------------
			var res = new XDocument();
			res.AddFirst(xroot);
			//----------------------------------------------------------
			return res;
			//----------------------------------------------------------
		}
		//--------------------------------------------------------------
		public XDocument ExportforInstaller(long rtdbId, IEnumerable<IRtdbRow> table, ParameterRawData[] paramistaller)
		{
			//----------------------------------------------------------
			if (table == null)
			{
				throw new ArgumentNullException("table");
			}
			//----------------------------------------------------------
			var xroot = new XElement(RootXName);
			xroot.Add(new XAttribute(RtdbIdXName, rtdbId));
			//----------------------------------------------------------
			int cntAll = 0, cntEx = 0;
			//----------------------------------------------------------
			foreach (var row in table)
			{
				// Rows that are not read-write are skipped, and so is any read-write row whose
				// name is not in paramistaller; with a null paramistaller n stays -1 and no rows
				// are written.
				if (row.Config.Access == ParameterAccess.ReadWrite)
				{
					//------------------------------------------------------
					try
					{
						int n = -1;
						if (paramistaller != null)
						{
							// Matching is by name only; the value written comes from the table
							// row, not from paramistaller.
							n = paramistaller.ToList().FindIndex(x => x.Name == row.Name);
						}
						if (n != -1)
						{
							var xrow = new XElement(RowXName);
							xroot.Add(xrow);
							//------------------------------------------------------
							xrow.Add(new XAttribute(ParameterXName, row.Name.ToString()));
							// An exception from ToRaw is swallowed by the catch below and the loop
							// moves on, with the row element already added and holding only its
							// parameter attribute.
							xrow.Add(new XAttribute(RawXName, RtdbDataConverter.ToRaw(row).RawValue.ToString()));
							++cntEx;
						}
					}
					catch (Exception) { }
					//------------------------------------------------------
				}
				++cntAll;
			}
			//----------------------------------------------------------
			var res = new XDocument();
			res.AddFirst(xroot);
			//----------------------------------------------------------
			return res;
			//----------------------------------------------------------
		}
		//--------------------------------------------------------------
		/// <exception cref="DornezoException"></exception>
		public RtbdXmlImportResult Import(XDocument xdoc)
		{
			if (xdoc == null)
			{
				throw new ArgumentNullException("xdoc");
			}
			//----------------------------------------------------------
			if (xdoc.Root == null || xdoc.Root.Name != RootXName)
			{
				// The root must exist and be named rtdb, or nothing is read.
				throw new DornezoException("Rtdb xml file parse error, root element not correct.");
			}
			//----------------------------------------------------------
			var rows = xdoc.Root.Elements(RowXName);
			var rtdbIdAttr = xdoc.Root.Attributes(RtdbIdXName).FirstOrDefault();
			//----------------------------------------------------------
			long tmpRtdbId = 0;
			if (rtdbIdAttr != null)
			{
				// A missing or unparsable rtdbId leaves 0, as TryParse sets its output to 0 on
				// failure.
				long.TryParse(rtdbIdAttr.Value, out tmpRtdbId);
			}
			//----------------------------------------------------------
			var tmpData = new List<ParameterRawData>();
			var tmpRang = new List<Rtdb.Models.Range>();
			//----------------------------------------------------------
			foreach (var row in rows)
			{
				//------------------------------------------------------
				var parAttr = row.Attribute(ParameterXName);
				var rawAttr = row.Attribute(RawXName);
				var minAttr = row.Attribute(MinAttributName);
				var maxAttr = row.Attribute(MaxAttributName);
				//------------------------------------------------------
				if (parAttr != null && rawAttr != null)
				{
					// A row needs both parameter and raw attributes; without them the else branch
					// below aborts the import.
					try
					{
						// An unknown parameter name throws ArgumentException, which the general
						// catch logs; that row is skipped and the import goes on.
						var pn = (ParameterNames) (Enum.Parse(typeof(ParameterNames), parAttr.Value));
						string rawValue = rawAttr.Value.ToString();
						uint t = 0;
						// Only decimal text from 0 to 4294967295 parses, so "-1", "0x10" or
						// "4294967296" fails.
						try
						{
							// An unparsable raw value is logged and aborts the import.
							t = uint.Parse(rawValue);
						}
						catch (Exception ex)
						{
							LogManager.GetCurrentClassLogger().FatalException("Parameter in RTDB xml file not corrert. Parameter name: " + parAttr.Value, ex);
							throw new DornezoException("Rtdb xml file parse error, raw value not correct. Parameter name: " + parAttr.Value);
						}
						//------------------------------------------------------
						if (minAttr != null && maxAttr != null)
						{
							// A range is kept only when both overMin and overMax are present;
							// either alone is ignored.
							var tmpRange = new Rtdb.Models.Range(pn)
							{
								Max = maxAttr.Value,
								Min = minAttr.Value
							};
							//--------------------------------------------------
							tmpRang.Add(tmpRange);
							//--------------------------------------------------
						}
						//------------------------------------------------------
						tmpData.Add(new ParameterRawData(pn, new RawData(t)));
						//------------------------------------------------------
					}
					catch (DornezoException)
					{
						// Rethrows the raw-value failure so the general catch below cannot swallow
						// it.
						throw;
					}
					catch (Exception ex)
					{
						LogManager.GetCurrentClassLogger().FatalException("Parameter in RTDB xml file not corrert. Parameter name: " + parAttr.Value, ex);
					}
					//------------------------------------------------------
				}
				else
				{
					// Same message as a wrong root, though here a row lacks its parameter or raw
					// attribute.
					throw new DornezoException("Rtdb xml file parse error, root element not correct.");
				}
				//------------------------------------------------------
			}
			//----------------------------------------------------------
			var ParArray = (ParameterNames[])Enum.GetValues(typeof(ParameterNames));
			// Each ParameterNames member absent from the rows is logged, but the import still
			// returns what it read. Duplicate rows for one name are all kept in tmpData.
			foreach (var pn in ParArray)
			{

				if (tmpData.FindIndex(prd => prd.Name == pn) == -1)
				{
					LogManager.GetCurrentClassLogger().Fatal("Parameter in RTDB xml file not found. Parameter name: " + pn.ToString());
				}
				
			}
			//----------------------------------------------------------
			var res = new RtbdXmlImportResult(tmpRtdbId, tmpData, tmpRang);
			//----------------------------------------------------------
			return res;
			//----------------------------------------------------------
		}
		//---------------------------------------------------------------
		public ParameterRawData[] OnlyWritable(RtbdXmlImportResult result, RtdbConstStorage rtdbConfig)
		{
            //----------------------------------------------------------
            return result.Data
                .Select(parameterRawData => new {parameterRawData, cnf = rtdbConfig.GetEntry(parameterRawData.Name)})
                .Where(a => a.cnf.Access == ParameterAccess.ReadWrite)
                .Select(a => a.parameterRawData)
                .ToArray();
		    //----------------------------------------------------------
		}
		//--------------------------------------------------------------
	}
}
