/*
 * Backs the trend settings screen. Fourteen trend entries each tie a title, a device parameter, a
 * line color and a citizen id, and their IsTaken flags mirror bits of the device's history record
 * mask. SetDepending must be called to receive the mask and log interval from the data manager.
 * GetRtdbData packs the flags and interval back, and the save command passes that result to
 * SaveRequest listeners. Reading and writing share one bit map: trends 0–4 use bits 4–8, trends
 * 5–11 bits 11–17, trend 12 bit 2 and trend 13 bit 3.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;

using GalaSoft.MvvmLight.Command;

using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// ViewModal для настроек трэндов.
	/// </summary>
	public class PlotSettingsViewModal : SettingPartViewModel, Models.IRtdbDependent, Models.IRtdbUpdates
	{
		#region Fields

		/// <summary>
		/// Resolved from the Unity container when the view model is built.
		/// </summary>
		private readonly ISystemSettings systemSettings;
		private readonly TrandViewModel [] trands;
		private readonly ICommand saveIntervalCmd;

		#endregion // Fields

        #region ctor

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public PlotSettingsViewModal() : base(Policy.CitizenId.SettingPlot, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            saveIntervalCmd = new RelayCommand(OnSaveInterval);
            // Array order fixes each trend's bit in the history record mask, so inserting or
            // reordering entries changes which bit a trend reads and writes.
            trands = new[] { 
				new TrandViewModel(Properties.Resources.Plot_Hrc2TemperatureTitle, ParameterNames.InternalTemp2, ToColor(0xCCCC00), Policy.CitizenId.TrandRamIdxT5, Properties.Resources.Tool_Tip_Plot_Hrc2TemperatureTitle),
				new TrandViewModel(Properties.Resources.Plot_T1TemperatureTitle, ParameterNames.ActualTemp1, ToColor(0xFFCC00), Policy.CitizenId.TrandRamIdxT1),
				new TrandViewModel(Properties.Resources.Plot_T2TemperatureTitle, ParameterNames.ActualTemp2, ToColor(0xFF9900), Policy.CitizenId.TrandRamIdxT2),
				new TrandViewModel(Properties.Resources.Plot_T3TemperatureTitle, ParameterNames.ActualTemp3, ToColor(0xCC6600), Policy.CitizenId.TrandRamIdxT3),
				new TrandViewModel(Properties.Resources.Plot_T4TemperatureTitle, ParameterNames.ActualTemp4, ToColor(0xFF3300), Policy.CitizenId.TrandRamIdxT4),
				new TrandViewModel(Properties.Resources.Plot_Fan1TahoTitleA, ParameterNames.Fan1TachoValue, ToColor(0x3300FF), Policy.CitizenId.TrandHALTaho1),
				new TrandViewModel(Properties.Resources.Plot_Fan2TahoTitleA, ParameterNames.Fan2TachoValue, ToColor(0x336699), Policy.CitizenId.TrandHALTaho2),
				new TrandViewModel(Properties.Resources.Plot_RH3CorrectedTitle, ParameterNames.Rh3Corrected, ToColor(0x999900), Policy.CitizenId.TrandRamIdxRh3Corrected),

				new TrandViewModel(Properties.Resources.Plot_VOC, ParameterNames.vocDisplay, ToColor(0x666666),
					Policy.CitizenId.TrandVOC),

				new TrandViewModel(Properties.Resources.Plot_HAC_CO2Tltle, ParameterNames.HAC_CO2_Val, ToColor(0x000000),
					Policy.CitizenId.TrandHACCO2Val),

				new TrandViewModel(Properties.Resources.Plot_PreheaterDutyCycleTitle, ParameterNames.PreheaterDutyCycle, ToColor(0x33CCCC), Policy.CitizenId.TrandPreheaterDutyCycle),
				new TrandViewModel(Properties.Resources.Plot_BypassState, ParameterNames.ByPassDamperState, ToColor(0x339933), Policy.CitizenId.TrandHALByp_State),
				new TrandViewModel(Properties.Resources.Plot_Di1InputTitle, ParameterNames.DiscreteInput1, ToColor(0x999900), Policy.CitizenId.TrandHALDI1),
				new TrandViewModel(Properties.Resources.Plot_Di2InputTitle, ParameterNames.DiscreteInput2, ToColor(0x999999), Policy.CitizenId.TrandHALDI2)
			};
        }

        #endregion //ctor

        #region TrandsList

        /// <summary>
		/// Свойство содержит коллекцию трэндов.
		/// </summary>
		public IEnumerable<TrandViewModel> Trends
		{
			get
			{
				return trands;
			}
		}

		#endregion TrandsList

		#region SettingPartViewModel overrides
		
		/// <summary>
		/// Установить зависимые параметры.
		/// </summary>
		/// <param name="dataManager">Менеджер данных.</param>
		public void SetDepending(Models.DataManager dataManager)
		{
			// Sets each trend's IsTaken from one mask bit. Example: mask 0x30 has bits 4 and 5
			// set, so trends 0 and 1 are taken and all others are cleared.
			dataManager.HistoryRecordMask.Changed += () =>
				{
					var mask = dataManager.HistoryRecordMask.Value;
					for (var trandNumber = 0; trandNumber < trands.Length; trandNumber++)
					{
						// The loop counter selects the case, not the trend. Each case writes one
						// fixed trend, and together the 14 cases cover every trend once.
						switch (trandNumber)
						{
							case 0:
								trands[12].IsTaken = ((mask >> 2) & 0x01) == 0x01;
								break;
							case 1:
								trands[13].IsTaken = ((mask >> 3) & 0x01) == 0x01;
								break;

							case 2:
								trands[0].IsTaken = ((mask >> 4) & 0x01) == 0x01;
								break;
							case 3:
								trands[1].IsTaken = ((mask >> 5) & 0x01) == 0x01;
								break;
							case 4:
								trands[2].IsTaken = ((mask >> 6) & 0x01) == 0x01;
								break;
							case 5:
								trands[3].IsTaken = ((mask >> 7) & 0x01) == 0x01;
								break;
							case 6:
								trands[4].IsTaken = ((mask >> 8) & 0x01) == 0x01;
								break;
							case 7:
								trands[5].IsTaken = ((mask >> 11) & 0x01) == 0x01;
								break;
							case 8:
								trands[6].IsTaken = ((mask >> 12) & 0x01) == 0x01;
								break;
							case 9:
								trands[7].IsTaken = ((mask >> 13) & 0x01) == 0x01;
								break;
							case 10:
								trands[8].IsTaken = ((mask >> 14) & 0x01) == 0x01;
								break;
							case 11:
								trands[9].IsTaken = ((mask >> 15) & 0x01) == 0x01;
								break;
							case 12:
								trands[10].IsTaken = ((mask >> 16) & 0x01) == 0x01;
								break;
								

							case 13:
								trands[11].IsTaken = ((mask >> 17) & 0x01) == 0x01;
								break;
						}
					}

					// One notification for the whole collection after all flags are set.
					RaisePropertyChanged("Trends");
				};

			// thistoryInterval keeps the last interval the device reported. HistoryInterval is
			// overwritten only when that device value changes, so a value edited on screen
			// survives repeated reports of the same device value.
			dataManager.HistoryLogInterval.Changed += () =>
			{
				if (thistoryInterval != dataManager.HistoryLogInterval.Value)
				{
					thistoryInterval = dataManager.HistoryLogInterval.Value;
					HistoryInterval = thistoryInterval;
					RaisePropertyChanged("HistoryInterval");
				}
			};
		}

		#region SettingPartViewModel members

		/// <summary>
		/// Получить список параметров, который влияют на вызмешение параметров.
		/// </summary>
		/// <returns>Список параметров.</returns>
		public IEnumerable<ParameterNames> GetDependending()
		{
			return new [] { ParameterNames.HistoryRecordMask, ParameterNames.HistoryInterval, };
		}
		
		/// <summary>
		/// Обновить значения параметров.
		/// </summary>
		/// <returns> Набор изменённых параметров.</returns>
		public IEnumerable<ParameterRawData> GetRtdbData()
		{
			// Builds the mask from the flags with the same bit map as SetDepending. Each trend
			// adds its bit at most once, so addition acts as a bitwise or. Example: trends 0 and
			// 12 taken give 16 + 4 = 20.
			var mask = 0u;
			for (var i = 0; i < trands.Length; i++)
			{
				if (trands[i].IsTaken)
				{
					switch (i)
					{
						case 0:
							mask += (1 << 4);
							break;
						case 1:
							mask += (1 << 5);
							break;
						case 2:
							mask += (1 << 6);
							break;
						case 3:
							mask += (1 << 7);
							break;
						case 4:
							mask += (1 << 8);
							break;
						case 5:
							mask += (1 << 11);
							break;
						case 6:
							mask += (1 << 12);
							break;
						case 7:
							mask += (1 << 13);
							break;
						case 8:
							mask += (1 << 14);
							break;
						case 9:
							mask += (1 << 15);
							break;
						case 10:
							mask += (1 << 16);
							break;
						case 11:
							mask += (1 << 17);
							break;
						case 12:
							mask += (1 << 2);
							break;
						case 13:
							mask += (1 << 3);
							break;
					}
				}
			}

			// The mask and the interval are returned together, so saving the interval also writes
			// the current trend selection.
			return new[]
			{   
				new ParameterRawData(ParameterNames.HistoryRecordMask, RtdbDataConverter.ToRaw(mask)),
				new ParameterRawData(ParameterNames.HistoryInterval, RtdbDataConverter.ToRaw(HistoryInterval)),
			};
		}

		#endregion


		#endregion // SettingPartViewModel overrides

		#region HistoryInterval

		/// <summary>
		/// Both start at 1: thistoryInterval is the last device value, and historyInterval is the
		/// value bound to the screen and written on save.
		/// </summary>
		private uint thistoryInterval = 1;
		private uint historyInterval = 1;

		/// <summary>
		/// Свойство содержит Интервал записи истории.
		/// </summary>
		public uint HistoryInterval
		{
			get
			{
				return historyInterval;
			}

			set
			{
				if (historyInterval != value)
				{
					historyInterval = value;
					RaisePropertyChanged("HistoryInterval");
				}
			}
		}

		#endregion HistoryInterval

        #region IsOldVersion

        /// <summary>
        /// Старая версия
        /// </summary>
        public bool IsOldVersion
        {
            get; set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Метод преобразует 24 битный код цвета в структуру Color.
        /// </summary>
        /// <param name="iCol">Цвет в формате 0x00rrggbb.</param>
        /// <returns>Цвет в формате структуры Color.</returns>
        private static Color ToColor(uint iCol)
		{
			// Alpha is fixed at 0xFF, and each byte cast keeps only the low eight bits. Example:
			// 0xFF9900 gives red 0xFF, green 0x99 and blue 0x00.
			return Color.FromArgb(0xFF, (byte)(iCol >> 0x10), (byte)(iCol >> 8), (byte)(iCol));
		}
		#endregion //Methods

		#region Save Command

		/// <summary>
		/// Свойство возвращает команду "Записать интервал порт" в виде интерфейса ICommand.
		/// </summary>
		public ICommand SaveIntervalCommand
		{
			get
			{
				return saveIntervalCmd;
			}
		}

		/// <summary>
		/// Метод вызывется для записи параметра Интервал записи истории.
		/// </summary>
		private void OnSaveInterval()
		{
			// Sends the full parameter set from GetRtdbData, not only the interval.
			var data = GetRtdbData();
			if (data != null)
			{
				OnSaveRequest(data);
			}
		}

		/// <summary>
		/// Событие запроса на запись параметров.
		/// </summary>
		public event Action<IEnumerable<ParameterRawData>> SaveRequest;

		/// <summary>
		/// Вызывает событие SaveRequest, для записи параметров.
		/// </summary>
		/// <param name="prmRawData">Список параметров для записи.</param>
		private void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
		{
			// Copies the handler into a local before the null check so the check and the call use
			// the same delegate.
			var saveRequest = SaveRequest;
			if (saveRequest != null) saveRequest(prmRawData);
		}

		#endregion Save Command
	}
}
