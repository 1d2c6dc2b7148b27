/*
 * Backs the trend chart. Every added sample is normalized and kept in source, while graphs holds
 * only the page chosen through ChartScrollViewModel. Add and Clear update source and call
 * scrollVm.Update, whose Scrolled event refills graphs and whose Slide event refreshes the page's
 * first and last timestamp labels. Fourteen TrandViewModel entries are paired by index with
 * DataSeriesViewModel entries, each bound to one of nine axes. IsOldVersion selects the old
 * normalization for new samples and hides the bypass state trend, and UpdateTrands enables trends
 * from a bit mask.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using System.Linq;
using Valbetra.Dornezo.Rtdb;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ChartViewModel : ViewModelLocal
    {
        /// <summary>
        /// Holds the window bound to the chart: after each Scrolled it contains PartSize + 1
        /// points, padded with blank samples past the end of the data.
        /// </summary>
        private readonly ObservableCollection<CharNormalDataModel> graphs;

        private readonly AxisViewModel[] axes;
        private readonly DataSeriesViewModel[] series;
        private readonly TrandViewModel[] trands;

        /// <summary>
        /// Holds every normalized sample in arrival order; pages are index ranges into this list.
        /// </summary>
        private readonly List<CharNormalDataModel> source;
        private readonly ChartScrollViewModel scrollVm;


        public  SwicthAorBState stateab;
        private bool isliveread;
        public bool IsLiveRead
        {
            get { return isliveread; }
            set
            {
                isliveread = value;
                RaisePropertyChanged("IsLiveRead");
            }
        }

        /// <summary>
        /// Turns 0xRRGGBB into an opaque color. Each byte cast keeps only the low 8 bits after its
        /// shift, so 0xFF9900 gives R 0xFF, G 0x99 and B 0x00, and any top byte is ignored.
        /// </summary>
        private static Color ToColor(UInt32 iCol)
        {
            return Color.FromArgb(255, (byte)(iCol >> 16), (byte)(iCol >> 8), (byte)iCol);
        }
        public ChartViewModel()
        {
            uint BypassTypes = SystemNumberRtdbDataHandler.BypassState;

            graphs = new ObservableCollection<CharNormalDataModel>();
            source = new List<CharNormalDataModel>();

            scrollVm = new ChartScrollViewModel();
            // Update runs before the handlers are attached, so its events reach no one. The first
            // Scrolled comes from the scroll timer and fills graphs with blanks.
            scrollVm.Update(0);
            scrollVm.Scrolled += ScrollVmScrolled;
            scrollVm.Slide += ScrollVmSlide;

            String bypassF = Properties.Resources.Plot_BypassFTitle;
            String bypassR = Properties.Resources.Plot_BypassRTitle;

            string fan1name = Resources.Plot_Fan1TahoTitleA;
            string fan2name = Resources.Plot_Fan2TahoTitleA;

            if (BypassTypes == 1)
            {
                bypassR = Properties.Resources.Plot_BypassRTitle;
                bypassF = Properties.Resources.Plot_BypassFTitle;
            }

            // Order matters: these indices are hard-coded in series below, in ChnageAB (5 and 6
            // are the fan trends), in Trends (11 is the bypass state trend) and in UpdateTrands.
            trands = new TrandViewModel[]
            {
                new TrandViewModel(Resources.Plot_Hrc2TemperatureTitle,
                    ParameterNames.RamIdxT5, ToColor(0xCCCC00),
                        CitizenId.TrandRamIdxT5, Resources.Tool_Tip_Plot_Hrc2TemperatureTitle),

                    new TrandViewModel(Resources.Plot_T1TemperatureTitle,
                        ParameterNames.RamIdxT1, ToColor(0xFFCC00), CitizenId.TrandRamIdxT1),

                    new TrandViewModel(Resources.Plot_T2TemperatureTitle,
                        ParameterNames.RamIdxT2, ToColor(0xFF9900), CitizenId.TrandRamIdxT2),

                    new TrandViewModel(Resources.Plot_T3TemperatureTitle,
                        ParameterNames.RamIdxT3, ToColor(0xCC6600), CitizenId.TrandRamIdxT3),

                    new TrandViewModel(Resources.Plot_T4TemperatureTitle,
                        ParameterNames.RamIdxT4, ToColor(0xFF3300), CitizenId.TrandRamIdxT4),

                    new TrandViewModel(fan1name,
                        ParameterNames.HALTaho1, ToColor(0x3300FF), CitizenId.TrandHALTaho1),

                    new TrandViewModel(fan2name,
                        ParameterNames.HALTaho2, ToColor(0x336699), CitizenId.TrandHALTaho2),

                    new TrandViewModel(Resources.Plot_RH3CorrectedTitle,
                        ParameterNames.RamIdxRh3Corrected, ToColor(0x999900), CitizenId.TrandRamIdxRh3Corrected),

                    new TrandViewModel(Resources.Plot_VOC, 
                        ParameterNames.VOC,ToColor(0x666666),CitizenId.TrandVOC),

                     new TrandViewModel(Resources.Plot_HAC_CO2Tltle,
                        ParameterNames.HACCO2Val,ToColor(0x000000),CitizenId.TrandHACCO2Val),

                     new TrandViewModel(Resources.Plot_PreheaterDutyCycleTitle,
                        ParameterNames.PreheaterDutyCycle,ToColor(0x33CCCC),CitizenId.TrandPreheaterDutyCycle),

                    new TrandViewModel(Resources.Plot_BypassState,
                        ParameterNames.BypassActualState,ToColor(0x339933),CitizenId.TrandHALByp_State),

                    new TrandViewModel(Resources.Plot_Di1InputTitle,
                        ParameterNames.HALDI1, ToColor(0x999900), CitizenId.TrandHALDI1),

                    new TrandViewModel(Resources.Plot_Di2InputTitle,
                        ParameterNames.HALDI2, ToColor(0x999999), CitizenId.TrandHALDI2)

            };

            AxisLabels[] dares = AxisDefine.DigitalAxis;
            AxisLabels[] eares = AxisDefine.ErrorAxis;
            AxisLabels[] bares = AxisDefine.BypassAxis;

            // Axes 2, 3 and 8 get fixed label sets (error, digital and bypass); the rest use
            // default labels. The order of assignment does not matter.
            axes = new AxisViewModel[9];
            axes[0] = new AxisViewModel();
            axes[1] = new AxisViewModel();
            axes[3] = new AxisViewModel(dares);
            axes[4] = new AxisViewModel();
            axes[2] = new AxisViewModel(eares);
            axes[5] = new AxisViewModel();
            axes[6] = new AxisViewModel();
            axes[7] = new AxisViewModel();
            axes[8] = new AxisViewModel(bares);

            // series[i] pairs with trands[i]. Temperatures 0–4 share axes[0], fans 5–6 share
            // axes[4], 7 and 10 use axes[6], 8 and 9 use axes[7], the two digital inputs use
            // axes[3] and bypass state uses axes[8]. Each constructor subscribes to its trend's
            // Taken event.
            series = new DataSeriesViewModel[trands.Length];
            //ZeroParam
            series[11] = new DataSeriesViewModel(axes[8], trands[11]);

            //DiParam
            series[12] = new DataSeriesViewModel(axes[3], trands[12]);
            series[13] = new DataSeriesViewModel(axes[3], trands[13]);

            //TParam
            series[0] = new DataSeriesViewModel(axes[0], trands[0]);
            series[1] = new DataSeriesViewModel(axes[0], trands[1]);
            series[2] = new DataSeriesViewModel(axes[0], trands[2]);
            series[3] = new DataSeriesViewModel(axes[0], trands[3]);
            series[4] = new DataSeriesViewModel(axes[0], trands[4]);

            series[5] = new DataSeriesViewModel(axes[4], trands[5]);
            series[6] = new DataSeriesViewModel(axes[4], trands[6]);
            series[7] = new DataSeriesViewModel(axes[6], trands[7]);
            series[8] = new DataSeriesViewModel(axes[7], trands[8]);
            series[9] = new DataSeriesViewModel(axes[7], trands[9]);
            series[10] = new DataSeriesViewModel(axes[6], trands[10]);

        }

        /// <summary>
        /// Renames the two fan trends only when the state changes to PositionA or PositionB. Any
        /// value, including an unchanged one, is still stored in stateab.
        /// </summary>
        public void ChnageAB(SwicthAorBState AB)
        {
            if (stateab != AB)
            {
                if (AB == SwicthAorBState.PositionA)
                {
                    trands[5].Name = Resources.Plot_Fan1TahoTitleA;
                    trands[6].Name = Resources.Plot_Fan2TahoTitleA;
                }
                if (AB == SwicthAorBState.PositionB)
                {
                    trands[5].Name = Resources.Plot_Fan1TahoTitleB;
                    trands[6].Name = Resources.Plot_Fan2TahoTitleB;
                }
            }
            stateab = AB;
        }

        #region commands

        /// <summary>
        /// Sets the labels for page part. With 45 samples, part 1 covers 20..39 and shows both
        /// times. Part 2 starts at 40, but its end index 59 is beyond the data, so the end shows
        /// ZeroTimeStamp.
        /// </summary>
        private void ScrollVmSlide(int part)
        {
            // Note: part index start from 0
            int ibgn = part * ChartScrollViewModel.PartSize;
            int iend = ibgn + ChartScrollViewModel.PartSize;

            BeginPartTimeStamp =
                 (source.Count > ibgn)
                     ? source[(ibgn)].TimeStampValue.ToString("yyyy.MM.dd HH:mm:ss")
                     : ZeroTimeStamp;

            EndPartTimeStamp =
                 (source.Count >= iend)
                     ? source[(iend) - 1].TimeStampValue.ToString("yyyy.MM.dd HH:mm:ss")
                     : ZeroTimeStamp;

            RaisePropertyChanged("BeginPartTimeStamp");
            RaisePropertyChanged("EndPartTimeStamp");

        }

        private void ScrollVmScrolled(int part)
        {
            // Note: part index start from 0
            graphs.Clear();

            int ibgn = part * ChartScrollViewModel.PartSize;
            // One extra point is loaded, so the first sample of the next page is also the last
            // point drawn on this one; e.g. part 1 loads indices 20..40.
            int iend = ibgn + ChartScrollViewModel.PartSize + 1;
            for (int i = ibgn; i < iend; i++)
            {
                if (source.Count > i)
                {
                    graphs.Add(source[i]);
                }
                else
                {
                    // Past the end of source, a blank sample stamped DateTime.MinValue fills the
                    // slot: with 45 samples, part 2 loads 5 real points and 16 blanks.
                    CharNormalDataModel graph = new CharNormalDataModel();
                    graph.SetTimeStamp(DateTime.MinValue);
                    graphs.Add(graph);
                }
            }
        }
        #endregion


        public IEnumerable<CharNormalDataModel> Graphs
        {
            get { return graphs; }
        }

        public AxisViewModel[] Axes
        {
            get { return axes; }
        }

        public DataSeriesViewModel[] Series
        {
            get { return series; }
        }

        public IEnumerable<TrandViewModel> Trends
        {
            get
            {
                List<TrandViewModel> trans = new List<TrandViewModel>(trands);

                // The bypass state trend at index 11 is dropped, so trends after it move down one
                // position in the returned array.
                if (IsOldVersion)
                {
                    trans.RemoveAt(11);
                    return trans.ToArray();
                }

                return trans.ToArray();
            }
        }

        /// <summary>
        /// The normalization is chosen for each sample as it is inserted, and samples already in
        /// source are not rebuilt when IsOldVersion changes. Update then recomputes the pages and
        /// raises Scrolled and Slide.
        /// </summary>
        public void Add(ChartDataModel cdm)
        {
            if (IsOldVersion)
            {
                source.Add(ChartDataFactory.NormalizeDataOld(cdm));
            }
            else
            {
                source.Add(ChartDataFactory.NormalizeData(cdm));
            }

            ScrollViewModel.Update(source.Count);
        }

        /// <summary>
        /// Throws for null cdms. Update runs once after the whole batch rather than once per
        /// sample.
        /// </summary>
        public void Add(IEnumerable<ChartDataModel> cdms)
        {
            if (cdms == null)
            {
                throw new ArgumentNullException("cdms");
            }

            foreach (ChartDataModel cdm in cdms)
            {
                if (IsOldVersion)
                {
                    source.Add(ChartDataFactory.NormalizeDataOld(cdm));
                }
                else
                {
                    source.Add(ChartDataFactory.NormalizeData(cdm));
                }
            }

            ScrollViewModel.Update(source.Count);
        }

        /// <summary>
        /// Update(0) resets Value to 0, and the Scrolled it raises refills graphs with 21 blanks.
        /// </summary>
        public void Clear()
        {
            source.Clear();
            ScrollViewModel.Update(source.Count);
        }

        public ChartScrollViewModel ScrollViewModel
        {
            get { return scrollVm; }
        }

        private const string ZeroTimeStamp = "--:--:--";

        private bool isOldVersion;
        public bool IsOldVersion
        {
            get
            {
                return isOldVersion;
            }
            set
            {
                // Series and Trends are re-announced because Trends drops index 11 in old-version
                // mode.
                if (isOldVersion != value)
                {
                    isOldVersion = value;
                    RaisePropertyChanged("IsOldVersion");
                    RaisePropertyChanged("Series");
                    RaisePropertyChanged("Trends");
                }
            }
        }

        public string BeginPartTimeStamp { get; private set; }
        public string EndPartTimeStamp { get; private set; }
        /// <summary>
        /// Returns true when any trend in Trends is taken. Trends builds a new array on each
        /// access, and in old-version mode it leaves out index 11.
        /// </summary>
        public bool CheckChart()
        {
            for (int i = 0; i < Trends.Count(); i++)
            {
                if (Trends.ElementAt(i).IsTaken == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Enables each trend from one bit of value: bit 2 → trands[12], bit 3 → trands[13], bits
        /// 4–8 → trands[0]–[4] and bits 11–17 → trands[5]–[11]. Bits 0, 1, 9, 10 and those above 17
        /// are ignored. E.g. 0x14 (bits 2 and 4) enables trands[12] and trands[0] and disables the
        /// rest.
        /// </summary>
        public void UpdateTrands(UInt32 value)
        {

            for (int i = 0; i < trands.Length; i++)
            {
                switch (i)
                {
                    case 0: trands[12].IsEnabled = (value >> 2 & 0x1) == 1; break;
                    case 1: trands[13].IsEnabled = (value >> 3 & 0x1) == 1; break;
                    case 2: trands[0].IsEnabled = (value >> 4 & 0x1) == 1; break;
                    case 3: trands[1].IsEnabled = (value >> 5 & 0x1) == 1; break;
                    case 4: trands[2].IsEnabled = (value >> 6 & 0x1) == 1; break;
                    case 5: trands[3].IsEnabled = (value >> 7 & 0x1) == 1; break;
                    case 6: trands[4].IsEnabled = (value >> 8 & 0x1) == 1; break;
                    case 7: trands[5].IsEnabled = (value >> 11 & 0x1) == 1; break;
                    case 8: trands[6].IsEnabled = (value >> 12 & 0x1) == 1; break;
                    case 9: trands[7].IsEnabled = (value >> 13 & 0x1) == 1; break;
                    case 10: trands[8].IsEnabled = (value >> 14 & 0x1) == 1; break;
                    case 11: trands[9].IsEnabled = (value >> 15 & 0x1) == 1; break;
                    case 12: trands[10].IsEnabled = (value >> 16 & 0x1) == 1; break;
                    case 13: trands[11].IsEnabled = (value >> 17 & 0x1) == 1; break;
                }

            }
            RaisePropertyChanged("Trends");

        }
    }
}
