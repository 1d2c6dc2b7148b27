/*
 * Converts customer and unit configuration between in-memory settings objects and LINQ to XML
 * documents. The two Create methods walk a CustomerSettings or UnitSettings and emit a single root
 * element, customer or unit, with child elements and attributes. The two Open methods check that
 * root name, then look up elements and attributes by name and parse them back into a freshly
 * constructed settings object. Decimal numbers are read with any comma turned into a dot and then
 * parsed under the invariant culture, so "21,5" and "21.5" give the same double. The readers treat
 * some sections as required, where a missing element or attribute surfaces as an exception, and
 * others as optional with fixed fallback values. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core.Exceptions;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// Has no fields, so every method works only from its argument. The element and attribute names
    /// a Create method writes are the names the matching Open method looks up, so renaming one side
    /// means renaming the other.
    /// </summary>
    public class XmlSettingsHandler
    {
        /// <summary>
        /// Builds a document whose root customer element holds a setpoints section followed by a
        /// house section. XAttribute turns each value into text: enum values become their member
        /// names, which is the form Enum.Parse reads back, and doubles are written in invariant
        /// form. Passing a null value to an XAttribute constructor throws ArgumentNullException, so
        /// a null CustomerName stops the build before any document is returned.
        /// </summary>
        public XDocument CreateCustomerSystemSettings(CustomerSettings customerSettings)
        {
            // The root carries id and name; OpenCustomerSystemSettings reads these two first and
            // sends id back through int.Parse.
            var customerNode = new XElement("customer");

            customerNode.Add(new XAttribute("id", customerSettings.CustomerId));
            customerNode.Add(new XAttribute("name", customerSettings.CustomerName));

            var houseSubNode = new XElement("house");

            // Adds one isolation element per dictionary entry, in the dictionary's enumeration
            // order. An empty HousesSettings still produces an empty house element, which the
            // reader accepts and turns into an empty dictionary.
            foreach (var pS in customerSettings.HousesSettings)
            {
                var pSettingsNode = new XElement("isolation");

                // The attribute kinde carries the dictionary key, which the reader parses back as
                // an IsolationOfHouseKind. The three values below come back through byte.Parse, so
                // any written value above 255 would raise OverflowException on reading.
                pSettingsNode.Add(new XAttribute("kinde", pS.Key));
                pSettingsNode.Add(new XAttribute("spRatio", pS.Value.SpeedRatio));
                pSettingsNode.Add(new XAttribute("autoSetback", pS.Value.AutoSetback));
                pSettingsNode.Add(new XAttribute("dutyCycle", pS.Value.DutyCycle));

                houseSubNode.Add(pSettingsNode);
            }


            // Three setpoint elements follow. The first is filled from SetpointsTable.High, the
            // second from Medium and the third from Low, whatever the local variable names say.
            var setpointsSubNode = new XElement("setpoints");
            var setpointNodeLow = new XElement("setpoint");
            // sensibility holds the column's own SetPointKind. The reader files each column by
            // this value rather than by its position, so the slot a column returns to depends on
            // the SetPointKind it holds, not on where it sits in this list.
            setpointNodeLow.Add(new XAttribute("sensibility", customerSettings.SetpointsTable.High.SetPointKind));

            // Each setpoint gets two sensor children, CO2 first and VOC second, both using the
            // attribute name vocType. The reader tells them apart only by the parsed value of that
            // attribute, so their order does not matter.
            var setpointSensorNodeCo2Low = new XElement("sensor");
            setpointSensorNodeCo2Low.Add(new XAttribute("vocType", customerSettings.SetpointsTable.High.Co2.PoluttionSensor));
            setpointSensorNodeCo2Low.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.High.Co2.Ppm1));

            setpointSensorNodeCo2Low.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.High.Co2.Ppm2));
            setpointSensorNodeCo2Low.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.High.Co2.Ppm3));
            setpointNodeLow.Add(setpointSensorNodeCo2Low);

            // The VOC sensor of the same column, with the same four attributes as the CO2 sensor
            // above.
            var setpointSensorNodeVOCLow = new XElement("sensor");
            setpointSensorNodeVOCLow.Add(new XAttribute("vocType", customerSettings.SetpointsTable.High.Voc.PoluttionSensor));
            setpointSensorNodeVOCLow.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.High.Voc.Ppm1));
            setpointSensorNodeVOCLow.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.High.Voc.Ppm2));
            setpointSensorNodeVOCLow.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.High.Voc.Ppm3));
            setpointNodeLow.Add(setpointSensorNodeVOCLow);

            setpointsSubNode.Add(setpointNodeLow);

            // Second setpoint, built in the same CO2-then-VOC shape from the Medium column.
            var setpointNodeMedium = new XElement("setpoint");
            setpointNodeMedium.Add(new XAttribute("sensibility", customerSettings.SetpointsTable.Medium.SetPointKind));

            var setpointSensorNodeCo2Medium = new XElement("sensor");
            setpointSensorNodeCo2Medium.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Medium.Co2.PoluttionSensor));
            setpointSensorNodeCo2Medium.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Medium.Co2.Ppm1));
            setpointSensorNodeCo2Medium.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Medium.Co2.Ppm2));
            setpointSensorNodeCo2Medium.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Medium.Co2.Ppm3));
            setpointNodeMedium.Add(setpointSensorNodeCo2Medium);

            var setpointSensorNodeVOCMedium = new XElement("sensor");
            setpointSensorNodeVOCMedium.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Medium.Voc.PoluttionSensor));
            setpointSensorNodeVOCMedium.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Medium.Voc.Ppm1));
            setpointSensorNodeVOCMedium.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Medium.Voc.Ppm2));
            setpointSensorNodeVOCMedium.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Medium.Voc.Ppm3));
            setpointNodeMedium.Add(setpointSensorNodeVOCMedium);

            setpointsSubNode.Add(setpointNodeMedium);

            // Third setpoint, built in the same CO2-then-VOC shape from the Low column.
            var setpointNodeHigh = new XElement("setpoint");
            setpointNodeHigh.Add(new XAttribute("sensibility", customerSettings.SetpointsTable.Low.SetPointKind));

            var setpointSensorNodeCo2High = new XElement("sensor");
            setpointSensorNodeCo2High.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Low.Co2.PoluttionSensor));
            setpointSensorNodeCo2High.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Low.Co2.Ppm1));
            setpointSensorNodeCo2High.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Low.Co2.Ppm2));
            setpointSensorNodeCo2High.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Low.Co2.Ppm3));
            setpointNodeHigh.Add(setpointSensorNodeCo2High);

            var setpointSensorNodeVOCHigh = new XElement("sensor");
            setpointSensorNodeVOCHigh.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Low.Voc.PoluttionSensor));
            setpointSensorNodeVOCHigh.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Low.Voc.Ppm1));
            setpointSensorNodeVOCHigh.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Low.Voc.Ppm2));
            setpointSensorNodeVOCHigh.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Low.Voc.Ppm3));
            setpointNodeHigh.Add(setpointSensorNodeVOCHigh);

            setpointsSubNode.Add(setpointNodeHigh);

            // Setpoints are appended before house. The reader finds both by element name, so this
            // order has no effect on reading.
            customerNode.Add(setpointsSubNode);
            customerNode.Add(houseSubNode);

            // AddFirst on an empty document makes customerNode the root, which is what the Root
            // check in OpenCustomerSystemSettings tests for.
            var xDoc = new XDocument();
            xDoc.AddFirst(customerNode);


            return xDoc;
        }

        /// <summary>
        /// Builds a unit document with id and name, an images section holding four switch image
        /// paths, a configFlow range and a flowPresDrop table. Each table entry becomes one row
        /// element with flow, fan1 and fan2 attributes, which is the first of the two row shapes
        /// OpenUnitSettings checks for.
        /// </summary>
        public XDocument CreateUnitSettings(UnitSettings unitSettings)
        {
            var unitNode = new XElement("unit");

            unitNode.Add(new XAttribute("id", unitSettings.UnitId));
            unitNode.Add(new XAttribute("name", unitSettings.UnitName));

            // The four image elements are written in the order bLeft, bRight, aLeft, aRight. The
            // reader fetches each by name, so this order can change freely.
            var imagesNode = new XElement("images");
            var bLeft = new XElement("bLeft");
            var bRight = new XElement("bRight");
            var aLeft = new XElement("aLeft");
            var aRight = new XElement("aRight");

            // Each path string goes straight into an attribute; a null path throws
            // ArgumentNullException from the XAttribute constructor.
            bLeft.Add(new XAttribute("path", unitSettings.SwitchBLeftPath));
            bRight.Add(new XAttribute("path", unitSettings.SwitchBRightPath));
            aLeft.Add(new XAttribute("path", unitSettings.SwitchALeftPath));
            aRight.Add(new XAttribute("path", unitSettings.SwitchARightPath));

            imagesNode.Add(bLeft);
            imagesNode.Add(bRight);
            imagesNode.Add(aLeft);
            imagesNode.Add(aRight);

            unitNode.Add(imagesNode);

            // min, max and val come from ConfigarationFlowTable. The reader parses them with
            // int.Parse and passes them to a new Row in the same min, max, val order.
            var configFlowNode = new XElement("configFlow");
            configFlowNode.Add(new XAttribute("min", unitSettings.ConfigarationFlowTable.Min));
            configFlowNode.Add(new XAttribute("max", unitSettings.ConfigarationFlowTable.Max));
            configFlowNode.Add(new XAttribute("val", unitSettings.ConfigarationFlowTable.Val));

            unitNode.Add(configFlowNode);

            var flowPress = new XElement("flowPresDrop");

            // Rows are written in RawTableData order, with no sorting and no removal of
            // duplicates. An empty table yields an empty flowPresDrop element.
            foreach (var item in unitSettings.SystemFlowPressureDropTable.RawTableData)
            {
                var rowNode = new XElement("row");

                // Only each fan's Pressure is stored next to the flow value; nothing else a fan
                // entry holds is written.
                rowNode.Add(new XAttribute("flow", item.Flow));
                rowNode.Add(new XAttribute("fan1", item.Fan1.Pressure));
                rowNode.Add(new XAttribute("fan2", item.Fan2.Pressure));

                flowPress.Add(rowNode);
            }

            unitNode.Add(flowPress);

            // As in the customer writer, AddFirst makes unitNode the document root that
            // OpenUnitSettings checks for.
            var xDoc = new XDocument();
            xDoc.AddFirst(unitNode);


            return xDoc;
        } 

        /// <summary>
        /// Reads a customer document into a new CustomerSettings. A wrong root throws DornezoException.
        /// Other malformed content comes out as NullReferenceException, FormatException,
        /// OverflowException or ArgumentException from the framework parsers.
        /// </summary>
        public CustomerSettings OpenCustomerSystemSettings(XDocument customerSystemSettingsDoc)
        {
            // Any field this method does not assign keeps whatever the CustomerSettings
            // constructor gives it. This matters for the optional onReset entries further down,
            // and for every prm field when type is not 1.
            var customerSettings = new CustomerSettings();

            // Root is null for a document with no element. Either a null root or a root with
            // another name ends the call here with DornezoException, before any field is touched.
            if (customerSystemSettingsDoc.Root == null || customerSystemSettingsDoc.Root.Name != "customer")
            {
                throw new DornezoException("Customer settings xml file parse error, root element not correct.");
            }

            var customerElement = customerSystemSettingsDoc.Root;

            // id is parsed with int.Parse under the current culture. A missing id or name
            // attribute gives NullReferenceException, because Attribute returns null and .Value is
            // then read from it.
            customerSettings.CustomerId = int.Parse(customerElement.Attribute("id").Value);
            customerSettings.CustomerName = customerElement.Attribute("name").Value;

            // A fresh dictionary is filled and then assigned as a whole, so HousesSettings is
            // replaced rather than merged with earlier contents.
            var houseDictionary = new Dictionary<IsolationOfHouseKind, IsolationHouseParameters>();

            foreach (var item in customerElement.Element("house").Elements("isolation"))
            {
                // Enum.Parse accepts a member name or a numeric string and throws
                // ArgumentException for an unknown name. Two isolation elements with the same
                // kinde make Dictionary.Add throw ArgumentException as well. Each byte.Parse
                // rejects values above 255 or below 0 with OverflowException.
                houseDictionary.Add((IsolationOfHouseKind)Enum.Parse(typeof(IsolationOfHouseKind), item.Attribute("kinde").Value), new IsolationHouseParameters()
                {
                    AutoSetback = byte.Parse(item.Attribute("autoSetback").Value),
                    DutyCycle = byte.Parse(item.Attribute("dutyCycle").Value),
                    SpeedRatio = byte.Parse(item.Attribute("spRatio").Value)
                });
            }

            customerSettings.HousesSettings =  houseDictionary;

            // A missing setpoints element gives NullReferenceException here, because Elements is
            // called on the null result of Element.
            var setPointItemElements = customerElement.Element("setpoints").Elements("setpoint");

            // Any slot that no setpoint element names keeps whatever new Table() gives it.
            var setPointsTable = new Table();

            // Each setpoint element builds its own column and places it by its sensibility value.
            // When two elements share a sensibility, the later one replaces the earlier one in the
            // switch below.
            foreach (var setPointItem in setPointItemElements)
            {
                var sensorNodes = setPointItem.Elements("sensor");

                var setPointKindStringValue = setPointItem.Attribute("sensibility").Value;

                var setPointKind = (VocSetPointKind) Enum.Parse(typeof (VocSetPointKind), setPointKindStringValue);

                // A new column is created for each setpoint, so sensor values from one setpoint
                // never carry over into the next.
                var table = new Table.Collumn();

                foreach (var sensorItem in sensorNodes)
                {
                    var pKindeStringValue = sensorItem.Attribute("vocType").Value;

                    var pKind = (PoluttionSensorKinde) Enum.Parse(typeof (PoluttionSensorKinde), pKindeStringValue);

                    var ppm1Value = uint.Parse(sensorItem.Attribute("ppm1").Value);
                    var ppm2Value = uint.Parse(sensorItem.Attribute("ppm2").Value);
                    var ppm3Value = uint.Parse(sensorItem.Attribute("ppm3").Value);

                    // SetPointKind is assigned inside the sensor loop, once per sensor and always
                    // with the same value. A setpoint with no sensor children still lands in the
                    // slot its sensibility names, but its column's SetPointKind keeps its initial
                    // value.
                    table.SetPointKind = setPointKind;

                    // Only VOC and CO2 are stored. Any other parsed PoluttionSensorKinde is read
                    // and then dropped. If two sensors of the same kind appear, the later one's
                    // ppm values overwrite the earlier.
                    switch (pKind)
                    {
                        case PoluttionSensorKinde.VOC:
                            table.Voc.PoluttionSensor = pKind;
                            table.Voc.Ppm1 = ppm1Value;
                            table.Voc.Ppm2 = ppm2Value;
                            table.Voc.Ppm3 = ppm3Value;
                            break;
                        case PoluttionSensorKinde.CO2:
                            table.Co2.PoluttionSensor = pKind;
                            table.Co2.Ppm1 = ppm1Value;
                            table.Co2.Ppm2 = ppm2Value;
                            table.Co2.Ppm3 = ppm3Value;
                            break;
                    }


                }

                // For example, sensibility="Medium" puts this column in setPointsTable.Medium
                // wherever the element sits in the document. A VocSetPointKind outside these three
                // cases is parsed and then discarded.
                switch (setPointKind)
                {
                    case VocSetPointKind.Low:
                        setPointsTable.Low = table;
                        break;
                    case VocSetPointKind.Medium:
                        setPointsTable.Medium = table;
                        break;
                    case VocSetPointKind.High:
                        setPointsTable.High = table;
                        break;
                }
            }

            customerSettings.SetpointsTable = setPointsTable;


            // The defrost section is required. A missing defrost element, or a missing one among
            // the five unguarded ranges below, yields NullReferenceException. Only
            // defrostDelayWOPreheater and outdoorTempUpperLimit have fallbacks.
            var defrostSubElement = customerElement.Element("defrost");

            var outdorTempElement = defrostSubElement.Element("outdorTemp");
            var exhaustTempLowElement = defrostSubElement.Element("exhaustTempLow");
            var exhaustTempUpElement = defrostSubElement.Element("exhaustTempUp");
            var efficiencyElmenet = defrostSubElement.Element("efficiency");
            var defrostDelayElement = defrostSubElement.Element("defrostDelay");
            var defrostTimeElement = defrostSubElement.Element("defrostTime");
            var prmDefrostDelayWOPreheaterElement = defrostSubElement.Element("defrostDelayWOPreheater");
            var prmOutdorTempUpperLimitElement = defrostSubElement.Element("outdoorTempUpperLimit");

            // Each range parses min, max and val as doubles after turning commas into dots, so
            // min="-5,5" becomes -5.5. A value such as "1,000.5" turns into "1.000.5" and fails
            // with FormatException.
            customerSettings.OutdorTempLimit = new RangeSettingViewModel
            {
                Minimum = double.Parse(outdorTempElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(outdorTempElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(outdorTempElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };
            customerSettings.ExhaustTempLowLimit = new RangeSettingViewModel
            {
                Minimum = double.Parse(exhaustTempLowElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(exhaustTempLowElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(exhaustTempLowElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };
            customerSettings.ExhaustTempUpLimit = new RangeSettingViewModel
            {
                Minimum = double.Parse(exhaustTempUpElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(exhaustTempUpElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(exhaustTempUpElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };
            customerSettings.MinEfficiency = new RangeSettingViewModel
            {
                Minimum = double.Parse(efficiencyElmenet.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(efficiencyElmenet.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(efficiencyElmenet.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };
            customerSettings.MinTimeBeforeDefrost = new RangeSettingViewModel
            {
                Minimum = double.Parse(defrostDelayElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(defrostDelayElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(defrostDelayElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            // The explicit throw on a missing element sends control to the catch. The same catch
            // also takes a missing attribute or an unparsable number, so any problem inside this
            // element produces the fallback range instead of an error.
            try
            {
                if (prmDefrostDelayWOPreheaterElement == null){throw new Exception();}
                customerSettings.MinTimeBeforeDefrostWOPreheater = new RangeSettingViewModel
                {
                    Minimum = double.Parse(prmDefrostDelayWOPreheaterElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(prmDefrostDelayWOPreheaterElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(prmDefrostDelayWOPreheaterElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
                };
            }
            catch
            {
                // Fallback used when the element is absent or unreadable: range 1 to 90 with value
                // 1.
                customerSettings.MinTimeBeforeDefrostWOPreheater = new RangeSettingViewModel
                {
                    Minimum = 1,
                    Maximum = 90,
                    Value = 1
                };
            }

            // Same guarded pattern as the block above: an absent or malformed element falls
            // through to the fixed range in the catch.
            try
            {
                if (prmOutdorTempUpperLimitElement == null) { throw new Exception(); }

                customerSettings.OutdorTempUpperLimit = new RangeSettingViewModel
                {
                    Minimum = double.Parse(prmOutdorTempUpperLimitElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(prmOutdorTempUpperLimitElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(prmOutdorTempUpperLimitElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
                };
            }
            catch
            {
                // Fallback range 0 to 30 with value 10.
                customerSettings.OutdorTempUpperLimit = new RangeSettingViewModel
                {
                    Minimum = 0,
                    Maximum = 30,
                    Value = 10
                };
            }
            
            // This range is read after the two guarded blocks but has no fallback, so a missing
            // defrostTime element still fails here.
            customerSettings.MinDefrostTime = new RangeSettingViewModel
            {
                Minimum = double.Parse(defrostTimeElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(defrostTimeElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(defrostTimeElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };


            // The bypass section holds five ranges that also carry an isEnable flag. All five
            // elements and every one of their attributes are required.
            var bypassSubElement = customerElement.Element("bypass");

            var tminElement = bypassSubElement.Element("tmin");
            var tmaxElement = bypassSubElement.Element("tmax");
            var tminSummerElement = bypassSubElement.Element("tminsummer");
            var tmaxSummerElement = bypassSubElement.Element("tmaxsummer");
            var manualTimeoutElement = bypassSubElement.Element("manualTimeout");


            // Default is parsed from the same val attribute as Value, so right after loading, a
            // bypass range's default equals its stored value. bool.Parse accepts true or false in
            // any letter case and throws FormatException for anything else.
            customerSettings.Tmin = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(tminElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tminElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(tminElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(tminElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Default = double.Parse(tminElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            customerSettings.Tmax = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(tmaxElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tmaxElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(tmaxElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(tmaxElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Default = double.Parse(tmaxElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            customerSettings.TminSummer = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(tminSummerElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tminSummerElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(tminSummerElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(tminSummerElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Default = double.Parse(tminSummerElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            customerSettings.TmaxSummer = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(tmaxSummerElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tmaxSummerElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(tmaxSummerElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(tmaxSummerElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Default = double.Parse(tmaxSummerElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            customerSettings.ManualBypassTimeout = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(manualTimeoutElement.Attribute("isEnable").Value),
                Minimum = double.Parse(manualTimeoutElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(manualTimeoutElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(manualTimeoutElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Default = double.Parse(manualTimeoutElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
            };


            // Both demand elements sit directly under the root rather than inside a subsection,
            // and both are required. They are parsed the same way as the bypass ranges, with
            // Default taken from val.
            var setDemandElement = customerElement.Element("setDemand");
            var setDemandElementSummer = customerElement.Element("setDemandSummer");

            customerSettings.SetDemand = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(setDemandElement.Attribute("isEnable").Value),
                Minimum = double.Parse(setDemandElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(setDemandElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(setDemandElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Default = double.Parse(setDemandElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            customerSettings.SetDemandSummer = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(setDemandElementSummer.Attribute("isEnable").Value),
                Minimum = double.Parse(setDemandElementSummer.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(setDemandElementSummer.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(setDemandElementSummer.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Default = double.Parse(setDemandElementSummer.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };


            // The afterheater ranges carry isEnable but, unlike the bypass and demand ranges, get
            // no Default from the file.
            var afterHeaterElement = customerElement.Element("afterheater");

            var supplyAirTempElement = afterHeaterElement.Element("supplyAirTemp");
            var extractAirTempElement = afterHeaterElement.Element("extractAirTemp");
            var roomTempElement = afterHeaterElement.Element("roomTemp");

            customerSettings.SupplyAirTemp = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(supplyAirTempElement.Attribute("isEnable").Value),
                Minimum = double.Parse(supplyAirTempElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(supplyAirTempElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(supplyAirTempElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            customerSettings.ExtractAirTemp = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(extractAirTempElement.Attribute("isEnable").Value),
                Minimum = double.Parse(extractAirTempElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(extractAirTempElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(extractAirTempElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            customerSettings.RoomTemp = new RangeSettingViewModel
            {
                IsEnabled = bool.Parse(roomTempElement.Attribute("isEnable").Value),
                Minimum = double.Parse(roomTempElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(roomTempElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(roomTempElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };


            // Three accessory flags are read, each from isEnable on its own element under
            // accessories. The bypass element here is found under accessories, so it is a
            // different element from the bypass section read above.
            var accessoriesElement = customerElement.Element("accessories");

            customerSettings.IsServoflowInclude = bool.Parse(accessoriesElement.Element("servoflow").Attribute("isEnable").Value);
            customerSettings.IsPreheaterInclude = bool.Parse(accessoriesElement.Element("preheater").Attribute("isEnable").Value);
            customerSettings.IsBypassInclude = bool.Parse(accessoriesElement.Element("bypass").Attribute("isEnable").Value);


            // onReset and its type attribute are required whatever the type turns out to be.
            var resetParametersElement = customerElement.Element("onReset");

            customerSettings.TypeReset = int.Parse(resetParametersElement.Attribute("type").Value);

            // Only type 1 reads the reset parameters. Any other number, such as 0 or 2, skips the
            // whole block and leaves every prm field as constructed.
            if (customerSettings.TypeReset == 1)
            {
                var nodeOnResetprmFilterDefaulTime = resetParametersElement.Element("prmFilterDefaulTime");
                customerSettings.prmFilterDefaulTime = double.Parse(nodeOnResetprmFilterDefaulTime.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeOnResetWeek = resetParametersElement.Element("prmWeek");
                // For integer fields the comma-to-dot step changes nothing in a valid integer. An
                // input like "3,0" becomes "3.0", which int.Parse rejects with FormatException.
                customerSettings.prmWeek = int.Parse(nodeOnResetWeek.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeOnResetprmDayLightSavingTimeEnabled = resetParametersElement.Element("prmDayLightSavingTimeEnabled");
                // Boolean reset flags come from isEnable rather than val, unlike the numeric and
                // string entries around them.
                customerSettings.prmDayLightSavingTimeEnabled = bool.Parse(nodeOnResetprmDayLightSavingTimeEnabled.Attribute("isEnable").Value);

                var nodeOnResetprmDHCPEN = resetParametersElement.Element("prmDHCPEN");
                customerSettings.prmDHCPEN = bool.Parse(nodeOnResetprmDHCPEN.Attribute("isEnable").Value);

                var nodeOnResetprmCurrentIPAddress = resetParametersElement.Element("prmCurrentIPAddress");
                // The network address, mask, gateway and system name entries are kept as raw
                // strings, with no format check.
                customerSettings.prmCurrentIPAddress = nodeOnResetprmCurrentIPAddress.Attribute("val").Value;

                var nodeOnResetprmDefaultIPAddress = resetParametersElement.Element("prmDefaultIPAddress");
                customerSettings.prmDefaultIPAddress = nodeOnResetprmDefaultIPAddress.Attribute("val").Value;

                var nodeOnResetprmCurrentIPMask = resetParametersElement.Element("prmCurrentIPMask");
                customerSettings.prmCurrentIPMask = nodeOnResetprmCurrentIPMask.Attribute("val").Value;

                var nodeOnResetprmDefaultIPMask = resetParametersElement.Element("prmDefaultIPMask");
                customerSettings.prmDefaultIPMask = nodeOnResetprmDefaultIPMask.Attribute("val").Value;

                var nodeOnResetprmCurrentIPGateway = resetParametersElement.Element("prmCurrentIPGateway");
                customerSettings.prmCurrentIPGateway = nodeOnResetprmCurrentIPGateway.Attribute("val").Value;

                var nodeOnResetprmDefaultIPGateway = resetParametersElement.Element("prmDefaultIPGateway");
                customerSettings.prmDefaultIPGateway = nodeOnResetprmDefaultIPGateway.Attribute("val").Value;

                var nodeOnResetprmSystemName = resetParametersElement.Element("prmSystemName");
                customerSettings.prmSystemName = nodeOnResetprmSystemName.Attribute("val").Value;

                var nodeOnResetprmBypassTminval = resetParametersElement.Element("prmBypassTminval");
                customerSettings.prmBypassTminval = double.Parse(nodeOnResetprmBypassTminval.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeOnResetprmBypassTmaxval = resetParametersElement.Element("prmBypassTmaxval");
                customerSettings.prmBypassTmaxval = double.Parse(nodeOnResetprmBypassTmaxval.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeOnResetprmBypassTminvalSummer = resetParametersElement.Element("prmBypassTminvalSummer");
                customerSettings.prmBypassTminvalSummer = double.Parse(nodeOnResetprmBypassTminvalSummer.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeOnResetprmBypassTmaxvalSummer = resetParametersElement.Element("prmBypassTmaxvalSummer");
                customerSettings.prmBypassTmaxvalSummer = double.Parse(nodeOnResetprmBypassTmaxvalSummer.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeOnResetprmRamIdxBypassManualTimeout = resetParametersElement.Element("prmRamIdxBypassManualTimeout");
                customerSettings.prmRamIdxBypassManualTimeout = double.Parse(nodeOnResetprmRamIdxBypassManualTimeout.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeOnResetprmRomIdxRhSetPointval = resetParametersElement.Element("prmRomIdxRhSetPointval");
                customerSettings.prmRomIdxRhSetPointval = double.Parse(nodeOnResetprmRomIdxRhSetPointval.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                // This entry is optional: when it is missing the value is 55, while a present
                // element with a missing or bad val still throws.
                var nodeOnResetprmRomIdxRhSetPointvalSummer = resetParametersElement.Element("prmRomIdxRhSetPointvalSummer");

                if (nodeOnResetprmRomIdxRhSetPointvalSummer != null)
                {
                    customerSettings.prmRomIdxRhSetPointvalSummer = double.Parse(nodeOnResetprmRomIdxRhSetPointvalSummer.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    customerSettings.prmRomIdxRhSetPointvalSummer = 55;
                }

                var nodeprmPPM1Unit = resetParametersElement.Element("prmPPM1Unit");
                // The six ppm entries are parsed as uint, so a negative value throws
                // OverflowException and a decimal value throws FormatException.
                customerSettings.prmPPM1Unit = uint.Parse(nodeprmPPM1Unit.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmPPM2Unit = resetParametersElement.Element("prmPPM2Unit");
                customerSettings.prmPPM2Unit = uint.Parse(nodeprmPPM2Unit.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmPPM3Unit = resetParametersElement.Element("prmPPM3Unit");
                customerSettings.prmPPM3Unit = uint.Parse(nodeprmPPM3Unit.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmPPM1External = resetParametersElement.Element("prmPPM1External");
                customerSettings.prmPPM1External = uint.Parse(nodeprmPPM1External.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmPPM2External = resetParametersElement.Element("prmPPM2External");
                customerSettings.prmPPM2External = uint.Parse(nodeprmPPM2External.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmPPM3External = resetParametersElement.Element("prmPPM3External");
                customerSettings.prmPPM3External = uint.Parse(nodeprmPPM3External.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                // The two digital input override modes are plain integers with no range check
                // here.
                var nodeprmDI1OverrideUsingMode = resetParametersElement.Element("prmDI1OverrideUsingMode");
                customerSettings.prmDI1OverrideUsingMode = int.Parse(nodeprmDI1OverrideUsingMode.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmDI2OverrideUsingMode = resetParametersElement.Element("prmDI2OverrideUsingMode");
                customerSettings.prmDI2OverrideUsingMode = int.Parse(nodeprmDI2OverrideUsingMode.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmRomIdxAfterHeaterT2SetPoint = resetParametersElement.Element("prmRomIdxAfterHeaterT2SetPoint");
                // Three afterheater setpoint ranges follow, each requiring isEnable, min, max and
                // val. As with the afterheater section above, no Default is set.
                customerSettings.prmRomIdxAfterHeaterT2SetPoint = new RangeSettingViewModel()
                {
                    IsEnabled = bool.Parse(nodeprmRomIdxAfterHeaterT2SetPoint.Attribute("isEnable").Value),
                    Minimum = double.Parse(nodeprmRomIdxAfterHeaterT2SetPoint.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(nodeprmRomIdxAfterHeaterT2SetPoint.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(nodeprmRomIdxAfterHeaterT2SetPoint.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                };

                var nodeprmRomIdxAfterHeaterT3SetPoint = resetParametersElement.Element("prmRomIdxAfterHeaterT3SetPoint");
                customerSettings.prmRomIdxAfterHeaterT3SetPoint = new RangeSettingViewModel()
                {
                    IsEnabled = bool.Parse(nodeprmRomIdxAfterHeaterT3SetPoint.Attribute("isEnable").Value),
                    Minimum = double.Parse(nodeprmRomIdxAfterHeaterT3SetPoint.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(nodeprmRomIdxAfterHeaterT3SetPoint.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(nodeprmRomIdxAfterHeaterT3SetPoint.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                };

                var nodeprmRomIdxAfterHeaterT5SetPoint = resetParametersElement.Element("prmRomIdxAfterHeaterT5SetPoint");
                customerSettings.prmRomIdxAfterHeaterT5SetPoint = new RangeSettingViewModel()
                {
                    IsEnabled = bool.Parse(nodeprmRomIdxAfterHeaterT5SetPoint.Attribute("isEnable").Value),
                    Minimum = double.Parse(nodeprmRomIdxAfterHeaterT5SetPoint.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(nodeprmRomIdxAfterHeaterT5SetPoint.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(nodeprmRomIdxAfterHeaterT5SetPoint.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                }; 

                var prmNightModeEnableNode = resetParametersElement.Element("prmNightModeEnable");
                customerSettings.prmNightModeEnable = bool.Parse(prmNightModeEnableNode.Attribute("isEnable").Value);

                var prmNightModeStartNode = resetParametersElement.Element("prmNightModeStart");
                // Night mode start and end are stored as raw text, with no time parsing.
                customerSettings.prmNightModeStart = prmNightModeStartNode.Attribute("val").Value;

                var prmNightModeEndNode = resetParametersElement.Element("prmNightModeEnd");
                customerSettings.prmNightModeEnd = prmNightModeEndNode.Attribute("val").Value;

                var nodeprmDemandTempControllerPBand = resetParametersElement.Element("prmDemandTempControllerPBand");
                customerSettings.prmDemandTempControllerPBand = double.Parse(nodeprmDemandTempControllerPBand.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo);

                var nodeprmDemandTempControllerEnabl = resetParametersElement.Element("prmDemandTempControllerEnable");
                // Parsed without the comma replacement used elsewhere; a negative number throws
                // OverflowException.
                customerSettings.prmDemandTempControllerEnable = uint.Parse(nodeprmDemandTempControllerEnabl.Attribute("val").Value, NumberFormatInfo.InvariantInfo);

                // From here the fan step and fan speed entries are optional. A missing element
                // leaves the field untouched, while a present element still needs a parsable val.
                // The single temp variable is reused for each lookup.
                var temp = resetParametersElement.Element("prmFANStep0Setting");
                if (temp != null)
                {
                    customerSettings.prmFANStep0Setting = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmFANStep1Setting");
                if (temp != null)
                {
                    customerSettings.prmFANStep1Setting = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmFANStep2Setting");
                if (temp != null)
                {
                    customerSettings.prmFANStep2Setting = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmFANStep3Setting");
                if (temp != null)
                {
                    customerSettings.prmFANStep3Setting = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmFANStep4Setting");
                if (temp != null)
                {
                    customerSettings.prmFANStep4Setting = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }


                temp = resetParametersElement.Element("prmFanSpeedMinInDemand");
                if (temp != null)
                {
                    customerSettings.prmFanSpeedMinInDemand = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmAutoSetbackTo");
                if (temp != null)
                {
                    customerSettings.prmAutoSetbackTo = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }


                temp = resetParametersElement.Element("prmFanSpeedMaxInDemandRH");
                if (temp != null)
                {
                    customerSettings.prmFanSpeedMaxInDemandRH = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmFanSpeedMaxInDemandVOC");
                if (temp != null)
                {
                    customerSettings.prmFanSpeedMaxInDemandVOC = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmFanSpeedMaxInDemandCO2");
                if (temp != null)
                {
                    customerSettings.prmFanSpeedMaxInDemandCO2 = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                temp = resetParametersElement.Element("prmFanSpeedMaxInDemandTemp");
                if (temp != null)
                {
                    customerSettings.prmFanSpeedMaxInDemandTemp = uint.Parse(temp.Attribute("val").Value, NumberFormatInfo.InvariantInfo);
                }

                // Override 1 is optional. When present it is marked enabled, with Default equal to
                // its val; when absent the property keeps its constructed value.
                temp = resetParametersElement.Element("prmSupplyFanRpmSetPointUserdefinedoverride1");
                if (temp != null)
                {
                    customerSettings.prmSupplyFanRpmSetPointUserdefinedoverride1 = new RangeSettingViewModel
                    {
                        IsEnabled = true,
                        Minimum = double.Parse(temp.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                        Maximum = double.Parse(temp.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                        Value = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                        Default = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    };
                }


                // Unlike override 1, this element and the two extract overrides below are required
                // whenever type is 1. A missing one gives NullReferenceException on
                // temp.Attribute.
                temp = resetParametersElement.Element("prmSupplyFanRpmSetPointUserdefinedoverride2");
                customerSettings.prmSupplyFanRpmSetPointUserdefinedoverride2 = new RangeSettingViewModel
                {
                    IsEnabled = true,
                    Minimum = double.Parse(temp.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(temp.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Default = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                };

                temp = resetParametersElement.Element("prmExtractFanRpmSetPointUserdefinedoverride1");
                customerSettings.prmExtractFanRpmSetPointUserdefinedoverride1 = new RangeSettingViewModel
                {
                    IsEnabled = true,
                    Minimum = double.Parse(temp.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(temp.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Default = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                };

                temp = resetParametersElement.Element("prmExtractFanRpmSetPointUserdefinedoverride2");
                customerSettings.prmExtractFanRpmSetPointUserdefinedoverride2 = new RangeSettingViewModel
                {
                    IsEnabled = true,
                    Minimum = double.Parse(temp.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Maximum = double.Parse(temp.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Value = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                    Default = double.Parse(temp.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                };
            }


            // A new object is returned on each call; the document passed in is only read, never
            // changed.
            return customerSettings;
        }

        /// <summary>
        /// Reads a unit document into a new UnitSettings. A few entries near the top fall back to
        /// defaults through try/catch. The calibFlow, images, configFlow, flowImbalance and
        /// flowPresDrop sections are required. The rtdb section is optional and is handed to
        /// XmlRtdbHandler.
        /// </summary>
        public UnitSettings OpenUnitSettings(XDocument unitSettingsDoc)
        {
            var unitSettings = new UnitSettings();

            // This is the same root check as in the customer reader: an empty document or another
            // root name ends the call with DornezoException.
            if (unitSettingsDoc.Root == null || unitSettingsDoc.Root.Name != "unit")
            {
                throw new DornezoException("Unit settings xml file parse error, root element not correct.");
            }

            var uintElement = unitSettingsDoc.Root;

            // id and name are required, and id goes through int.Parse under the current culture.
            unitSettings.UnitId = int.Parse(uintElement.Attribute("id").Value);
            unitSettings.UnitName = uintElement.Attribute("name").Value;

            #region For DTE-50

			// A missing fullname attribute makes .Value throw NullReferenceException. The catch
			// then falls back to name, which was already read above, so FullUnitName equals name
			// whenever fullname is absent.
			try
            {
                unitSettings.FullUnitName = uintElement.Attribute("fullname").Value;
            }
            catch
            {
                unitSettings.FullUnitName = uintElement.Attribute("name").Value;
            }

            // Two outcomes differ here. A missing element or attribute reaches the catch and sets
            // false. A present but unparsable value such as "yes" fails TryParse without throwing
            // and leaves EnaPreheater at its constructed value.
            try
            {
                bool result;
                if (bool.TryParse(uintElement.Element("enapreheaterselect").Attribute("enable").Value, out result))
                {
                    unitSettings.EnaPreheater = result;
                }
            }
            catch
            {
                unitSettings.EnaPreheater = false;
            }

            // Same pattern for EnaFirePlace: a missing node gives false, and an unparsable value
            // leaves the property as constructed.
            try
            {
                bool result;
                if (bool.TryParse(uintElement.Element("enafireplaseselect").Attribute("enable").Value, out result))
                {
                    unitSettings.EnaFirePlace = result;
                }
            }
            catch
            {
                unitSettings.EnaFirePlace = false;
            }

            // A missing preheatertestlimit element or val attribute gives -1. A non-integer val
            // leaves PreheaterLimit as constructed, as with the flags above.
            try
            {
                int result;
                if (int.TryParse(uintElement.Element("preheatertestlimit").Attribute("val").Value, out result))
                {
                    unitSettings.PreheaterLimit = result;
                }
            }
            catch
            {
                unitSettings.PreheaterLimit = -1;
            }

            #endregion

            // Required: a missing calibFlow element gives NullReferenceException, and both low and
            // high go through int.Parse.
            var calibFlowElement = uintElement.Element("calibFlow");

            unitSettings.CalibFlowLow = int.Parse(calibFlowElement.Attribute("low").Value);
            unitSettings.CalibFlowHigh = int.Parse(calibFlowElement.Attribute("high").Value);

            var imagesElement = uintElement.Element("images");

            // Each of the four image elements must exist with a path attribute. They are looked up
            // by name, so document order does not matter.
            unitSettings.SwitchALeftPath = imagesElement.Element("aLeft").Attribute("path").Value;
            unitSettings.SwitchARightPath = imagesElement.Element("aRight").Attribute("path").Value;
            unitSettings.SwitchBLeftPath = imagesElement.Element("bLeft").Attribute("path").Value;
            unitSettings.SwitchBRightPath = imagesElement.Element("bRight").Attribute("path").Value;

            var configFlowElement = uintElement.Element("configFlow");

            // The Row is built positionally from min, max and val. Each is parsed as an integer,
            // so a value like "10.5" throws FormatException.
            unitSettings.ConfigarationFlowTable = new Row(int.Parse(configFlowElement.Attribute("min").Value),
                int.Parse(configFlowElement.Attribute("max").Value),
                int.Parse(configFlowElement.Attribute("val").Value));

            var flowImbalanceElement = uintElement.Element("flowImbalance");

            // flowImbalance is required and is parsed like the customer ranges, accepting comma or
            // dot, with no isEnable and no Default.
            unitSettings.SupplyFlowImbalance = new RangeSettingViewModel
            {
                Minimum = double.Parse(flowImbalanceElement.Attribute("min").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Maximum = double.Parse(flowImbalanceElement.Attribute("max").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                Value = double.Parse(flowImbalanceElement.Attribute("val").Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)
            };

            // A missing flowPresDrop element gives NullReferenceException. An element with no row
            // children gives a table with no rows.
            var flowPresDropElements = uintElement.Element("flowPresDrop").Elements("row");

            var rows = new List<FlowPresDropTableRow>();

            // NewCalibration starts false and is only ever set to true inside the loop. So a
            // single row in the second shape marks the whole unit, even if other rows use fan1 and
            // fan2.
            unitSettings.NewCalibration = false;

            foreach (var rowElement in flowPresDropElements)
            {
                var flowAttribute = rowElement.Attribute("flow");

                // A row without a flow attribute is skipped silently rather than rejected.
                if (flowAttribute == null) continue;

                var fan1Attribute = rowElement.Attribute("fan1");
                var fan2Attribute = rowElement.Attribute("fan2");

                // First shape: fan1 and fan2 are both present. For example, flow="120" fan1="35,5"
                // fan2="40" gives a row of 120, 35.5 and 40.
                if (fan1Attribute != null && fan2Attribute != null)
                {
                    rows.Add(new FlowPresDropTableRow(int.Parse(flowAttribute.Value),
                        double.Parse(fan1Attribute.Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                        double.Parse(fan2Attribute.Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)));  
                }
                else
                {
                    // Second shape: the ExtractAir value is passed in the position fan1 takes
                    // above, and the SupplyAir value in the position of fan2. A row with flow but
                    // neither complete pair, for instance only fan1, is dropped.
                    var suppplyAitAttribite = rowElement.Attribute("ExtractAir");
                    var extractAirAttribite = rowElement.Attribute("SupplyAir");

                    if (suppplyAitAttribite != null && extractAirAttribite != null)
                    {
                        rows.Add(new FlowPresDropTableRow(int.Parse(flowAttribute.Value),
                            double.Parse(suppplyAitAttribite.Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo),
                            double.Parse(extractAirAttribite.Value.Replace(',', '.'), NumberFormatInfo.InvariantInfo)));  
                        unitSettings.NewCalibration = true;
                    }
                }
            }

            // The list becomes an array in document order and is wrapped in a new table; no
            // sorting happens here.
            unitSettings.SystemFlowPressureDropTable = new SystemFlowPressureDropTable(rows.ToArray());


            var rtdbElement = uintElement.Element("rtdb");

            // rtdb is optional. When it is absent, the rtdb property stays as constructed; when
            // present, the whole element is passed to a new XmlRtdbHandler.
            if (rtdbElement != null)
            {
                var rtdbHandler = new XmlRtdbHandler();
                unitSettings.rtdb = rtdbHandler.ImportFromSetting(rtdbElement);
            }

            // Every successfully read row and setting is already on this new object; nothing
            // refers back to the document.
            return unitSettings;
        }
    }
}
