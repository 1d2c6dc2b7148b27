/*
 * Converts two settings models to and from XML trees: a unit model rooted at "unit" and a customer
 * model rooted at "customer". The two Create methods build an XDocument from a model. The two Open
 * methods check the root name, then walk fixed element and attribute names to fill a fresh model.
 * No state is kept between calls, so the methods can be called in any order. Readers parse
 * decimals culture-independently after turning commas into dots, and they mostly let missing or
 * malformed data surface as ordinary .NET exceptions.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core.Exceptions;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// Handles xml documents reading and writing for unit settings and customer system settings.
    /// </summary>
    public class XmlSettingsHandler
    {
        /// <summary>
        /// Creates the unit settings xml document.
        /// </summary>
        /// <param name="unitSettings">The settings container.</param>
        public XDocument CreateUnitSettings(UnitSettings unitSettings)
        {
            // Builds the tree top-down and attaches each child before the next one. XAttribute
            // turns each value into text, so numbers are written in invariant form and can be read
            // back with CultureInfo.InvariantCulture. It writes id, name, the four image paths,
            // configFlow and the flow/pressure-drop rows.
            var root = new XElement("unit");
            root.Add(new XAttribute("id", unitSettings.UnitId));
            root.Add(new XAttribute("name", unitSettings.UnitName));
            // The four image elements are appended in the order bLeft, bRight, aLeft, aRight.
            // OpenUnitSettings looks each one up by name, so their order in the file does not
            // affect reading.
            var imagesElement = new XElement("images");
            var bLeftElement = new XElement("bLeft");
            var bRightElement = new XElement("bRight");
            var aLeftElement = new XElement("aLeft");
            var aRightElement = new XElement("aRight");
            bLeftElement.Add(new XAttribute("path", unitSettings.SwitchBLeftPath));
            bRightElement.Add(new XAttribute("path", unitSettings.SwitchBRightPath));
            aLeftElement.Add(new XAttribute("path", unitSettings.SwitchALeftPath));
            aRightElement.Add(new XAttribute("path", unitSettings.SwitchARightPath));
            imagesElement.Add(bLeftElement);
            imagesElement.Add(bRightElement);
            imagesElement.Add(aLeftElement);
            imagesElement.Add(aRightElement);
            root.Add(imagesElement);
            var flowElement = new XElement("configFlow");
            // Attributes are written as min, max, val, the same order that OpenUnitSettings passes
            // to the Row constructor. Keep these names in step with the reader so the three
            // numbers do not swap places.
            flowElement.Add(new XAttribute("min", unitSettings.ConfigarationFlowTable.Min));
            flowElement.Add(new XAttribute("max", unitSettings.ConfigarationFlowTable.Max));
            flowElement.Add(new XAttribute("val", unitSettings.ConfigarationFlowTable.Val));
            root.Add(flowElement);

            // Adds one row element per entry in RawTableData, in enumeration order. An empty table
            // still produces an empty flowPresDrop element, which reads back as a table with zero
            // rows.
            var tableElement = new XElement("flowPresDrop");
            foreach (var row in unitSettings.SystemFlowPressureDropTable.RawTableData)
            {
                var rowElement = new XElement("row");
                // For each fan only the Pressure value is stored. The reader later passes flow,
                // fan1 and fan2 positionally to the FlowPresDropTableRow constructor, so this
                // attribute order matches its argument order.
                rowElement.Add(new XAttribute("flow", row.Flow));
                rowElement.Add(new XAttribute("fan1", row.Fan1.Pressure));
                rowElement.Add(new XAttribute("fan2", row.Fan2.Pressure));
                tableElement.Add(rowElement);
            }
            root.Add(tableElement);
            // AddFirst on a new, empty XDocument makes the root element the document's only node.
            // No XDeclaration object is set here.
            XDocument unitSettingsDoc = new XDocument();
            unitSettingsDoc.AddFirst(root);
            return unitSettingsDoc;
        }

        /// <summary>
        /// Reads the unit settings from xml.
        /// </summary>
        /// <param name="unitSettingsDoc">The XML document.</param>
        public UnitSettings OpenUnitSettings(XDocument unitSettingsDoc)
        {
            // Fills a new UnitSettings from the document in a fixed sequence. If any step throws,
            // the exception leaves the method and the partly filled object is dropped, so callers
            // never get back half-read settings.
            var unitSettings = new UnitSettings();
            // The XName comparison includes the namespace. A root named "unit" in a default
            // namespace fails this check just like a wrong name, and a document with no root also
            // ends in DornezoException.
            if (unitSettingsDoc.Root == null || unitSettingsDoc.Root.Name != "unit")
            {
                throw new DornezoException("Unit settings xml file parse error, root element not correct.");
            }

            XElement root = unitSettingsDoc.Root;
            // Required attributes and elements are dereferenced directly. A missing one surfaces
            // as a NullReferenceException, and a malformed number as a FormatException, not as
            // DornezoException.
            unitSettings.UnitId = int.Parse(root.Attribute("id").Value);
            unitSettings.UnitName = root.Attribute("name").Value;
            // fullname is optional. When it is absent, Attribute returns null and reading Value
            // throws, which is caught here so that FullUnitName takes the short name instead.
            // Because any exception is caught, no error from this one read can escape.
            try
            {
                unitSettings.FullUnitName = root.Attribute("fullname").Value;
            }
            catch (Exception)
            {
                unitSettings.FullUnitName = root.Attribute("name").Value;
            }

            // calibFlow must exist and carry integer low and high attributes. Values such as
            // "12.0" or "1,5" fail int.Parse, because integers get no comma replacement or culture
            // handling here.
            XElement calibFlowElement = root.Element("calibFlow");
            unitSettings.CalibFlowLow = int.Parse(calibFlowElement.Attribute("low").Value);
            unitSettings.CalibFlowHigh = int.Parse(calibFlowElement.Attribute("high").Value);

            // Each image element is found by name, whatever its position, and the path text is
            // copied as is, without checking that the file exists.
            XElement imagesElement = root.Element("images");
            unitSettings.SwitchALeftPath = imagesElement.Element("aLeft").Attribute("path").Value;
            unitSettings.SwitchARightPath = imagesElement.Element("aRight").Attribute("path").Value;
            unitSettings.SwitchBLeftPath = imagesElement.Element("bLeft").Attribute("path").Value;
            unitSettings.SwitchBRightPath = imagesElement.Element("bRight").Attribute("path").Value;

            XElement flowElement = root.Element("configFlow");
            unitSettings.ConfigarationFlowTable = new Row(
                int.Parse(flowElement.Attribute("min").Value),
                int.Parse(flowElement.Attribute("max").Value),
                int.Parse(flowElement.Attribute("val").Value));

            // These decimals accept either separator. For example, "1,5" becomes "1.5", which
            // parses to 1.5 under the invariant culture. A value that already has both, such as
            // "1,234.5", becomes "1.234.5" and throws FormatException.
            XElement imbalanceElement = root.Element("flowImbalance");
            unitSettings.SupplyFlowImbalance = new RangeSettingViewModel()
            {
                Minimum = double.Parse(imbalanceElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(imbalanceElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(imbalanceElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
            };

            // Elements() returns a lazy query, so the fallback loop below enumerates the same row
            // elements again from the start instead of carrying on where the first loop stopped.
            IEnumerable<XElement> tableRows = root.Element("flowPresDrop").Elements("row");
            var tableRowsList = new List<FlowPresDropTableRow>();

            // NewCalibration stays false when every row parses with the fan1/fan2 attribute names.
            // It is set to true only after the fallback names were used.
            unitSettings.NewCalibration = false;
            try
            {
                // First attempt: rows written by CreateUnitSettings, with flow, fan1 and fan2
                // attributes. The first row that lacks one of these, or holds a bad number, throws
                // and sends control to the fallback.
                foreach (XElement rowEl in tableRows)
                {
                    tableRowsList.Add(
                        new FlowPresDropTableRow(
                            int.Parse(rowEl.Attribute("flow").Value),
                            double.Parse(rowEl.Attribute("fan1").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                            double.Parse(rowEl.Attribute("fan2").Value.Replace(',', '.'), CultureInfo.InvariantCulture)));
                }
            }
            catch (Exception)
            {
                // Fallback format: ExtractAir takes the second constructor argument (where fan1
                // went) and SupplyAir the third. If this loop also throws, the exception
                // propagates, NewCalibration is never set to true, and nothing is returned.
                foreach (XElement rowEl in tableRows)
                {
                    tableRowsList.Add(
                        new FlowPresDropTableRow(
                            int.Parse(rowEl.Attribute("flow").Value),
                            double.Parse(rowEl.Attribute("ExtractAir").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                            double.Parse(rowEl.Attribute("SupplyAir").Value.Replace(',', '.'), CultureInfo.InvariantCulture)));
                }
                unitSettings.NewCalibration = true;
            }

            // Rows are passed as an array in document order. No sorting by flow or duplicate check
            // happens here.
            unitSettings.SystemFlowPressureDropTable = new SystemFlowPressureDropTable(tableRowsList.ToArray());
            return unitSettings;
        }

        /// <summary>
        /// Creates the customer system settings xml document.
        /// </summary>
        /// <param name="customerSettings">The settings container.</param>
        public XDocument CreateCustomerSystemSettings(CustomerSettings customerSettings)
        {
            // Builds a customer document holding id, name, the three-level setpoints table and the
            // per-isolation house parameters. Values become text through XAttribute, so enum
            // members are written by name and numbers in invariant form.
            var root = new XElement("customer");
            root.Add(new XAttribute("id", customerSettings.CustomerId));
            root.Add(new XAttribute("name", customerSettings.CustomerName));
            var housesElement = new XElement("house");
            // Writes one isolation element per dictionary entry. The key is written as its enum
            // name, which Enum.Parse in OpenCustomerSystemSettings maps back to the same member.
            // An empty dictionary produces an empty house element.
            foreach (var isolationPair in customerSettings.HousesSettings)
            {
                var isolationEl = new XElement("isolation");
                isolationEl.Add(new XAttribute("kinde", isolationPair.Key));
                isolationEl.Add(new XAttribute("spRatio", isolationPair.Value.SpeedRatio));
                isolationEl.Add(new XAttribute("autoSetback", isolationPair.Value.AutoSetback));
                isolationEl.Add(new XAttribute("dutyCycle", isolationPair.Value.DutyCycle));
                housesElement.Add(isolationEl);
            }
            // Each setpoint element carries its level in the sensibility attribute and two sensor
            // children, Co2 first and Voc second. The reader routes each sensor by its vocType
            // value rather than its position, so the vocType stored in the model decides which
            // slot it fills on reload.
            var setpointsElement = new XElement("setpoints");
            var highSetpoint = new XElement("setpoint");
            highSetpoint.Add(new XAttribute("sensibility", customerSettings.SetpointsTable.High.SetPointKind));
            var highSensor = new XElement("sensor");
            highSensor.Add(new XAttribute("vocType", customerSettings.SetpointsTable.High.Co2.PoluttionSensor));
            highSensor.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.High.Co2.Ppm1));
            highSensor.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.High.Co2.Ppm2));
            highSensor.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.High.Co2.Ppm3));
            highSetpoint.Add(highSensor);
            var highSensor2 = new XElement("sensor");
            highSensor2.Add(new XAttribute("vocType", customerSettings.SetpointsTable.High.Voc.PoluttionSensor));
            highSensor2.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.High.Voc.Ppm1));
            highSensor2.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.High.Voc.Ppm2));
            highSensor2.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.High.Voc.Ppm3));
            highSetpoint.Add(highSensor2);
            setpointsElement.Add(highSetpoint);
            // The Medium level uses the same layout as High. Some variable names here say "high",
            // but every value in this block comes from SetpointsTable.Medium.
            var medSetpoint = new XElement("setpoint");
            medSetpoint.Add(new XAttribute("sensibility", customerSettings.SetpointsTable.Medium.SetPointKind));
            var highSensor3 = new XElement("sensor");
            highSensor3.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Medium.Co2.PoluttionSensor));
            highSensor3.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Medium.Co2.Ppm1));
            highSensor3.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Medium.Co2.Ppm2));
            highSensor3.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Medium.Co2.Ppm3));
            medSetpoint.Add(highSensor3);
            var MedSensor2 = new XElement("sensor");
            MedSensor2.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Medium.Voc.PoluttionSensor));
            MedSensor2.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Medium.Voc.Ppm1));
            MedSensor2.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Medium.Voc.Ppm2));
            MedSensor2.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Medium.Voc.Ppm3));
            medSetpoint.Add(MedSensor2);
            setpointsElement.Add(medSetpoint);
            // The Low level closes the table. Together with High and Medium it gives the reader
            // three setpoint elements, one per VocSetPointKind member that it handles.
            var lowSetpoint = new XElement("setpoint");
            lowSetpoint.Add(new XAttribute("sensibility", customerSettings.SetpointsTable.Low.SetPointKind));
            var lowSensor = new XElement("sensor");
            lowSensor.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Low.Co2.PoluttionSensor));
            lowSensor.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Low.Co2.Ppm1));
            lowSensor.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Low.Co2.Ppm2));
            lowSensor.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Low.Co2.Ppm3));
            lowSetpoint.Add(lowSensor);
            var lowSensor2 = new XElement("sensor");
            lowSensor2.Add(new XAttribute("vocType", customerSettings.SetpointsTable.Low.Voc.PoluttionSensor));
            lowSensor2.Add(new XAttribute("ppm1", customerSettings.SetpointsTable.Low.Voc.Ppm1));
            lowSensor2.Add(new XAttribute("ppm2", customerSettings.SetpointsTable.Low.Voc.Ppm2));
            lowSensor2.Add(new XAttribute("ppm3", customerSettings.SetpointsTable.Low.Voc.Ppm3));
            lowSetpoint.Add(lowSensor2);
            setpointsElement.Add(lowSetpoint);
            // setpoints is appended before house. Both are looked up by name when read, so this
            // order is for file layout only.
            root.Add(setpointsElement);
            root.Add(housesElement);
            XDocument customerSystemSettings = new XDocument();
            customerSystemSettings.AddFirst(root);
            return customerSystemSettings;
        }

        /// <summary>
        /// Reads from xml to fill out the customer settings model.
        /// </summary>
        /// <param name="customerSystemSettingsDoc">The XML document.</param>
        public CustomerSettings OpenCustomerSystemSettings(XDocument customerSystemSettingsDoc)
        {
            // Reads the customer document section by section: header, house, setpoints, defrost,
            // bypass, demand, afterheater, accessories, reset. Every section except the reset
            // block behind TypeReset is required. A missing element or attribute throws, and the
            // partly built object is dropped.
            var customerSettings = new CustomerSettings();
            if (customerSystemSettingsDoc.Root == null || customerSystemSettingsDoc.Root.Name != "customer")
            {
                throw new DornezoException("Customer settings xml file parse error, root element not correct.");
            }
            XElement root = customerSystemSettingsDoc.Root;
            customerSettings.CustomerId = int.Parse(root.Attribute("id").Value);
            customerSettings.CustomerName = root.Attribute("name").Value;
            //house
            var houseSettings = new Dictionary<IsolationOfHouseKind, IsolationHouseParameters>();
            // Each isolation element becomes one dictionary entry. Enum.Parse is case-sensitive
            // and throws ArgumentException on an unknown name. A repeated kinde value makes
            // Dictionary.Add throw. byte.Parse accepts only 0 to 255, so "300" throws
            // OverflowException.
            foreach (var houseElement in root.Element("house").Elements("isolation"))
            {
                houseSettings.Add(
                    (IsolationOfHouseKind)Enum.Parse(typeof(IsolationOfHouseKind), houseElement.Attribute("kinde").Value),
                    new IsolationHouseParameters
                    {
                        AutoSetback = byte.Parse(houseElement.Attribute("autoSetback").Value),
                        DutyCycle = byte.Parse(houseElement.Attribute("dutyCycle").Value),
                        SpeedRatio = byte.Parse(houseElement.Attribute("spRatio").Value)
                    });
            }
            // The dictionary is assigned only after the loop finishes, so a failure partway
            // through leaves HousesSettings untouched.
            customerSettings.HousesSettings = houseSettings;
            //setpoints
            IEnumerable<XElement> setpoints = root.Element("setpoints").Elements("setpoint");
            // The Table is filled by each element's sensibility value rather than its position.
            // Levels that never appear keep whatever value a new Table gives them.
            var table = new Table();
            foreach (XElement setpointEl in setpoints)
            {
                IEnumerable<XElement> sensors = setpointEl.Elements("sensor");
                var settingType = (VocSetPointKind)Enum.Parse(typeof(VocSetPointKind), setpointEl.Attribute("sensibility").Value);
                // A new column is created for each setpoint element, so sensor values from one
                // level never carry over into the next.
                var setpointCollumn = new Table.Collumn();
                foreach (XElement sensor in sensors)
                {
                    var sensorType = (PoluttionSensorKinde)Enum.Parse(typeof(PoluttionSensorKinde), sensor.Attribute("vocType").Value);
                    // The ppm values are unsigned. A negative value such as "-5" throws
                    // OverflowException, and a decimal such as "400.5" throws FormatException.
                    uint setpoint1 = uint.Parse(sensor.Attribute("ppm1").Value);
                    uint setpoint2 = uint.Parse(sensor.Attribute("ppm2").Value);
                    uint setpoint3 = uint.Parse(sensor.Attribute("ppm3").Value);
                    // SetPointKind is assigned inside the sensor loop. A setpoint element with no
                    // sensor children therefore keeps the column's default kind, yet the column is
                    // still stored under settingType below.
                    setpointCollumn.SetPointKind = settingType;
                    // Only VOC and CO2 sensors are kept. A sensor of any other parsed kind is
                    // silently skipped, and a second sensor of the same kind in one setpoint
                    // overwrites the first.
                    switch (sensorType)
                    {
                        case PoluttionSensorKinde.VOC:
                            setpointCollumn.Voc.PoluttionSensor = sensorType;
                            setpointCollumn.Voc.Ppm1 = setpoint1;
                            setpointCollumn.Voc.Ppm2 = setpoint2;
                            setpointCollumn.Voc.Ppm3 = setpoint3;
                            break;
                        case PoluttionSensorKinde.CO2:
                            setpointCollumn.Co2.PoluttionSensor = sensorType;
                            setpointCollumn.Co2.Ppm1 = setpoint1;
                            setpointCollumn.Co2.Ppm2 = setpoint2;
                            setpointCollumn.Co2.Ppm3 = setpoint3;
                            break;
                    }
                }
                // If two setpoint elements share a sensibility, the later one replaces the
                // earlier. Sensibility values other than Low, Medium and High are parsed but never
                // stored.
                switch (settingType)
                {
                    case VocSetPointKind.Low:
                        table.Low = setpointCollumn;
                        break;
                    case VocSetPointKind.Medium:
                        table.Medium = setpointCollumn;
                        break;
                    case VocSetPointKind.High:
                        table.High = setpointCollumn;
                        break;
                }
            }
            customerSettings.SetpointsTable = table;

            // The defrost section and all six of its children must be present. Each child supplies
            // min, max and val only, with no isEnable flag, and Default is not set for these
            // settings.
            XElement defrostElement = root.Element("defrost");
            var outdorTempElement = defrostElement.Element("outdorTemp");
            var exhaustTempLowEl = defrostElement.Element("exhaustTempLow");
            var exhaustTempUpEl = defrostElement.Element("exhaustTempUp");
            var efficiencyEl = defrostElement.Element("efficiency");
            var defrostDelayEl = defrostElement.Element("defrostDelay");
            var defrostTimeEl = defrostElement.Element("defrostTime");
            // Minimum, Maximum and Value are copied without checking that Value lies within the
            // range or that Minimum is not greater than Maximum.
            customerSettings.OutdorTempLimit = new RangeSettingViewModel()
            {
                Minimum = double.Parse(outdorTempElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(outdorTempElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(outdorTempElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.ExhaustTempLowLimit = new RangeSettingViewModel()
            {
                Minimum = double.Parse(exhaustTempLowEl.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(exhaustTempLowEl.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(exhaustTempLowEl.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.ExhaustTempUpLimit = new RangeSettingViewModel()
            {
                Minimum = double.Parse(exhaustTempUpEl.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(exhaustTempUpEl.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(exhaustTempUpEl.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.MinEfficiency = new RangeSettingViewModel()
            {
                Minimum = double.Parse(efficiencyEl.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(efficiencyEl.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(efficiencyEl.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.MinTimeBeforeDefrost = new RangeSettingViewModel()
            {
                Minimum = double.Parse(defrostDelayEl.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(defrostDelayEl.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(defrostDelayEl.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.MinDefrostTime = new RangeSettingViewModel()
            {
                Minimum = double.Parse(defrostTimeEl.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(defrostTimeEl.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(defrostTimeEl.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
                //bypass
            XElement bpSettingsElement = root.Element("bypass");
            // Every bypass child also needs an isEnable attribute. bool.Parse accepts "true" or
            // "false" in any letter case and with surrounding whitespace, but throws
            // FormatException on "1" or "yes".
            var tminElement = bpSettingsElement.Element("tmin");
            var tmaxElement = bpSettingsElement.Element("tmax");
            var tminSummerElement = bpSettingsElement.Element("tminsummer");
            var tmaxSummerElement = bpSettingsElement.Element("tmaxsummer");
            var manualTimeoutElement = bpSettingsElement.Element("manualTimeout");
            // Default is parsed from the same val attribute as Value, so the loaded value becomes
            // the starting default. For example, val="21,5" gives Value 21.5 and Default 21.5.
            customerSettings.Tmin = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(tminElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tminElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(tminElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(tminElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Default = double.Parse(tminElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.Tmax = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(tmaxElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tmaxElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(tmaxElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(tmaxElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Default = double.Parse(tmaxElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.TminSummer = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(tminSummerElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tminSummerElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(tminSummerElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(tminSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Default = double.Parse(tminSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.TmaxSummer = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(tmaxSummerElement.Attribute("isEnable").Value),
                Minimum = double.Parse(tmaxSummerElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(tmaxSummerElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(tmaxSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Default = double.Parse(tmaxSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.ManualBypassTimeout = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(manualTimeoutElement.Attribute("isEnable").Value),
                Minimum = double.Parse(manualTimeoutElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(manualTimeoutElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(manualTimeoutElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Default = double.Parse(manualTimeoutElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            //set demnad
            var setDemandElement = root.Element("setDemand");
            // setDemand and setDemandSummer are direct children of the root, not of a section
            // element. They follow the same five-field pattern as the bypass settings, including
            // Default taken from val.
            var setDemandSummerElement = root.Element("setDemandSummer");
            customerSettings.SetDemand = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(setDemandElement.Attribute("isEnable").Value),
                Minimum = double.Parse(setDemandElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(setDemandElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(setDemandElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Default = double.Parse(setDemandElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            customerSettings.SetDemandSummer = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(setDemandSummerElement.Attribute("isEnable").Value),
                Minimum = double.Parse(setDemandSummerElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(setDemandSummerElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(setDemandSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Default = double.Parse(setDemandSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
            //after heater
            XElement afterheaterSettings = root.Element("afterheater");
            // The afterheater temperatures read isEnable, min, max and val. Unlike the bypass and
            // demand settings, they do not set Default.
            var supplyAirTempElement = afterheaterSettings.Element("supplyAirTemp");
            customerSettings.SupplyAirTemp = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(supplyAirTempElement.Attribute("isEnable").Value),
                Minimum = double.Parse(supplyAirTempElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(supplyAirTempElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(supplyAirTempElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
            };
            var extractAirTempElement = afterheaterSettings.Element("extractAirTemp");
            customerSettings.ExtractAirTemp = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(extractAirTempElement.Attribute("isEnable").Value),
                Minimum = double.Parse(extractAirTempElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(extractAirTempElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(extractAirTempElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
            };
            var roomTempElement = afterheaterSettings.Element("roomTemp");
            customerSettings.RoomTemp = new RangeSettingViewModel()
            {
                IsEnabled = bool.Parse(roomTempElement.Attribute("isEnable").Value),
                Minimum = double.Parse(roomTempElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Maximum = double.Parse(roomTempElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                Value = double.Parse(roomTempElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
            };
            //accessories
            var accesoriesElement = root.Element("accessories");
            // Each accessory is a child element that carries only an isEnable flag. All three
            // children must exist under accessories, or reading Value on a null element throws.
            customerSettings.IsServoflowInclude = bool.Parse(accesoriesElement.Element("servoflow").Attribute("isEnable").Value);
            customerSettings.IsPreheaterInclude = bool.Parse(accesoriesElement.Element("preheater").Attribute("isEnable").Value);
            customerSettings.IsBypassInclude = bool.Parse(accesoriesElement.Element("bypass").Attribute("isEnable").Value);
            //reset
            XElement onResetElement = root.Element("onReset");
            // The reset type is a required integer. Only the value 1 reads the block below. Any
            // other value, such as 0 or 2, skips it and leaves every prm field as the new
            // CustomerSettings initialised it.
            customerSettings.TypeReset = int.Parse(onResetElement.Attribute("type").Value);
            if (customerSettings.TypeReset == 1)
            {
                var prmFilterDefaulTimeElement = onResetElement.Element("prmFilterDefaulTime");
                // In this block each child element holds its value in a val attribute, except for
                // the flags, which use isEnable. Decimals get the same comma-to-dot handling as
                // elsewhere.
                customerSettings.prmFilterDefaulTime = double.Parse(prmFilterDefaulTimeElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmWeekElement = onResetElement.Element("prmWeek");
                // The week value goes through the same comma replacement as the decimals before
                // int.Parse under the invariant culture, so it must still be a whole number such
                // as "2".
                customerSettings.prmWeek = int.Parse(prmWeekElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmDayLightSavingTimeEnabledElement = onResetElement.Element("prmDayLightSavingTimeEnabled");
                customerSettings.prmDayLightSavingTimeEnabled = bool.Parse(prmDayLightSavingTimeEnabledElement.Attribute("isEnable").Value);
                var prmDHCPENElement = onResetElement.Element("prmDHCPEN");
                customerSettings.prmDHCPEN = bool.Parse(prmDHCPENElement.Attribute("isEnable").Value);
                var prmCurrentIPAddressElement = onResetElement.Element("prmCurrentIPAddress");
                // Network address, mask and gateway values, both current and default, are kept as
                // raw strings with no parsing or format check.
                customerSettings.prmCurrentIPAddress = prmCurrentIPAddressElement.Attribute("val").Value;
                var prmDefaultIPAddressElement = onResetElement.Element("prmDefaultIPAddress");
                customerSettings.prmDefaultIPAddress = prmDefaultIPAddressElement.Attribute("val").Value;
                var prmCurrentIPMaskElement = onResetElement.Element("prmCurrentIPMask");
                customerSettings.prmCurrentIPMask = prmCurrentIPMaskElement.Attribute("val").Value;
                var prmDefaultIPMaskElement = onResetElement.Element("prmDefaultIPMask");
                customerSettings.prmDefaultIPMask = prmDefaultIPMaskElement.Attribute("val").Value;
                var prmCurrentIPGatewayElement = onResetElement.Element("prmCurrentIPGateway");
                customerSettings.prmCurrentIPGateway = prmCurrentIPGatewayElement.Attribute("val").Value;
                var prmDefaultIPGatewayElement = onResetElement.Element("prmDefaultIPGateway");
                customerSettings.prmDefaultIPGateway = prmDefaultIPGatewayElement.Attribute("val").Value;
                var prmSystemNameElement = onResetElement.Element("prmSystemName");
                customerSettings.prmSystemName = prmSystemNameElement.Attribute("val").Value;
                var prmBypassTminvalElement = onResetElement.Element("prmBypassTminval");
                // The bypass reset values are plain numbers, not ranges, unlike the Tmin, Tmax and
                // summer settings read earlier from the bypass section.
                customerSettings.prmBypassTminval = double.Parse(prmBypassTminvalElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmBypassTmaxvalElement = onResetElement.Element("prmBypassTmaxval");
                customerSettings.prmBypassTmaxval = double.Parse(prmBypassTmaxvalElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmBypassTminvalSummerElement = onResetElement.Element("prmBypassTminvalSummer");
                customerSettings.prmBypassTminvalSummer = double.Parse(prmBypassTminvalSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmBypassTmaxvalSummerElement = onResetElement.Element("prmBypassTmaxvalSummer");
                customerSettings.prmBypassTmaxvalSummer = double.Parse(prmBypassTmaxvalSummerElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmRamIdxBypassManualTimeoutElement = onResetElement.Element("prmRamIdxBypassManualTimeout");
                customerSettings.prmRamIdxBypassManualTimeout = double.Parse(prmRamIdxBypassManualTimeoutElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmRomIdxRhSetPointvalElement = onResetElement.Element("prmRomIdxRhSetPointval");
                customerSettings.prmRomIdxRhSetPointval = double.Parse(prmRomIdxRhSetPointvalElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                // The unit and external PPM reset values are stored as doubles, whereas the
                // setpoint table parses its ppm values as unsigned integers.
                var prmPPM1UnitElement = onResetElement.Element("prmPPM1Unit");
                customerSettings.prmPPM1Unit = double.Parse(prmPPM1UnitElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmPPM2UnitElement = onResetElement.Element("prmPPM2Unit");
                customerSettings.prmPPM2Unit = double.Parse(prmPPM2UnitElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmPPM3UnitElement = onResetElement.Element("prmPPM3Unit");
                customerSettings.prmPPM3Unit = double.Parse(prmPPM3UnitElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmPPM1ExternalElement = onResetElement.Element("prmPPM1External");
                customerSettings.prmPPM1External = double.Parse(prmPPM1ExternalElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmPPM2ExternalElement = onResetElement.Element("prmPPM2External");
                customerSettings.prmPPM2External = double.Parse(prmPPM2ExternalElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmPPM3ExternalElement = onResetElement.Element("prmPPM3External");
                customerSettings.prmPPM3External = double.Parse(prmPPM3ExternalElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmDI1OverrideUsingModeElement = onResetElement.Element("prmDI1OverrideUsingMode");
                // Both override modes are integers taken from val. Any valid integer is accepted,
                // with no range check against a set of known modes.
                customerSettings.prmDI1OverrideUsingMode = int.Parse(prmDI1OverrideUsingModeElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmDI2OverrideUsingModeElement = onResetElement.Element("prmDI2OverrideUsingMode");
                customerSettings.prmDI2OverrideUsingMode = int.Parse(prmDI2OverrideUsingModeElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                var prmRomIdxAfterHeaterT2SetPointElement = onResetElement.Element("prmRomIdxAfterHeaterT2SetPoint");
                // The after-heater T2, T3 and T5 setpoints are full ranges with an enable flag.
                // Like the afterheater section, they leave Default unset.
                customerSettings.prmRomIdxAfterHeaterT2SetPoint = new RangeSettingViewModel()
                {
                    IsEnabled = bool.Parse(prmRomIdxAfterHeaterT2SetPointElement.Attribute("isEnable").Value),
                    Minimum = double.Parse(prmRomIdxAfterHeaterT2SetPointElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                    Maximum = double.Parse(prmRomIdxAfterHeaterT2SetPointElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                    Value = double.Parse(prmRomIdxAfterHeaterT2SetPointElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                };
                var prmRomIdxAfterHeaterT3SetPointElement = onResetElement.Element("prmRomIdxAfterHeaterT3SetPoint");
                customerSettings.prmRomIdxAfterHeaterT3SetPoint = new RangeSettingViewModel()
                {
                    IsEnabled = bool.Parse(prmRomIdxAfterHeaterT3SetPointElement.Attribute("isEnable").Value),
                    Minimum = double.Parse(prmRomIdxAfterHeaterT3SetPointElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                    Maximum = double.Parse(prmRomIdxAfterHeaterT3SetPointElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                    Value = double.Parse(prmRomIdxAfterHeaterT3SetPointElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                };
                var prmRomIdxAfterHeaterT5SetPointElement = onResetElement.Element("prmRomIdxAfterHeaterT5SetPoint");
                customerSettings.prmRomIdxAfterHeaterT5SetPoint = new RangeSettingViewModel()
                {
                    IsEnabled = bool.Parse(prmRomIdxAfterHeaterT5SetPointElement.Attribute("isEnable").Value),
                    Minimum = double.Parse(prmRomIdxAfterHeaterT5SetPointElement.Attribute("min").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                    Maximum = double.Parse(prmRomIdxAfterHeaterT5SetPointElement.Attribute("max").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                    Value = double.Parse(prmRomIdxAfterHeaterT5SetPointElement.Attribute("val").Value.Replace(',', '.'), CultureInfo.InvariantCulture),
                };
                var prmNightModeEnableElement = onResetElement.Element("prmNightModeEnable");
                // Night mode start and end are copied as strings, with no time parsing, so any
                // text is accepted.
                customerSettings.prmNightModeEnable = bool.Parse(prmNightModeEnableElement.Attribute("isEnable").Value);
                var prmNightModeStartElement = onResetElement.Element("prmNightModeStart");
                customerSettings.prmNightModeStart = prmNightModeStartElement.Attribute("val").Value;
                var prmNightModeEndElement = onResetElement.Element("prmNightModeEnd");
                customerSettings.prmNightModeEnd = prmNightModeEndElement.Attribute("val").Value;
            }
            // The model is returned only when every required read has succeeded. Optional data
            // appears only through the fullname-style fallbacks and the TypeReset branch.
            return customerSettings;
        }
    }
}
