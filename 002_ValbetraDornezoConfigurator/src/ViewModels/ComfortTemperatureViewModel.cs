/*
 * Holds the comfort temperature settings: an enable flag plus four range settings for the supply
 * delta low and high limits, the proportional band and the extract fan increase. SetDepending
 * copies board values in through the double wrapper properties, which notify both the wrapper name
 * and the range setting name. GetRtdbData sends the current values back as raw parameters. OnReset
 * resets through the base class only when the customer reset type is 0.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Policy;
using Unity;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ComfortTemperatureViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings systemSettings;

        private bool comfortTempEnable;

        public ComfortTemperatureViewModel()
            : base(CitizenId.SettingComfortTemperature, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            // Fixed ranges are set here rather than taken from the customer settings; both supply
            // delta limits share the 1 to 8 range with one decimal and start at 1 and 4.
            ComfortTempLowLimit = new RangeSettingViewModel
            {
                Minimum = 1,
                Maximum = 8,
                Value = 1,
                Exponent = 0.5,
                ValueFormat = "0.0"
            };

            ComfortTempHighLimit = new RangeSettingViewModel
            {
                Minimum = 1,
                Maximum = 8,
                Value = 4,
                Exponent = 0.5,
                ValueFormat = "0.0"
            };

            // The fan increase is a whole number from 1 to 100, starting at 40.
            ComfortTempExtFan = new RangeSettingViewModel
            {
                Minimum = 1,
                Maximum = 100,
                Value = 40,
                Exponent = 1,
                ValueFormat = "0"
            };

            // The band runs from 0.5 to 5 with one decimal.
            ComfortTempBand = new RangeSettingViewModel
            {
                Minimum = 0.5,
                Maximum = 5,
                Value = 1,
                Exponent = 0.5,
                ValueFormat = "0.0"
            };
        }

        public bool ComfortTempEnable
        {
            get
            {
                return comfortTempEnable;
            }

            // No equality check, so every set, including repeated board values, raises a change
            // notice.
            set
            {
                comfortTempEnable = value;
                RaisePropertyChanged("ComfortTempEnable");
            }
        }

        /// <summary>
        /// Reads and writes the range setting's Value and raises both names, so bindings to the
        /// number and to the range setting both refresh.
        /// </summary>
        public double ComfortTempExtractFanRpmIncrease
        {
            get
            {
                return ComfortTempExtFan.Value;
            }

            set
            {
                ComfortTempExtFan.Value = value;
                RaisePropertyChanged("ComfortTempExtractFanRpmIncrease");
                RaisePropertyChanged("ComfortTempExtFan");
            }
        }

        public double ComfortTempSupplyDeltaHighLimit
        {
            get
            {
                return ComfortTempHighLimit.Value;
            }

            set
            {
                ComfortTempHighLimit.Value = value;
                RaisePropertyChanged("ComfortTempSupplyDeltaHighLimit");
                RaisePropertyChanged("ComfortTempHighLimit");
            }
        }

        public double ComfortTempSupplyDeltaLowLimit
        {
            get
            {
                return ComfortTempLowLimit.Value;
            }

            set
            {
                ComfortTempLowLimit.Value = value;
                RaisePropertyChanged("ComfortTempSupplyDeltaLowLimit");
                RaisePropertyChanged("ComfortTempLowLimit");
            }
        }

        public double ComfortTempSupplyLimitPband
        {
            get
            {
                return ComfortTempBand.Value;
            }

            set
            {
                ComfortTempBand.Value = value;
                RaisePropertyChanged("ComfortTempSupplyLimitPband");
                RaisePropertyChanged("ComfortTempBand");
            }
        }

        public RangeSettingViewModel ComfortTempBand { get; }

        public RangeSettingViewModel ComfortTempExtFan { get; }

        public RangeSettingViewModel ComfortTempHighLimit { get; }

        public RangeSettingViewModel ComfortTempLowLimit { get; }

        /// <summary>
        /// Board changes are assigned through the wrapper properties rather than the range
        /// settings, so the wrapper notices are raised as well.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            dataManager.ComfortTempEnable.Changed += delegate
            {
                ComfortTempEnable = dataManager.ComfortTempEnable.Value;
            };

            dataManager.ComfortTempSupplyDeltaLowLimit.Changed += delegate
            {
                ComfortTempSupplyDeltaLowLimit = dataManager.ComfortTempSupplyDeltaLowLimit.Value;
            };

            dataManager.ComfortTempSupplyDeltaHighLimit.Changed += delegate
            {
                ComfortTempSupplyDeltaHighLimit = dataManager.ComfortTempSupplyDeltaHighLimit.Value;
            };

            dataManager.ComfortTempSupplyLimitPband.Changed += delegate
            {
                ComfortTempSupplyLimitPband = dataManager.ComfortTempSupplyLimitPband.Value;
            };

            dataManager.ComfortTempExtractFanRpmIncrease.Changed += delegate
            {
                ComfortTempExtractFanRpmIncrease = dataManager.ComfortTempExtractFanRpmIncrease.Value;
            };
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // These are the same five parameters that GetRtdbData writes.
            return new[]
            {
                ParameterNames.prmComfortTempEnable,
                ParameterNames.prmComfortTempSupplyDeltaLowLimit,
                ParameterNames.prmComfortTempSupplyDeltaHighLimit,
                ParameterNames.prmComfortTempExtractFanRpmIncrease,
                ParameterNames.prmComfortTempSupplyLimitPband
            };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // The flag goes out as 1 or 0, and the fan increase is cast to uint, which drops any
            // fraction (40.7 becomes 40); the other values are sent as doubles.
            return new[]
            {
                new ParameterRawData(
                    ParameterNames.prmComfortTempEnable,
                        (ComfortTempEnable == true ? 1 : 0).ToRaw()),
                new ParameterRawData(
                    ParameterNames.prmComfortTempSupplyDeltaLowLimit,
                        ComfortTempSupplyDeltaLowLimit.ToRaw()),
                new ParameterRawData(
                    ParameterNames.prmComfortTempSupplyDeltaHighLimit,
                        ComfortTempSupplyDeltaHighLimit.ToRaw()),
                new ParameterRawData(
                    ParameterNames.prmComfortTempExtractFanRpmIncrease,
                        ((uint)ComfortTempExtractFanRpmIncrease).ToRaw()),
                new ParameterRawData(
                    ParameterNames.prmComfortTempSupplyLimitPband,
                        ComfortTempSupplyLimitPband.ToRaw())
            };
        }

        /// <summary>
        /// For any reset type other than 0 this does nothing, so the current values stay.
        /// </summary>
        public override void OnReset()
        {
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
            }
        }
    }
}
