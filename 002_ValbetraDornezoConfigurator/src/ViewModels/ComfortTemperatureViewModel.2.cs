using System.Collections.Generic;

using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// Comfort temperature settings exchanged with the parameter database. GetDependending and
	/// GetRtdbData list the same five parameters; keep both lists in step when adding one.
	/// </summary>
	public class ComfortTemperatureViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
	{
		#region Interface:ISystemSettings

		/// <summary>
		/// Reference to global interface 'ISystemSettings'. 
		/// </summary>
		private readonly ISystemSettings systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

		#endregion

		public ComfortTemperatureViewModel() 
			: base(CitizenId.SettingComfortTemperature, ResetSettingsAvailable.Allowed) {}

		/// <summary>
		/// Actions on reset.
		/// </summary>
		public override void OnReset()
		{
			// Only a factory reset restores defaults; any other reset type keeps the current
			// values.
			if (systemSettings.CustomerSettings.TypeReset == TypeReset.Factory)
			{
				base.OnReset();
			}
		}

		/// <summary>
		/// Gets or sets comfort temperature setting is Enable.
		/// </summary>
		public bool ComfortTempEnable
		{
			get => comfortTempEnable;
			set
			{
				// No equality check, so every assignment, including each database change, raises
				// PropertyChanged.
				comfortTempEnable = value;
				RaisePropertyChanged("ComfortTempEnable");
			}
		}

		/// <summary>
		/// Gets or sets comfort temperature  low limit.
		/// </summary>
		public double ComfortTempSupplyDeltaLowLimit
		{
			get => comfortTempLowLimit.Value; 
			set
			{
				comfortTempLowLimit.Value = value;
				RaisePropertyChanged("ComfortTempSupplyDeltaLowLimit");
				// Also raises the name of the RangeSettingViewModel that holds the value, so
				// bindings to either name refresh.
				RaisePropertyChanged("ComfortTempLowLimit");
			}
		}

		/// <summary>
		///  Gets or sets comfort temperature  high limit.
		/// </summary>
		public double ComfortTempSupplyDeltaHighLimit
		{
			get => comfortTempHighLimit.Value;
			set
			{
				comfortTempHighLimit.Value = value;
				RaisePropertyChanged("ComfortTempSupplyDeltaHighLimit");
				RaisePropertyChanged("ComfortTempHighLimit");
			}
		}

		/// <summary>
		/// Gets or sets comfort temperature  P-band.
		/// </summary>
		public double ComfortTempSupplyLimitPband
		{
			get => comfortTempBand.Value;
			set
			{
				comfortTempBand.Value = value;
				RaisePropertyChanged("ComfortTempSupplyLimitPband");
				RaisePropertyChanged("ComfortTempBand");
			}
		}

		/// <summary>
		/// Gets or sets comfort temperature extract fan speed increase.
		/// </summary>
		public double ComfortTempExtractFanRpmIncrease
		{
			get => comfortTempExtFan.Value;
			set
			{
				comfortTempExtFan.Value = value;
				RaisePropertyChanged("ComfortTempExtractFanRpmIncrease");
				RaisePropertyChanged("ComfortTempExtFan");
			}
		}

		/// <summary>
		/// Viewmodel of comfort temperature low limit
		/// </summary>
		public RangeSettingViewModel ComfortTempLowLimit => comfortTempLowLimit;

		/// <summary>
		/// Viewmodel of comfort temperature high limit
		/// </summary>
		public RangeSettingViewModel ComfortTempHighLimit => comfortTempHighLimit;

		/// <summary>
		/// Viewmodel of comfort temperature speed increase
		/// </summary>
		public RangeSettingViewModel ComfortTempExtFan => comfortTempExtFan;

		/// <summary>
		/// Viewmodel of comfort temperature water valve P-band
		/// </summary>
		public RangeSettingViewModel ComfortTempBand => comfortTempBand;

		/// <summary>
		/// Set data manager
		/// </summary>
		/// <param name="dataManager"></param>
		public void SetDepending(DataManager dataManager)
		{
			// Handlers stay attached for the life of the data manager; calling this twice
			// subscribes each handler twice.
			dataManager.ComfortTempEnable.Changed += () => ComfortTempEnable = dataManager.ComfortTempEnable.Value;
			dataManager.ComfortTempSupplyDeltaLowLimit.Changed += () => ComfortTempSupplyDeltaLowLimit = dataManager.ComfortTempSupplyDeltaLowLimit.Value;
			dataManager.ComfortTempSupplyDeltaHighLimit.Changed += () => ComfortTempSupplyDeltaHighLimit = dataManager.ComfortTempSupplyDeltaHighLimit.Value;
			dataManager.ComfortTempSupplyLimitPband.Changed += () => ComfortTempSupplyLimitPband = dataManager.ComfortTempSupplyLimitPband.Value;
			dataManager.ComfortTempExtractFanRpmIncrease.Changed += () => ComfortTempExtractFanRpmIncrease = dataManager.ComfortTempExtractFanRpmIncrease.Value;
		}

		/// <summary>
		/// Gets objects of depending.
		/// </summary>
		public IEnumerable<ParameterNames> GetDependending()
		{
			return new[]
			{
				ParameterNames.SetupComfortTemperatureHeatingEnable,
				ParameterNames.SetupHeatingSupplyFlowTemperature,
				ParameterNames.SetupHeatingSupplyFlowTemperatureHighLimit,
				ParameterNames.SetupHeatingSupplyFlowTemperatureFanRpmIncrease,
				ParameterNames.SetupHeatingSupplyFlowTemperatureWaterValvePband
			};
		}

		/// <summary>
		/// Gets data with RTDB format. Ready to write.
		/// </summary>
		public IEnumerable<ParameterRawData> GetRtdbData()
		{
			// Order and names match GetDependending. Enable is written as 1 or 0. The fan increase
			// is cast to uint, which drops the fraction: 40.7 is written as 40.
			return new[]
			{
				new ParameterRawData(ParameterNames.SetupComfortTemperatureHeatingEnable, RtdbDataConverter.ToRaw(ComfortTempEnable ? 1 : 0)),
				new ParameterRawData(ParameterNames.SetupHeatingSupplyFlowTemperature, RtdbDataConverter.ToRaw(ComfortTempSupplyDeltaLowLimit)),
				new ParameterRawData(ParameterNames.SetupHeatingSupplyFlowTemperatureHighLimit, RtdbDataConverter.ToRaw(ComfortTempSupplyDeltaHighLimit)),
				new ParameterRawData(ParameterNames.SetupHeatingSupplyFlowTemperatureFanRpmIncrease, RtdbDataConverter.ToRaw((uint)ComfortTempExtractFanRpmIncrease)),
				new ParameterRawData(ParameterNames.SetupHeatingSupplyFlowTemperatureWaterValvePband, RtdbDataConverter.ToRaw(ComfortTempSupplyLimitPband)),
			};
		}

		/// <summary>
		/// Defaults until the database reports values: low limit 1, high limit 4, fan increase 40,
		/// P-band 1.
		/// </summary>
		private readonly RangeSettingViewModel comfortTempLowLimit = 
			new RangeSettingViewModel
			{
				Minimum = 1d,
				Maximum = 8d,
				Value = 1,
				Exponent = 0.5,
				ValueFormat = "0.0",
			};

		private readonly RangeSettingViewModel comfortTempHighLimit =
			new RangeSettingViewModel
			{
				Minimum = 1d,
				Maximum = 8d,
				Value = 4,
				Exponent = 0.5,
				ValueFormat = "0.0"
			};

		private readonly RangeSettingViewModel comfortTempExtFan =
			new RangeSettingViewModel
			{
				Minimum = 1d,
				Maximum = 100d,
				Value = 40,
				Exponent = 1,
				ValueFormat = "0",
			};

		private readonly RangeSettingViewModel comfortTempBand =
			new RangeSettingViewModel
			{
				Minimum = 0.5,
				Maximum = 5d,
				Value = 1,
				Exponent = 0.5,
				ValueFormat = "0.0",
			};
		
		/// <summary>
		/// False until the data manager reports the stored setting.
		/// </summary>
		private bool comfortTempEnable;
	}
}
