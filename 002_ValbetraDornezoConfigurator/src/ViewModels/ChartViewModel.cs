/*
 * Keeps every normalized chart sample in a list and shows a window of 21 points from it, chosen by
 * a scroll view model, alongside fourteen trends that are each bound to a data series on one of
 * nine axes. Add runs each incoming ChartDataModel through the old or new factory normalizer,
 * chosen by IsOldVersion at that moment, and then passes the new sample count to the scroll model.
 * Handlers for the scroll model's Scrolled and Slide events refill Graphs and recompute the
 * window's start and end time stamps. UpdateTrands enables trends from bits of a flag word,
 * ChnageAB renames the two fan trends, and the old version hides trend 11 from Trends.
 */
using C1.WPF.C1Chart;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Rtdb;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ChartViewModel : ViewModelLocal
    {
        #region Private constants

        /// <summary>
        /// Placeholder for BeginPartTimeStamp or EndPartTimeStamp when the stored data do not reach
        /// that end of the window.
        /// </summary>
        private const string ZeroTimeStamp = "--:--:--";

        /// <summary>
        /// Samples per scroll part. ScrollVmScrolled shows ItemsPerPart + 1 points, so neighbouring
        /// parts share their boundary sample: part 1 shows indexes 20 to 40.
        /// </summary>
        private const int ItemsPerPart = 20;

        #endregion Private constants

        #region Private fields

        /// <summary>
        /// All normalized samples in arrival order. Only Clear removes them, and changing
        /// IsOldVersion does not renormalize samples already stored.
        /// </summary>
        private readonly List<CharNormalDataModel> source;
        /// <summary>
        /// Points currently displayed. ScrollVmScrolled rebuilds this collection, padding it with
        /// blank samples past the end of the data.
        /// </summary>
        private readonly ObservableCollection<CharNormalDataModel> graphs;
        /// <summary>
        /// The constructor fills this with fourteen trends. Their positions are hard-coded in
        /// Series, Trends, ChnageAB and UpdateTrands, so reordering them breaks all four.
        /// </summary>
        private readonly TrandViewModel[] trands;
        /// <summary>
        /// Значение признака жиивности данных на вкладке "служебные параметры".
        /// </summary>        
        private bool isliveread = false;

        /// <summary>
        /// Selects the normalizer used by Add and decides whether Trends hides the bypass trend at
        /// index 11.
        /// </summary>
        private bool isOldVersion = false;

        /// <summary>
        /// Starts at 5000; this class only stores and exposes it through MaxFanSpeed.
        /// </summary>
        private uint maxFanSpeed = 5000;
        // сохранение состояния переключателя А И Б для автоматического переименования кривых
        public SwicthAorBState stateab;

        #endregion Private fields

        #region Constructors

        public ChartViewModel()
        {
            graphs = new ObservableCollection<CharNormalDataModel>();
            source = new List<CharNormalDataModel>();
            ScrollViewModel = new ChartScrollViewModel();
            // Update(0) runs before the handlers are attached, so any event it raises does not
            // reach ScrollVmScrolled or ScrollVmSlide.
            ScrollViewModel.Update(0);
            ScrollViewModel.Scrolled += ScrollVmScrolled;
            ScrollViewModel.Slide += ScrollVmSlide;
            // The fan tacho trends start with the A titles; ChnageAB switches them to the B
            // titles.
            string fan1TahoTitle = Resources.Plot_Fan1TahoTitleA;
            string fan2TahoTitle = Resources.Plot_Fan2TahoTitleA;

            // Index 5 and 6 are the fan trends renamed by ChnageAB, and index 11 is the bypass
            // trend that Trends drops in the old version.
            trands = new TrandViewModel[]
            {
                new TrandViewModel(ResourcesUniq.Plot_Hrc2TemperatureTitle,
                    ParameterNames.HC2_CurrentTemper_VAL,
                    ToColor(0xCCCC00),
                    CitizenId.TrandRamIdxT5,ResourcesUniq.Tool_Tip_Plot_Hrc2TemperatureTitle),
                new TrandViewModel(Resources.Plot_T1TemperatureTitle,
                    ParameterNames.T1_CurrentTemper_VAL,
                    ToColor(0xFFCC00),
                    CitizenId.TrandRamIdxT1),
                new TrandViewModel(Resources.Plot_T2TemperatureTitle,
                    ParameterNames.T2_CurrentTemper_VAL,
                    ToColor(0xFF9900),
                    CitizenId.TrandRamIdxT2),
                new TrandViewModel(Resources.Plot_T3TemperatureTitle,
                    ParameterNames.T3_CurrentTemper_VAL,
                    ToColor(0xCC6600),
                    CitizenId.TrandRamIdxT3),
                new TrandViewModel(Resources.Plot_T4TemperatureTitle,
                    ParameterNames.T4_CurrentTemper_VAL,
                    ToColor(0xFF3300),
                    CitizenId.TrandRamIdxT4),
                new TrandViewModel(fan1TahoTitle,
                    ParameterNames.Fan1Taho_VAL,
                    ToColor(0x3300FF),
                    CitizenId.TrandHALTaho1),
                new TrandViewModel(fan2TahoTitle,
                    ParameterNames.Fan2Taho_VAL,
                    ToColor(0x336699),
                    CitizenId.TrandHALTaho2),
                new TrandViewModel(Resources.Plot_RH3CorrectedTitle,
                    ParameterNames.RH3_Corrected_VAL,
                    ToColor(0x999900),
                    CitizenId.TrandRamIdxRh3Corrected),
                new TrandViewModel(Resources.Plot_VOC,
                    ParameterNames.VOC_Control,
                    ToColor(0x666666), 
                    CitizenId.TrandVOC),
                new TrandViewModel(Resources.Plot_HAC_CO2Tltle,
                    ParameterNames.HAC_CO2Val,
                    ToColor(0x000000),
                    CitizenId.TrandHACCO2Val),
                new TrandViewModel(Resources.Plot_PreheaterDutyCycleTitle,
                    ParameterNames.PHT_Position,
                    ToColor(0x33CCCC),
                    CitizenId.TrandPreheaterDutyCycle),
                new TrandViewModel(Resources.Plot_BypassState,
                    ParameterNames.Bypass_State,
                    ToColor(0x339933),
                    CitizenId.TrandHALByp_State),
                new TrandViewModel(Resources.Plot_Di1InputTitle,
                    ParameterNames.DI1,
                    ToColor(0x999900),
                    CitizenId.TrandHALDI1),
                new TrandViewModel(Resources.Plot_Di2InputTitle,
                    ParameterNames.DI2,
                    ToColor(0x999999),
                    CitizenId.TrandHALDI2)
            };

            var digitalAxis = AxisDefine.DigitalAxis;
            var errorAxis = AxisDefine.ErrorAxis;
            var bypassAxis = AxisDefine.BypassAxis;

            // Series are placed on axes 0, 3, 4, 6, 7 and 8; axes 1, 2 and 5 are created but carry
            // no series in this constructor.
            Axes = new AxisViewModel[9];
            Axes[0] = new AxisViewModel();
            Axes[1] = new AxisViewModel();
            Axes[3] = new AxisViewModel(digitalAxis);
            Axes[4] = new AxisViewModel();
            Axes[2] = new AxisViewModel(errorAxis);
            Axes[5] = new AxisViewModel();
            Axes[6] = new AxisViewModel();
            Axes[7] = new AxisViewModel();
            Axes[8] = new AxisViewModel(bypassAxis);


            // Each series has the same index as its trend and subscribes to that trend's Taken
            // event.
            Series = new DataSeriesViewModel[trands.Length];

            // Series 11, the bypass state, uses the bypass axis and series 12 and 13, the digital
            // inputs, use the digital axis; the temperatures share axis 0 and the fan tachos share
            // axis 4.
            Series[11] = new DataSeriesViewModel(Axes[8], trands[11]);

            Series[12] = new DataSeriesViewModel(Axes[3], trands[12]);
            Series[13] = new DataSeriesViewModel(Axes[3], trands[13]);


            Series[0] = new DataSeriesViewModel(Axes[0], trands[0]);
            Series[1] = new DataSeriesViewModel(Axes[0], trands[1]);
            Series[2] = new DataSeriesViewModel(Axes[0], trands[2]);
            Series[3] = new DataSeriesViewModel(Axes[0], trands[3]);
            Series[4] = new DataSeriesViewModel(Axes[0], trands[4]);

            Series[5] = new DataSeriesViewModel(Axes[4], trands[5]);
            Series[6] = new DataSeriesViewModel(Axes[4], trands[6]);

            Series[7] = new DataSeriesViewModel(Axes[6], trands[7]);
            Series[9] = new DataSeriesViewModel(Axes[7], trands[9]);

            Series[8] = new DataSeriesViewModel(Axes[7], trands[8]);

            Series[10] = new DataSeriesViewModel(Axes[6], trands[10]);
        }

        #endregion Constructors

        #region Public properties

        public AxisViewModel[] Axes { get; }

        public uint MaxFanSpeed
        {
            get { return maxFanSpeed; }
            // Notifies only on an actual change.
            set
            {
                if (maxFanSpeed != value)
                {
                    maxFanSpeed = value;
                    RaisePropertyChanged(nameof(MaxFanSpeed));
                }
            }
        }

        /// <summary>
        /// Текущее значение режима чтения данных.
        /// </summary>
        public bool IsLiveRead
        {
            get { return isliveread; }
            // Unlike the other setters, this one raises PropertyChanged even when the value is
            // unchanged.
            set
            {
                isliveread = value;
                RaisePropertyChanged(nameof(IsLiveRead));
            }
        }

        public bool IsOldVersion
        {
            get { return isOldVersion; }
            set
            {
                // Series and Trends are raised as well so that bound views reread them. Set this
                // before adding data, because each sample is normalized once, when it is added.
                if (isOldVersion != value)
                {
                    isOldVersion = value;
                    RaisePropertyChanged(nameof(IsOldVersion));
                    RaisePropertyChanged(nameof(Series));
                    RaisePropertyChanged(nameof(Trends));
                }
            }
        }

        public ChartScrollViewModel ScrollViewModel { get; }

        public DataSeriesViewModel[] Series { get; }

        public IEnumerable<CharNormalDataModel> Graphs => graphs;

        public IEnumerable<TrandViewModel> Trends
        {
            // Builds a new array on every read. In the old version, removing index 11 shifts DI1
            // and DI2 down to positions 11 and 12, while Series still holds all 14 entries.
            get
            {
                var vmList = new List<TrandViewModel>(trands);
                if (IsOldVersion)
                {
                    vmList.RemoveAt(11);
                    return vmList.ToArray();
                }
                return vmList.ToArray();
            }
        }

        /// <summary>
        /// Set only by ScrollVmSlide, which also raises its change notification.
        /// </summary>
        public string BeginPartTimeStamp
        {
            get;
            private set;
        }

        public string EndPartTimeStamp
        {
            get;
            private set;
        }

        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Метод заполнения элементов модели графикав зависимости от версии настроек OnBoard
        /// </summary>

        public void Add(ChartDataModel cdm)
        {
            // The normalizer is chosen per call, so samples added before and after an IsOldVersion
            // change are normalized differently.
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

        public void Add(IEnumerable<ChartDataModel> cdms)
        {
            // A null argument throws before anything is added; an empty sequence still calls
            // Update with the unchanged count.
            if (cdms == null)
            {
                throw new ArgumentNullException("cdms");
            }
            foreach (var item in cdms)
            {
                if (IsOldVersion)
                {
                    source.Add(ChartDataFactory.NormalizeDataOld(item));
                }
                else
                {
                    source.Add(ChartDataFactory.NormalizeData(item));
                }
            }
            ScrollViewModel.Update(source.Count);
        }
        /// <summary>
        /// Метод для проверки наличия выбранных кривых
        /// </summary>
        public bool CheckChart()
        {
            // Returns true as soon as any trend in Trends is taken and false when none is. Trends
            // is rebuilt on each Count and ElementAt call, and in the old version the bypass trend
            // is never checked.
            if(Trends.Count()>0)
            {
                for (int i = 0; i < Trends.Count(); i++)
                {
                    if (Trends.ElementAt(i).IsTaken)
                        return true;
                }
            }
            return false;
        }

        // метод для смены названий кривых вентиляторов
        public void ChnageAB(SwicthAorBState AB)
        {
            // Names change only when the position differs from the stored one. A value other than
            // PositionA or PositionB renames nothing, but it is still stored.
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

        public void Clear()
        {
            // Update(0) passes the new count to the scroll model; graphs is not cleared here.
            source.Clear();
            ScrollViewModel.Update(source.Count);
        }

        public void UpdateTrands(uint value)
        {
            // Every call sets IsEnabled on all fourteen trends. Loop steps 0 and 1 map bits 2 and
            // 3 to DI1 and DI2 at 12 and 13. Steps 2 to 13 map bits 4 to 8 and then 11 to 17 onto
            // trends 0 to 11, and bits 9 and 10 are not read. For example, value 0x10 sets only
            // bit 4, which enables trend 0 and disables the rest.
            for (var i = 0; i < trands.Length; i++)
            {                
                switch (i)
                {
                    case 0:
                        trands[0 + 12].IsEnabled = ((value >> 2) & 1) == 1;
                        break;
                    case 1:
                        trands[1 + 12].IsEnabled = ((value >> 3) & 1) == 1;
                        break;
                    case 2:
                        trands[2 - 2].IsEnabled = ((value >> 4) & 1) == 1;
                        break;
                    case 3:
                        trands[3 - 2].IsEnabled = ((value >> 5) & 1) == 1;
                        break;
                    case 4:
                        trands[4 - 2].IsEnabled = ((value >> 6) & 1) == 1;
                        break;
                    case 5:
                        trands[5 - 2].IsEnabled = ((value >> 7) & 1) == 1;
                        break;
                    case 6:
                        trands[6 - 2].IsEnabled = ((value >> 8) & 1) == 1;
                        break;
                    case 7:
                        trands[7 - 2].IsEnabled = ((value >> 11) & 1) == 1;
                        break;
                    case 8:
                        trands[8 - 2].IsEnabled = ((value >> 12) & 1) == 1;
                        break;
                    case 9:
                        trands[9 - 2].IsEnabled = ((value >> 13) & 1) == 1;
                        break;
                    case 10:
                        trands[10 - 2].IsEnabled = ((value >> 14) & 1) == 1;
                        break;
                    case 11:
                        trands[11 - 2].IsEnabled = ((value >> 15) & 1) == 1;
                        break;
                    case 12:
                        trands[12 - 2].IsEnabled = ((value >> 16) & 1) == 1;
                        break;
                    case 13:
                        trands[13 - 2].IsEnabled = ((value >> 17) & 1) == 1;
                        break;
                    default:
                        continue;
                }
            }

            // Trends gets a new notification here; Series does not.
            RaisePropertyChanged(nameof(Trends));
        }

        #endregion Public methods

        #region Private methods

        private void ScrollVmScrolled(int part)
        {
            graphs.Clear();
            
            // For part 2, the range is indexes 40 up to but not including 61, which gives 21
            // points.
            var beginRange = part * ItemsPerPart;
            var endRange = beginRange + ItemsPerPart + 1;

            for (var i = beginRange; i < endRange; i++)
            {
                if (source.Count > i)
                {
                    graphs.Add(source[i]);
                }
                else
                {
                    // Positions past the data are filled with a blank sample stamped
                    // DateTime.MinValue, so the window always holds 21 points.
                    var cdm = new CharNormalDataModel();
                    cdm.SetTimeStamp(DateTime.MinValue);
                    graphs.Add(cdm);
                }
            }
        }


        private void ScrollVmSlide(int part)
        {
            var beginRange = part * ItemsPerPart;
            // Unlike ScrollVmScrolled, this uses 20 samples. With 30 samples and part 1, the begin
            // stamp comes from index 20, but the end stamp needs 40 samples, so it shows the
            // placeholder.
            var endRange = beginRange + ItemsPerPart;
            BeginPartTimeStamp =
                source.Count > beginRange ?
                    source[beginRange].TimeStampValue.ToString("yyyy.MM.dd HH:mm:ss") : ZeroTimeStamp;
            EndPartTimeStamp =
                source.Count >= endRange ?
                    source[endRange - 1].TimeStampValue.ToString("yyyy.MM.dd HH:mm:ss") : ZeroTimeStamp;
            RaisePropertyChanged(nameof(BeginPartTimeStamp));
            RaisePropertyChanged(nameof(EndPartTimeStamp));
        }

        private static Color ToColor(uint iCol)
        {
            // Reads iCol as 0xRRGGBB, with each byte cast keeping the low 8 bits, and always sets
            // alpha to 255. For example, 0xFF9900 gives red 255, green 153, blue 0.
            return Color.FromArgb(255, (byte)(iCol >> 16), (byte)(iCol >> 8), (byte)(iCol));
        }

        #endregion Private methods
    }
}
