/*
 * Turns history log entries into tab-separated text and reads such text back into chart data
 * models. The one-argument Convert writes a fixed set of columns. The other Convert overloads
 * write only chosen trends, linking each trend to its title and value through its index in
 * trendIds. Parse takes the first non-empty line as the header and maps each cell to a Columns
 * value by matching it against the localized titles, which also sets bits in HistoryMask. It then
 * turns every later line into doubles, dates or strings, and GetEntry builds one ChartDataModel
 * per row. Convert, Parse and GetEntry all read SystemNumberRtdbDataHandler.BypassState into
 * shared fields, and for state 0x01 they swap the F and R relay titles and values, so header
 * matching depends on Parse setting those titles first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// Holds per-call state in bypassstate and in the F and R title fields. Calls that overlap on
    /// one instance share that state.
    /// </summary>
    public sealed class HistoryLogCsvConverter : IHistoryLogCsvConverter
    {
        /// <summary>
        /// The kinds of column Parse can recognise. Unknown marks a header cell that matches no
        /// title, such as the empty cell after a trailing tab. A column is found by its title, not
        /// by its place in the file, so this order need not match the file.
        /// </summary>
        private enum Columns
        {
            Unknown = 0,
            Number,
            TimeStamp,
            BypassFRelayStatus,
            BypassRRelayStatus,
            BypassStatus,
            Di1InputStatus,
            Di2InputStatus,
            Hrc2Temperature,
            T1Temperature,
            T2Temperature,
            T3Temperature,
            T4Temperature,
            Pressure1InputVoltage,
            Pressure2InputVoltage,
            Fan1TahoIn,
            Fan2TahoIn,
            RH,
            VOC,
            HACCO2,
            PreheaterDutyCycle,
        }
        /// <summary>
        /// Raw bypass state values that the selective Convert prints by name in trend 11. GetEntry
        /// maps those names to codes 1 to 4. For example, raw 0x40 is written as "Opening" and read
        /// back as BypassState 3. A raw value not listed here is printed as a number, and GetEntry
        /// maps it to 0.
        /// </summary>
        private enum BypassActualState
        {
            Closed = 0x00,
            Closing = 0x20,
            Opening = 0x40,
            Opened = 0xFF,
        }

        /// <summary>
        /// The first two column titles are fixed rather than localized. GetColumnId tests them
        /// before every other title, so a header cell containing either text is taken as that
        /// column.
        /// </summary>
        private const string Number = "Number";
        private const string TimeStamp = "Time stamp";
        /// <summary>
        /// Holds 19 placeholders: Number, TimeStamp and 17 values. Each is followed by a tab and a
        /// space, which Parse removes with Trim. The trailing tab gives Split one more empty cell
        /// at the end of every line.
        /// </summary>
        private const string RowFormatString = "{0}\t {1}\t {2}\t {3}\t {4}\t {5}\t {6}\t {7}\t {8}\t {9}\t "
            + "{10}\t {11}\t {12}\t {13}\t {14}\t {15}\t {16}\t {17}\t {18}\t";

        /// <summary>
        /// Not readonly because Convert and Parse swap the F and R titles by BypassState.
        /// </summary>
        private string BypassFRelayStatus = Resources.Plot_BypassFTitle;
        private string BypassRRelayStatus = Resources.Plot_BypassRTitle;
        private readonly string Di1InputStatus = Resources.Plot_Di1InputTitle;
        private readonly string Di2InputStatus = Resources.Plot_Di2InputTitle;
        private readonly string Fan1TahoIn = Resources.Plot_Fan1TahoTitleA;
        private readonly string Fan2TahoIn = Resources.Plot_Fan2TahoTitleA;
        private readonly string HACCO2 = Resources.Plot_HAC_CO2Tltle;
        /// <summary>
        /// This title comes from ResourcesUniq, and it heads the RamIdxT5 values in both Convert
        /// paths.
        /// </summary>
        private readonly string Hrc2Temperature= ResourcesUniq.Plot_Hrc2TemperatureTitle;
        /// <summary>
        /// Title of the bypass state column, trend 11. GetColumnId maps it to Columns.BypassStatus
        /// with mask bit 0x20000.
        /// </summary>
        private readonly string Plot_BypassStateStatus=Resources.Plot_BypassState;
        private readonly string PreheaterDutyCycle = Resources.Plot_PreheaterDutyCycleTitle;
        private readonly string Pressure1InputVoltage = Resources.Plot_Press1InVoltTitle;
        private readonly string Pressure2InputVoltage = Resources.Plot_Press2InVoltTitle;
        private readonly string RH = Resources.Plot_RH3CorrectedTitle;
        private readonly string T1Temperature = Resources.Plot_T1TemperatureTitle;
        private readonly string T2Temperature = Resources.Plot_T2TemperatureTitle;
        private readonly string T3Temperature = Resources.Plot_T3TemperatureTitle;
        private readonly string T4Temperature = Resources.Plot_T4TemperatureTitle;
        private readonly string VOC = Resources.Plot_VOC;
        /// <summary>
        /// Fourteen titles. Index i here matches trendIds[i] and case i in the selective Convert
        /// switch, so the three must change together. No pressure or relay titles appear, so the
        /// selective export never writes those columns.
        /// </summary>
        private readonly string[] headers = new string[] { ResourcesUniq.Plot_Hrc2TemperatureTitle, 
                Resources.Plot_T1TemperatureTitle, Resources.Plot_T2TemperatureTitle,
                Resources.Plot_T3TemperatureTitle, Resources.Plot_T4TemperatureTitle,
                Resources.Plot_Fan1TahoTitleA, Resources.Plot_Fan2TahoTitleA,
                Resources.Plot_RH3CorrectedTitle, Resources.Plot_VOC
                , Resources.Plot_HAC_CO2Tltle, Resources.Plot_PreheaterDutyCycleTitle, Resources.Plot_BypassState,
                Resources.Plot_Di1InputTitle, Resources.Plot_Di2InputTitle};
        /// <summary>
        /// The trends in the same order as headers.
        /// </summary>
        private readonly CitizenId[] trendIds = new CitizenId[] { CitizenId.TrandRamIdxT5,
                CitizenId.TrandRamIdxT1, CitizenId.TrandRamIdxT2, CitizenId.TrandRamIdxT3, CitizenId.TrandRamIdxT4,
                CitizenId.TrandHALTaho1, CitizenId.TrandHALTaho2, CitizenId.TrandRamIdxRh3Corrected, CitizenId.TrandVOC,
                CitizenId.TrandHACCO2Val, CitizenId.TrandPreheaterDutyCycle, CitizenId.TrandHALByp_State,
                CitizenId.TrandHALDI1, CitizenId.TrandHALDI2};
        /// <summary>
        /// Snapshot of the shared bypass state. Only the value 0x01 triggers the F/R swap. Convert,
        /// Parse and each GetEntry call overwrite it.
        /// </summary>
        private uint bypassstate;
        /// <summary>
        /// One bit per recognised column is added by GetColumnId. It starts with no bits set.
        /// </summary>
        public uint HistoryMask { get; set; }
        /// <summary>
        /// Writes one header line, then one line per non-null entry, in storage order. It never
        /// writes the bypass state column, so Parse leaves BypassState at its default for files
        /// from this overload.
        /// </summary>
        public StringBuilder Convert(IHistoryStorage storage)
        {
            // When BypassState is 0x01, the F and R titles are swapped here and the F and R values
            // are swapped in each row, so header and data stay aligned. Each call sets the titles
            // from the current state, as Parse does for the header matching in GetColumnId.
            bypassstate = SystemNumberRtdbDataHandler.BypassState;
            BypassFRelayStatus = (bypassstate == 0x01) ? Resources.Plot_BypassRTitle : Resources.Plot_BypassFTitle;
            BypassRRelayStatus = (bypassstate == 0x01) ? Resources.Plot_BypassFTitle : Resources.Plot_BypassRTitle;
            // The title fields have already been rewritten when this check throws.
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }
            var result = new StringBuilder();
            // Column order is Number, time stamp, Hrc2, T1 to T4, pressure 1 and 2, fan 1 and 2,
            // RH, VOC, CO2, preheater, F relay, R relay, DI1, DI2. The value line below must keep
            // the same order.
            result.AppendFormat(RowFormatString,
                Number,
                TimeStamp,
                Hrc2Temperature,
                T1Temperature,
                T2Temperature,
                T3Temperature,
                T4Temperature,
                Pressure1InputVoltage,
                Pressure2InputVoltage,
                Fan1TahoIn,
                Fan2TahoIn,
                RH,
                VOC,
                HACCO2,
                PreheaterDutyCycle,
                BypassFRelayStatus,
                BypassRRelayStatus,
                Di1InputStatus,
                Di2InputStatus)
                .AppendLine();

            // Counts only non-null entries, starting at 1, so row numbers stay consecutive. For
            // entries a, null, b, the rows are numbered 1 and 2.
            int counter = 0;
            foreach (var entry in storage.Entries)
            {
                if (entry == null)
                {
                    continue;
                }
                counter++;
                // AppendFormat uses the current culture for numbers and the time stamp, and Parse
                // reads them back with culture-dependent TryParse. A file therefore round-trips
                // only under a matching culture.
                result.AppendFormat(RowFormatString, counter, entry.TimeStamp, entry.RamIdxT5.Value, entry.RamIdxT1.Value, entry.RamIdxT2.Value,
                    entry.RamIdxT3.Value, entry.RamIdxT4.Value, entry.HALPressIN1.Value, entry.HALPressIN2.Value, entry.HALTaho1.Value,
                    entry.HALTaho2.Value, entry.RamIdxRh3Corrected.Value, entry.VOC.Value,entry.HACCO2Val.Value,entry.PreheaterDutyCycle.Value,(bypassstate==0x01)?entry.HALByp_R.Value: entry.HALByp_F.Value,
                    (bypassstate == 0x01) ? entry.HALByp_F.Value:entry.HALByp_R.Value,entry.HALDI1.Value,entry.HALDI2.Value)
                    .AppendLine();
            }

            return result;
        }

        /// <summary>
        /// Writes only trends whose IsTaken is set, in trend order. Old versions leave the bypass
        /// state out of Trends; each column is keyed on its trend, so titles and values stay
        /// together whatever the list holds.
        /// </summary>
        public StringBuilder Convert(IHistoryStorage storage, ChartViewModel chart)
        {
            // The Where and Select run lazily, once, when the overload below materializes them
            // with ToArray.
            return Convert(storage, chart.Trends.Where(trend => trend.IsTaken).Select(trend => trend.Id), chart.stateab);
        }

        /// <summary>
        /// Writes the columns of the given trends. A trend's place in trendIds is its index in the
        /// switch below and its title's index in headers.
        /// </summary>
        public StringBuilder Convert(IHistoryStorage storage, IEnumerable<CitizenId> taken, SwicthAorBState stateab)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }
            // Columns follow the order of taken, not of trendIds, and a duplicated id gives a
            // duplicated column. An id missing from trendIds yields -1, and headers[-1] then
            // throws IndexOutOfRangeException, so taken must hold only listed trends.
            var columns = taken.Select(id => Array.IndexOf(trendIds, id)).ToArray();
            var result = new StringBuilder();

            // Here each value is followed only by a tab, and the header line ends with a trailing
            // tab, which Parse reads as an empty Unknown cell.
            result.AppendFormat("{0}\t {1}\t ", Number,TimeStamp);
            foreach (var i in columns)
            {
                result.AppendFormat("{0}\t", headers[i]);
            }
            result.AppendLine();

            int counter = 0;

            foreach (var entry in storage.Entries)
            {
                if (entry == null)
                {
                    continue;
                }
                counter++;
                result.AppendFormat("{0}\t {1}\t ", counter, entry.TimeStamp);
              
                // Each line writes the chosen columns in the same order as the header, so cell k
                // of every line sits under title k.
                foreach (var i in columns)
                {
                        switch (i)
                        {
                            // Trend 0 is TrandRamIdxT5, written under the Hrc2 temperature title.
                            case 0:
                                result.AppendFormat("{0}\t", entry.RamIdxT5.Value);
                                break;
                            case 1:
                                result.AppendFormat("{0}\t", entry.RamIdxT1.Value);
                                break;
                            case 2:
                                result.AppendFormat("{0}\t", entry.RamIdxT2.Value);
                                break;
                            case 3:
                                result.AppendFormat("{0}\t", entry.RamIdxT3.Value);
                                break;
                            case 4:
                                result.AppendFormat("{0}\t", entry.RamIdxT4.Value);
                                break;
                            case 5:
                                // Trends 5 and 6 swap fans by switch position: PositionB gives
                                // Taho2 then Taho1, and every other state the reverse.
                                if (stateab != SwicthAorBState.PositionB)
                                {
                                    result.AppendFormat("{0}\t", entry.HALTaho1.Value);
                                }
                                if (stateab == SwicthAorBState.PositionB)
                                {
                                    result.AppendFormat("{0}\t", entry.HALTaho2.Value);
                                }
                                break;
                            case 6:
                                if (stateab != SwicthAorBState.PositionB)
                                {
                                    result.AppendFormat("{0}\t", entry.HALTaho2.Value);
                                }
                                if (stateab == SwicthAorBState.PositionB)
                                {
                                    result.AppendFormat("{0}\t", entry.HALTaho1.Value);
                                }
                                break;
                            case 7:
                                result.AppendFormat("{0}\t", entry.RamIdxRh3Corrected.Value);
                                break;
                            case 8:
                                result.AppendFormat("{0}\t", entry.VOC.Value);
                                break;
                            case 9:
                                result.AppendFormat("{0}\t", entry.HACCO2Val.Value);
                                break;
                            case 10:
                                result.AppendFormat("{0}\t", entry.PreheaterDutyCycle.Value);
                                break;
                            case 11:
                                // The raw value is cast to int and then to the private enum, so
                                // AppendFormat prints its name, or just the number if the value
                                // has no member.
                                result.AppendFormat("{0}\t", (BypassActualState)(int)entry.BypassActualState.Value);
                                break;
                            case 12:
                                result.AppendFormat("{0}\t", entry.HALDI1.Value);
                                break;
                            case 13:
                                result.AppendFormat("{0}\t", entry.HALDI2.Value);
                                break;
                        }
                }
                result.AppendLine();
            }
            return result;
        }

        /// <summary>
        /// Lines are read eagerly here, but the returned sequence runs GetEntry lazily on each
        /// enumeration. If fileContent has no non-empty line, header stays null and the result is
        /// empty, so GetEntry never sees a null header.
        /// </summary>
        public IEnumerable<ChartDataModel> Parse(IEnumerable<string> fileContent)
        {
            Columns[] header = null;
            var result = new List<object[]>();
            // Must run before ParseHeader, because GetColumnId matches against the F and R title
            // fields set here. With state 0x01, the F field holds the R title, which mirrors what
            // Convert wrote under the same state.
            bypassstate = SystemNumberRtdbDataHandler.BypassState;
            BypassFRelayStatus = (bypassstate == 0x01) ? Resources.Plot_BypassRTitle : Resources.Plot_BypassFTitle;
            BypassRRelayStatus = (bypassstate == 0x01) ? Resources.Plot_BypassFTitle : Resources.Plot_BypassRTitle;
            foreach (var row in fileContent)
            {
                // Empty lines are skipped anywhere, even before the header. A line of only spaces
                // is not empty, so it would become the header.
                if (string.IsNullOrEmpty(row))
                {
                    continue;
                }
                // The trailing tab that Convert writes yields one more empty cell. ParseHeader
                // maps it to Unknown and ParseValues keeps it as an empty string.
                var columns = row.Split('\t');
                if (header == null) // header is not defined -> this parse first entry which contains information about column
                {
                    header = ParseHeader(columns);
                }
                else
                {
                    result.Add(ParseValues(columns));
                }
            }
            // Each enumeration builds fresh ChartDataModel objects and reads BypassState again at
            // that moment.
            return result.Select(dataRow => GetEntry(header, dataRow));
        }

        /// <summary>
        /// True when str1, ignoring case, contains str2, not only when the two are equal. For
        /// example, a cell "Time stamp (UTC)" matches the TimeStamp title.
        /// </summary>
        private static bool EqualColumnHeader(string str1,string str2)
        {
            var st1 = str1.ToUpperInvariant();
            var st2 = str2.ToUpperInvariant();
            return st1.Contains(st2);
        }
        /// <summary>
        /// Checks run in a fixed order and the first match wins. So when one title contains
        /// another, or a cell contains two titles, the earlier check decides the column. Number and
        /// time stamp add no mask bit.
        /// </summary>
        private Columns GetColumnId(string h)
        {
            if (EqualColumnHeader(h, Number))
                {
                    return Columns.Number;
                }
                if (EqualColumnHeader(h, TimeStamp))
                {
                    return Columns.TimeStamp;
                }
                if (EqualColumnHeader(h, BypassFRelayStatus))
                {
                    // Each recognised title adds its own value, from 0x1 for the F relay up to
                    // 0x10000 for the preheater and 0x20000 for bypass state. For example, a
                    // header of Number, Time stamp, T1 and T2 adds 0x20 + 0x40 = 0x60 to the
                    // current mask.
                    HistoryMask = HistoryMask+0x00000001;
                    return Columns.BypassFRelayStatus;
                }
                if (EqualColumnHeader(h, BypassRRelayStatus))
                {
                    HistoryMask = HistoryMask + 0x00000002;
                    return Columns.BypassRRelayStatus;
                }
                // Tested after the relay titles and before the inputs and temperatures, so its
                // place in this order affects which title wins on overlap.
                if (EqualColumnHeader(h, Plot_BypassStateStatus))
                {
                    HistoryMask += 0x00020000;
                    return Columns.BypassStatus;
                }
                if (EqualColumnHeader(h, Di1InputStatus))
                {
                    HistoryMask = HistoryMask + 0x00000004;
                    return Columns.Di1InputStatus;
                }
                if (EqualColumnHeader(h, Di2InputStatus))
                {
                    HistoryMask = HistoryMask + 0x00000008;
                    return Columns.Di2InputStatus;
                }
                if (EqualColumnHeader(h, Hrc2Temperature))
                {
                    HistoryMask = HistoryMask + 0x00000010;
                    return Columns.Hrc2Temperature;
                }
                if (EqualColumnHeader(h, T1Temperature))
                {
                    HistoryMask = HistoryMask + 0x00000020;
                    return Columns.T1Temperature;
                }
                if (EqualColumnHeader(h,T2Temperature))
                {
                    HistoryMask = HistoryMask + 0x00000040;
                    return Columns.T2Temperature;
                }
                if (EqualColumnHeader(h, T3Temperature))
                {
                    HistoryMask = HistoryMask + 0x00000080;
                    return Columns.T3Temperature;
                }
                if (EqualColumnHeader(h, T4Temperature))
                {
                    HistoryMask = HistoryMask + 0x00000100;
                    return Columns.T4Temperature;
                }
                if (EqualColumnHeader(h, Pressure1InputVoltage))
                {
                    HistoryMask = HistoryMask + 0x00000200;
                    return Columns.Pressure1InputVoltage;
                }
                if (EqualColumnHeader(h, Pressure2InputVoltage))
                {
                    HistoryMask = HistoryMask + 0x00000400;
                    return Columns.Pressure2InputVoltage;
                }
                if (EqualColumnHeader(h, Fan1TahoIn))
                {
                    HistoryMask = HistoryMask + 0x00000800;
                    return Columns.Fan1TahoIn;
                }
                if (EqualColumnHeader(h, Fan2TahoIn))
                {
                    HistoryMask = HistoryMask + 0x00001000;
                    return Columns.Fan2TahoIn;
                }
                if (EqualColumnHeader(h, RH))
                {
                    HistoryMask = HistoryMask + 0x00002000;
                    return Columns.RH;
                }
                if (EqualColumnHeader(h, VOC))
                {
                    HistoryMask = HistoryMask + 0x00004000;
                    return Columns.VOC;
                }
                if (EqualColumnHeader(h, HACCO2))
                {
                    HistoryMask = HistoryMask + 0x00008000;
                    return Columns.HACCO2;
                }
                if (EqualColumnHeader(h, PreheaterDutyCycle))
                {
                    HistoryMask = HistoryMask + 0x00010000;
                    return Columns.PreheaterDutyCycle;
                }
                return Columns.Unknown;
        }

        /// <summary>
        /// Uses the smaller of the header length and the row length. Extra cells are ignored, and
        /// fields for missing cells keep their defaults. Numeric columns cast with (double), which
        /// throws InvalidCastException when a cell was parsed as a date or kept as a string, such
        /// as an empty cell.
        /// </summary>
        private ChartDataModel GetEntry(Columns[] header, IReadOnlyList<object> dataRow)
        {
            var count = header.Length;
            if (count > dataRow.Count)
            {
                count = dataRow.Count;
            }
            // Read again for every row. With state 0x01, the F column, titled with the R text,
            // goes back to HALByp_R, so a file written and read under the same state round-trips.
            bypassstate = SystemNumberRtdbDataHandler.BypassState;
            var result = new ChartDataModel();
            for (var i = 0; i < count; i++)
            {
                var val = dataRow[i];
                switch (header[i])
                {
                    case Columns.Unknown:
                        break;
                    case Columns.Number:
                        break;
                    case Columns.TimeStamp:
                        result.TimeStamp = (DateTime)val;
                        break;
                    case Columns.BypassFRelayStatus:
                        if (bypassstate == 0x01)
                        {
                            // A relay or input flag is true for any value above zero. For example,
                            // 1 gives true and 0 gives false.
                            result.HALByp_R = (double)val > 0;
                        }
                        else
                        {
                            result.HALByp_F = (double)val > 0;
                        }
                        break;
                    case Columns.BypassRRelayStatus:
                        if (bypassstate == 0x01)
                        {
                            result.HALByp_F = (double)val > 0;
                        }
                        else
                        {
                            result.HALByp_R = (double)val > 0;
                        } 
                        break;
                    case Columns.BypassStatus:
                        // Turns the names written from BypassActualState into codes 1 to 4, which
                        // differ from the raw enum values. For example, "Opened" (raw 0xFF)
                        // becomes 4. Any other text, including a printed number, becomes 0.
                        var localstate = val.ToString();
                        switch (localstate)
                        {
                            case "Closed":
                                result.BypassState = 0x01;
                                break;
                            case "Closing":
                                result.BypassState = 0x02;
                                break;
                            case "Opening":
                                result.BypassState = 0x03;
                                break;
                            case "Opened":
                                result.BypassState = 0x04;
                                break;
                            default: result.BypassState = 0x00;
                                break;
                        }
                        break;
                    case Columns.Di1InputStatus:
                        result.HALDI1 = (double)val > 0;
                        break;
                    case Columns.Di2InputStatus:
                        result.HALDI2 = (double)val > 0;
                        break;
                    case Columns.Hrc2Temperature:
                        result.RamIdxT5 = (double)val;
                        break;
                    case Columns.T1Temperature:
                        result.RamIdxT1 = (double)val;
                        break;
                    case Columns.T2Temperature:
                        result.RamIdxT2 = (double)val;
                        break;
                    case Columns.T3Temperature:
                        result.RamIdxT3 = (double)val;
                        break;
                    case Columns.T4Temperature:
                        result.RamIdxT4 = (double)val;
                        break;
                    case Columns.Pressure1InputVoltage:
                        result.HALPressIN1 = (double)val;
                        break;
                    case Columns.Pressure2InputVoltage:
                        result.HALPressIN2 = (double)val;
                        break;
                    case Columns.Fan1TahoIn:
                        // Convert.ToInt32 rounds a double to the nearest integer, and a midpoint
                        // goes to the even one. It throws FormatException for a non-numeric string
                        // cell.
                        result.HALTaho1 = System.Convert.ToInt32(val);
                        break;
                    case Columns.Fan2TahoIn:
                        result.HALTaho2 = System.Convert.ToInt32(val);
                        break;
                    case Columns.RH:
                        result.RamIdxRh3Corrected = System.Convert.ToInt32(val);
                        break;
                    case Columns.VOC:
                        result.VOC = System.Convert.ToInt32(val);
                        break;
                    case Columns.HACCO2:
                        result.HACCO2Val = System.Convert.ToInt32(val);
                        break;
                    case Columns.PreheaterDutyCycle:
                        result.PreheaterDutyCycle = System.Convert.ToInt32(val);
                        break;
                    default:
                        // Every Columns member has a case above, so this is reached only for a
                        // value outside the enum, which GetColumnId never returns.
                        throw new ArgumentOutOfRangeException();
                }
            }
            return result;
        }

        /// <summary>
        /// Yields one entry per cell, trimmed, so index i here matches cell i of each data row that
        /// ParseValues builds.
        /// </summary>
        private Columns[] ParseHeader(IEnumerable<string> columns)
        {
            var result = new List<Columns>();
            foreach (var column in columns)
            {
                var h = column.Trim();
                var id = GetColumnId(h);
                result.Add(id);
            }
            return result.ToArray();
        }

        private object[] ParseValues(IEnumerable<string> columns)
        {
            var result = new List<object>();
            foreach (var column in columns)
            {
                var val = column.Trim();
                double d;
                // Numbers are tried first, so a numeric cell such as the row number never becomes
                // a DateTime. Time stamps become DateTime values, and bypass state names stay
                // strings.
                if (double.TryParse(val, out d))
                {
                    result.Add(d);
                }
                else
                {
                    DateTime dt;
                    if (DateTime.TryParse(val, out dt))
                    {
                        result.Add(dt);
                    }
                    else
                    {
                        result.Add(val);
                    }
                }
            }
            return result.ToArray();
        }
    }
}
