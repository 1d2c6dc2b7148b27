/*
 * Backs the auto-setpoint settings page: it holds the RH setpoints, VOC and CO2 thresholds, demand
 * temperature band and bypass values shown to the user, fills them from the real-time database's
 * data manager, and packs them back into raw parameters for writing. SetDepending hooks one
 * handler per watched parameter; those handlers push values into the properties, the five fan-step
 * models and the two current threshold columns, and raise the change names the view binds to. The
 * VOC and CO2 thresholds are picked from the customer setpoint table by a level: from the Voc and
 * CO2 lists, or, once IsSummerWinterBypass is set from the firmware version, from the RVoc and
 * RCO2 integers. GetRtdbData and UpadteValues re-pick both columns from that level before use, and
 * keep a CO2 column that matches no table column while Userdefined is true. The fan list stays
 * empty until the firmware version event calls BoardSystemHandle.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Auto-adjust setpoint settings.
    /// </summary>
    public class AutoSetpointSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        /// <summary>
        /// Five fan-step models, one per demand fan-speed parameter; the speed-ratio properties and
        /// ratio texts read their SpeedRatio, and the RefValCalibr handlers give all five the same
        /// reference values.
        /// </summary>
        private readonly FanStepViewModel _fanco2Setting;
        private readonly FanStepViewModel _fanDemandSetting;
        private readonly FanStepViewModel _fanHumiditySetting;
        private readonly FanStepViewModel _fanTemperatureSetting;
        private readonly FanStepViewModel _fanvocSetting;
        private readonly ISystemSettings _systemSettings;
        /// <summary>
        /// Backing list for FansMode; it is empty until BoardSystemHandle fills it, which happens
        /// when the firmware version arrives.
        /// </summary>
        private readonly ObservableCollection<FanStepViewModel> _fansmode;
        /// <summary>
        /// Bypass temperatures and PBand feed BypassTmaxPBand, BypassTmaxSummerPBand and the two
        /// range strings; they keep these start values until the BypassTmax, BypassTmaxSummer or
        /// DemandTempControllerPBand events set them.
        /// </summary>
        private float _bypasstmax = 88.0f;
        private float _bypasstmaxsummer = 88.0f;
        private float _pband = 88.0f;
        private bool _cO2Enabled;
        private bool _demandTempControllerEnable;
        private bool _isSummerWinterBypass;
        private bool _rHEnabled;
        private bool _userdefined;
        private bool _vOcEnabled;
        /// <summary>
        /// Current VOC column (read through its Voc part) and current CO2 column (read through its
        /// Co2 part); the pickers may replace either with a column of _setpointsTable, and the
        /// VocSetpoint handler writes read thresholds into them.
        /// </summary>
        private Table.Collumn _currentSetpointState;
        private Table.Collumn _currentSetpointStateCo2;
        /// <summary>
        /// Customer setpoint table whose Low, Medium and High columns are the levels the lists and
        /// the RVoc/RCO2 integers choose, and against which GetSetPoint, GetSetPointCO2 and
        /// GetUserSetPointCO2 compare read thresholds.
        /// </summary>
        private readonly Table _setpointsTable;
        /// <summary>
        /// Reference values last handed to every fan step; each takes the plain RefValEx or
        /// RefValSupl value instead when its calibrated parameter reads 0.
        /// </summary>
        private uint _refValCalibrEx;
        private uint _refValCalibrSupl;

        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="AutoSetpointSettingsViewModel"/> class.
        /// </summary>
        public AutoSetpointSettingsViewModel()
            : base(CitizenId.SettingAutoSetpointDemand, ResetSettingsAvailable.Allowed)
        {
            // ISystemSettings is resolved from the Unity container held by Core.InstanceManager,
            // so it must be registered there before this constructor runs, or Resolve throws.
            _systemSettings = Core.InstanceManager.Container.Resolve<ISystemSettings>();
            _setpointsTable = _systemSettings.CustomerSettings.SetpointsTable;
            // The RH setpoint editors are taken from the customer settings rather than built here,
            // so they carry whatever range, format and Default those settings give them.
            Rh = _systemSettings.CustomerSettings.SetDemand;
            RhSummer = _systemSettings.CustomerSettings.SetDemandSummer;

            Voc = new VocSetpointViewModelManager();
            CO2 = new CO2SetpointViewModelManager();

            RVoc = new RangeSettingTextViewModel();
            RCO2 = new RangeSettingTextViewModel();
            // Demand temperature band editor from 0.5 to 5.0, shown with one decimal, starting at
            // 0.5 until the DemandTempControllerPBand event sets it.
            DemandPBand = new RangeSettingViewModel
            {
                Minimum = 0.5,
                Maximum = 5.0,
                Exponent = 0.5,
                Value = 0.5,
                ValueFormat = "0.0"
            };

            // A read request on either level editor runs UpadteValues, which re-picks both
            // threshold columns and refreshes every bound threshold text.
            this.RVoc.ReadRequest += () => UpadteValues();
            this.RCO2.ReadRequest += () => UpadteValues();
            // The level chosen in the VOC and CO2 lists is the level that RVoc and RCO2 give the
            // columns from firmware 0x260 on.
            this.Voc.Changed += item => RVoc.Value = (int)item.Value;
            this.CO2.Changed += item => RCO2.Value = (int)item.Value;
            // A read request on the band editor copies its value into PBand, so the bypass band
            // ends and range strings follow.
            this.DemandPBand.ReadRequest += () => UpadteValuesPBand();

            // Both columns start empty and get thresholds from the VocSetpoint event, from
            // OnReset, or by being swapped for a table column when a picker runs.
            _currentSetpointState = new Table.Collumn();
            _currentSetpointStateCo2 = new Table.Collumn();
            _fansmode = new ObservableCollection<FanStepViewModel>();
            // Each fan step is bound to its speed parameter and caption, editable and with
            // IsOldVersion off; they join FansMode only in BoardSystemHandle.
            _fanco2Setting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandCO2, Resources.Settings_System_FanCO2Caption) { IsEditable = true, IsOldVersion = false };
            _fanDemandSetting = new FanStepViewModel(ParameterNames.FanSpeedMinInDemand, Resources.Settings_System_FanDemandCaption) { IsEditable = true, IsOldVersion = false };
            _fanHumiditySetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandRH, Resources.Settings_System_FanHumidityCaption) { IsEditable = true, IsOldVersion = false };
            _fanTemperatureSetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandTemp, Resources.Settings_System_FanTemperatureCaption) { IsEditable = true, IsOldVersion = false };
            _fanvocSetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandVOC, Resources.Settings_System_FanVOCCaption) { IsEditable = true, IsOldVersion = false };
        }

        /// <summary>
        /// Gets a value indicating enable CO2
        /// </summary>
        /// <value><c>true</c> if CO2Enabled; otherwize, <c>false</c>.</value>
        public bool CO2Enabled
        {
            get { return _cO2Enabled; }
            // The three sensor flags raise PropertyChanged on every set, even with an unchanged
            // value, unlike the flags below that compare first.
            set
            {
                _cO2Enabled = value;
                RaisePropertyChanged("CO2Enabled");
            }
        }

        ///  <summary>
        ///  Gets or sets a value indicating whether to enable DemandTempControllerEnable.
        ///  </summary>
        ///  <value><c>true</c> if DemandTempControllerEnable; otherwise, <c>false</c>.</value>
        public bool DemandTempControllerEnable
        {
            get { return _demandTempControllerEnable; }
            set
            {
                // Raises only on a real change, so repeated device events with the same value
                // cause no view refresh.
                if (_demandTempControllerEnable != value)
                {
                    _demandTempControllerEnable = value;
                    RaisePropertyChanged("DemandTempControllerEnable");
                }
            }
        }

        ///  <summary>
        ///  Gets or sets a value indicating whether to enable IsSummerWinterBypass.
        ///  </summary>
        ///  <value><c>true</c> if IsSummerWinterBypass; otherwise, <c>false</c>.</value>
        public bool IsSummerWinterBypass
        {
            get { return _isSummerWinterBypass; }
            set
            {
                if (_isSummerWinterBypass != value)
                {
                    _isSummerWinterBypass = value;
                    RaisePropertyChanged("IsSummerWinterBypass");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating enable RH
        /// </summary>
        /// <value><c>true</c> if RHEnabled; otherwize, <c>false</c>.</value>
        public bool RHEnabled
        {
            get { return _rHEnabled; }
            set
            {
                _rHEnabled = value;
                RaisePropertyChanged("RHEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the setpoints are user-overloded
        /// </summary>
        /// <value><c>true</c> if Userdefined; otherwise, <c>false</c>.</value>
        public bool Userdefined
        {
            get { return _userdefined; }
            set
            {
                // Switching back to table values re-picks the CO2 column at once: by the RCO2
                // integer when IsSummerWinterBypass is set, otherwise by the CO2 list selection.
                // Switching to true keeps the column exactly as it stands, so read or edited
                // thresholds survive.
                if (this._userdefined != value)
                {
                    this._userdefined = value;
                    if (!this._userdefined)
                    {
                        if (_isSummerWinterBypass)
                        {
                            _currentSetpointStateCo2 = GetTableColumnCO2R();
                        }
                        else
                        {
                            _currentSetpointStateCo2 = GetTableColumnCO2();
                        }
                    }
                    // CO2Enabled and every CO2 threshold property are raised as well, because the
                    // column behind them may just have been replaced.
                    RaisePropertyChanged("Userdefined");
                    RaisePropertyChanged("CO2Enabled");
                    RaisePropertyChanged("CO2_Low");
                    RaisePropertyChanged("CO2_Medium");
                    RaisePropertyChanged("CO2_High");
                    RaisePropertyChanged("CO2_MinToNominal");
                    RaisePropertyChanged("CO2_NominalToMax");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating enable VOC
        /// </summary>
        /// <value><c>true</c> if VOCEnabled; otherwize, <c>false</c>.</value>
        public bool VOCEnabled
        {
            get { return _vOcEnabled; }
            set
            {
                _vOcEnabled = value;
                RaisePropertyChanged("VOCEnabled");
            }
        }

        /// <summary>
        /// Speed ratios are read live from the fan steps; they change through UpdateValue and the
        /// reference-value setters in the SetDepending handlers, which raise these names by hand
        /// since the steps' own notifications do not reach this view model's names.
        /// </summary>
        public byte CO2SpeedRatio
        {
            get { return _fanco2Setting.SpeedRatio; }
        }

        public byte DemandMinSpeedRatio
        {
            get { return _fanDemandSetting.SpeedRatio; }
        }

        public byte HumiditySpeedRatio
        {
            get { return _fanHumiditySetting.SpeedRatio; }
        }

        public byte TemperatureSpeedRatio
        {
            get { return _fanTemperatureSetting.SpeedRatio; }
        }

        public byte VOCSpeedRatio
        {
            get { return _fanvocSetting.SpeedRatio; }
        }

        public CO2SetpointViewModelManager CO2 { get; }

        public float BypassTmax
        {
            get
            {
                return this._bypasstmax;
            }
            set
            {
                // Every set raises the band ends and range strings of both seasons, since each of
                // them reads either bypass value together with PBand.
                this._bypasstmax = value;
                this.RaisePropertyChanged("BypassTmax");
                this.RaisePropertyChanged("BypassTmaxSummerPBand");
                this.RaisePropertyChanged("BypassTmaxPBand");
                this.RaisePropertyChanged("BypassTmaxRange");
                this.RaisePropertyChanged("BypassTmaxSummerRange");
            }
        }

        /// <summary>
        /// Upper end of the bypass band: with BypassTmax 20 and PBand 2 it gives 22.
        /// </summary>
        public float BypassTmaxPBand
        {
            get
            {
                return this._bypasstmax + this.PBand;
            }
        }

        public float BypassTmaxSummer
        {
            get
            {
                return this._bypasstmaxsummer;
            }
            set
            {
                this._bypasstmaxsummer = value;
                this.RaisePropertyChanged("BypassTmaxSummer");
                this.RaisePropertyChanged("BypassTmaxSummerPBand");
                this.RaisePropertyChanged("BypassTmaxPBand");
                this.RaisePropertyChanged("BypassTmaxRange");
                this.RaisePropertyChanged("BypassTmaxSummerRange");
            }
        }

        public float BypassTmaxSummerPBand
        {
            get
            {
                return this._bypasstmaxsummer + this.PBand;
            }
        }

        public float PBand
        {
            get
            {
                return this._pband;
            }
            set
            {
                this._pband = value;
                this.RaisePropertyChanged("PBand");
                this.RaisePropertyChanged("BypassTmaxSummerPBand");
                this.RaisePropertyChanged("BypassTmaxPBand");
                this.RaisePropertyChanged("BypassTmaxRange");
                this.RaisePropertyChanged("BypassTmaxSummerRange");
            }
        }

        /// <summary>
        /// Exposed as IEnumerable, yet the object is still the ObservableCollection, so bindings
        /// keep receiving its collection-change notifications when BoardSystemHandle clears and
        /// refills it.
        /// </summary>
        public IEnumerable<FanStepViewModel> FansMode { get { return this._fansmode; } }

        public RangeSettingTextViewModel RCO2 { get; }

        public RangeSettingTextViewModel RVoc { get; }

        public RangeSettingViewModel DemandPBand { get; }

        public RangeSettingViewModel Rh { get; }

        public RangeSettingViewModel RhSummer { get; }

        public string BypassTmaxRange
        {
            get
            {
                // Range between the bypass temperature and the band end, each moved inward by 0.1:
                // with BypassTmax 20 and PBand 2 it reads about "20.1...21.9", float rounding
                // aside.
                return String.Format("{0}...{1}", this._bypasstmax + 0.1f, this._bypasstmax - 0.1f + this.PBand);
            }
        }

        public string BypassTmaxSummerRange
        {
            get
            {
                return String.Format("{0}...{1}", this._bypasstmaxsummer + 0.1f, this._bypasstmaxsummer - 0.1f + this.PBand);
            }
        }

        public string CO2_MinToNominal
        {
            // Open span between the low and medium CO2 thresholds, both ends excluded: with Ppm1
            // 800 and Ppm2 1000 it reads "801...999".
            get { return string.Format(@"{0}...{1}", _currentSetpointStateCo2.Co2.Ppm1 + 1, _currentSetpointStateCo2.Co2.Ppm2 - 1); }
        }

        public string CO2_NominalToMax
        {
            // Same form between the medium and high thresholds: with Ppm2 1000 and Ppm3 1400 it
            // reads "1001...1399".
            get { return string.Format(@"{0}...{1}", _currentSetpointStateCo2.Co2.Ppm2 + 1, _currentSetpointStateCo2.Co2.Ppm3 - 1); }
        }

        public string CO2MinNominalSpeedRatio
        {
            // The CO2 and VOC texts put the fixed figure 100 between the demand minimum and the
            // sensor maximum: a minimum of 30 gives "30 to 100", and a CO2 maximum of 80 gives
            // "100 or 80".
            get { return string.Format(@"{0} to 100", _fanDemandSetting.SpeedRatio); }
        }

        public string CO2NominalMaxSpeedRatio
        {
            get { return string.Format(@"100 or {0}", _fanco2Setting.SpeedRatio); }
        }

        public string HumidityMinNominalSpeedRatio
        {
            // Humidity and temperature texts span straight from the demand minimum to their own
            // maximum, with no fixed 100: minimum 30 and maximum 70 give "30 to 70".
            get { return string.Format(@"{0} to {1}", _fanDemandSetting.SpeedRatio, HumiditySpeedRatio); }
        }

        public string TemperatureMinNominalSpeedRatio
        {
            get { return string.Format(@"{0} to {1}", _fanDemandSetting.SpeedRatio, TemperatureSpeedRatio); }
        }

        public string VOC_MinToNominal
        {
            get { return string.Format(@"{0}...{1}", _currentSetpointState.Voc.Ppm1 + 1, _currentSetpointState.Voc.Ppm2 - 1); }
        }

        public string VOC_NominalToMax
        {
            get { return string.Format(@"{0}...{1}", _currentSetpointState.Voc.Ppm2 + 1, _currentSetpointState.Voc.Ppm3 - 1); }
        }

        public string VOCMinNominalSpeedRatio
        {
            get { return string.Format(@"{0} to 100", _fanDemandSetting.SpeedRatio); }
        }

        public string VOCNominalMaxSpeedRatio
        {
            get { return string.Format(@"100 or {0}", _fanvocSetting.SpeedRatio); }
        }

        public uint CO2_High
        {
            get
            {
                return _currentSetpointStateCo2.Co2.Ppm3;
            }
            set
            {
                // The setters write into the current CO2 column; GetRtdbData sends that column as
                // it stands only while Userdefined is true, and otherwise replaces it with a table
                // column before packing.
                _currentSetpointStateCo2.Co2.Ppm3 = value;
                RaisePropertyChanged("CO2_High");
                RaisePropertyChanged("CO2_NominalToMax");
            }
        }

        public uint CO2_Low
        {
            get
            {
                return _currentSetpointStateCo2.Co2.Ppm1;
            }
            set
            {
                _currentSetpointStateCo2.Co2.Ppm1 = value;
                RaisePropertyChanged("CO2_Low");
                RaisePropertyChanged("CO2_MinToNominal");
            }
        }

        public uint CO2_Medium
        {
            get
            {
                return _currentSetpointStateCo2.Co2.Ppm2;
            }
            set
            {
                _currentSetpointStateCo2.Co2.Ppm2 = value;
                RaisePropertyChanged("CO2_Medium");
                RaisePropertyChanged("CO2_MinToNominal");
                RaisePropertyChanged("CO2_NominalToMax");
            }
        }

        /// <summary>
        /// VOC thresholds are read-only here; they change only through the VocSetpoint event,
        /// OnReset, or a re-pick of the VOC column.
        /// </summary>
        public uint VOC_High
        {
            get
            {
                return _currentSetpointState.Voc.Ppm3;
            }
        }

        public uint VOC_Low
        {
            get
            {
                return _currentSetpointState.Voc.Ppm1;
            }
        }

        public uint VOC_Medium
        {
            get
            {
                return _currentSetpointState.Voc.Ppm2;
            }
        }

        public VocSetpointViewModelManager Voc { get; }

        /// <summary>
        /// Set dependency.
        /// </summary>
        /// <param name="dataManager">Data manager.</param>
        public void SetDepending(DataManager dataManager)
        {
            // Each handler copies one parameter into this view model when the data manager reports
            // a change; handlers that set a property rely on that property's setter to raise its
            // dependent names, the others raise them by hand.
            dataManager.BypassTmax.Changed += () =>
            {
                BypassTmax = dataManager.BypassTmax.Value;
            };

            dataManager.BypassTmaxSummer.Changed += () =>
            {
                BypassTmaxSummer = dataManager.BypassTmaxSummer.Value;
            };

            // Only the humidity text is raised after updating the humidity step.
            dataManager.FanSpeedMaxInDemandRH.Changed += () =>
            {
                _fanHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
                RaisePropertyChanged("HumidityMinNominalSpeedRatio");
            };

            dataManager.FanSpeedMaxInDemandVOC.Changed += () =>
            {
                _fanvocSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
                RaisePropertyChanged("VOCSpeedRatio");
                RaisePropertyChanged("VOCNominalMaxSpeedRatio");
                RaisePropertyChanged("VOCMinNominalSpeedRatio");
            };

            dataManager.FanSpeedMaxInDemandCO2.Changed += () =>
            {
                _fanco2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
                RaisePropertyChanged("CO2SpeedRatio");
                RaisePropertyChanged("CO2NominalMaxSpeedRatio");
                RaisePropertyChanged("CO2MinNominalSpeedRatio");
            };

            // A temperature maximum change re-raises the VOC, CO2, humidity and temperature ratio
            // texts together.
            dataManager.FanSpeedMaxInDemandTemp.Changed += () =>
            {
                _fanTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
                RaisePropertyChanged("VOCNominalMaxSpeedRatio");
                RaisePropertyChanged("VOCMinNominalSpeedRatio");
                RaisePropertyChanged("CO2NominalMaxSpeedRatio");
                RaisePropertyChanged("CO2MinNominalSpeedRatio");
                RaisePropertyChanged("HumidityMinNominalSpeedRatio");
                RaisePropertyChanged("TemperatureMinNominalSpeedRatio");
            };

            // A new demand minimum re-feeds all five steps with their current parameter values and
            // raises every ratio and text, since the minimum appears in each MinNominal text.
            dataManager.FanSpeedMinInDemand.Changed += () =>
            {
                _fanDemandSetting.UpdateValue(dataManager.FanSpeedMinInDemand.Value);
                _fanHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
                _fanvocSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
                _fanco2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
                _fanTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
                RaisePropertyChanged("VOCSpeedRatio");
                RaisePropertyChanged("DemandMinSpeedRatio");
                RaisePropertyChanged("HumiditySpeedRatio");
                RaisePropertyChanged("TemperatureSpeedRatio");
                RaisePropertyChanged("VOCNominalMaxSpeedRatio");
                RaisePropertyChanged("VOCMinNominalSpeedRatio");
                RaisePropertyChanged("CO2SpeedRatio");
                RaisePropertyChanged("CO2NominalMaxSpeedRatio");
                RaisePropertyChanged("CO2MinNominalSpeedRatio");
                RaisePropertyChanged("HumidityMinNominalSpeedRatio");
                RaisePropertyChanged("TemperatureMinNominalSpeedRatio");
            };

            dataManager.RefValCalibrEx.Changed += () =>
            {
                // A calibrated reference of 0 is not used; the plain value is taken instead, so
                // RefValCalibrEx 0 with RefValEx 500 hands 500 to every step, while RefValCalibrEx
                // 520 hands 520.
                if (dataManager.RefValCalibrEx.Value == 0)
                {
                    _refValCalibrEx = dataManager.RefValEx.Value;
                }
                else
                {
                    _refValCalibrEx = dataManager.RefValCalibrEx.Value;
                }

                // All five steps get the same exhaust reference, and four SpeedRatio names are
                // raised afterwards.
                _fanDemandSetting.RefValCalibrEx = _refValCalibrEx;
                _fanHumiditySetting.RefValCalibrEx = _refValCalibrEx;
                _fanvocSetting.RefValCalibrEx = _refValCalibrEx;
                _fanco2Setting.RefValCalibrEx = _refValCalibrEx;
                _fanTemperatureSetting.RefValCalibrEx = _refValCalibrEx;
                RaisePropertyChanged("VOCSpeedRatio");
                RaisePropertyChanged("DemandMinSpeedRatio");
                RaisePropertyChanged("HumiditySpeedRatio");
                RaisePropertyChanged("TemperatureSpeedRatio");
            };

            dataManager.RefValCalibrSupl.Changed += () =>
            {
                // Same 0 fallback as the exhaust reference, here to RefValSupl.
                if (dataManager.RefValCalibrSupl.Value == 0)
                {
                    _refValCalibrSupl = dataManager.RefValSupl.Value;
                }
                else
                {
                    _refValCalibrSupl = dataManager.RefValCalibrSupl.Value;
                }

                _fanDemandSetting.RefValCalibrSupl = _refValCalibrSupl;
                _fanHumiditySetting.RefValCalibrSupl = _refValCalibrSupl;
                _fanvocSetting.RefValCalibrSupl = _refValCalibrSupl;
                _fanco2Setting.RefValCalibrSupl = _refValCalibrSupl;
                _fanTemperatureSetting.RefValCalibrSupl = _refValCalibrSupl;
                // After the supply reference changes, each step is given its current speed value
                // again, so the steps take their speed values under the new reference.
                _fanDemandSetting.UpdateValue(dataManager.FanSpeedMinInDemand.Value);
                _fanHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
                _fanvocSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
                _fanco2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
                _fanTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
                RaisePropertyChanged("VOCSpeedRatio");
                RaisePropertyChanged("DemandMinSpeedRatio");
                RaisePropertyChanged("HumiditySpeedRatio");
                RaisePropertyChanged("TemperatureSpeedRatio");
            };

            dataManager.FirmwareVer.Changed += () =>
            {
                FirmwareVersion = dataManager.FirmwareVer.Value;
                // Sets IsSummerWinterBypass when FirmwareVersion is at least Version296; from then
                // on the pickers go by the RVoc and RCO2 integers instead of the Voc and CO2
                // lists.
                IsSummerWinterBypass = FirmwareVersion >= Version296;
                // The fan list is built here, so FansMode stays empty until the first firmware
                // version event; the Clear in BoardSystemHandle keeps later events from adding
                // duplicates.
                BoardSystemHandle(null);
            };

            var rhsp = dataManager.RhSetpoint;
            rhsp.Changed += () =>
            {
                // A setpoint of 0 only disables the editor and keeps its last value; GetRtdbData
                // then writes 0 again for it, so the disabled state survives a write. Any other
                // value is shown and enables the editor.
                if (rhsp.Value == 0)
                {
                    Rh.IsEnabled = false;
                }
                else
                {
                    Rh.Value = rhsp.Value;
                    Rh.IsEnabled = true;
                }
            };

            var sp = dataManager.VocSetpoint;

            sp.Changed += () =>
            {
                // The External parameters fill the CO2 column, and the Unit parameters fill the
                // VOC column. The lists show the board's levels without raising Changed, which
                // would replace the columns just read.
                _currentSetpointStateCo2.Co2.Ppm1 = sp.PPM1External;
                _currentSetpointStateCo2.Co2.Ppm2 = sp.PPM2External;
                _currentSetpointStateCo2.Co2.Ppm3 = sp.PPM3External;
                _currentSetpointState.Voc.Ppm1 = sp.PPM1Unit;
                _currentSetpointState.Voc.Ppm2 = sp.PPM2Unit;
                _currentSetpointState.Voc.Ppm3 = sp.PPM3Unit;
                // A column that matches no level yields (VocSetPointKind)(-1), which becomes -1 in
                // RVoc/RCO2 below; GetTableColumnR and GetTableColumnCO2R then keep the read
                // column.
                Voc.SetSelectedWithoutNotify(GetSetPoint(_currentSetpointState));
                // Userdefined becomes true when the read CO2 thresholds equal none of the Low,
                // Medium and High table columns; its setter raises the CO2 texts.
                Userdefined = GetUserSetPointCO2(_currentSetpointStateCo2);
                CO2.SetSelectedWithoutNotify(GetSetPointCO2(_currentSetpointStateCo2));
                RVoc.Value = GetSetPointInt(_currentSetpointState);
                RCO2.Value = GetSetPointCO2Int(_currentSetpointStateCo2);
                RaisePropertyChanged("VOC_Low");
                RaisePropertyChanged("VOC_Medium");
                RaisePropertyChanged("VOC_High");
                RaisePropertyChanged("VOC_MinToNominal");
                RaisePropertyChanged("VOC_NominalToMax");
                RaisePropertyChanged("CO2_Low");
                RaisePropertyChanged("CO2_Medium");
                RaisePropertyChanged("CO2_High");
                RaisePropertyChanged("CO2_MinToNominal");
                RaisePropertyChanged("CO2_NominalToMax");
            };

            var cmpnts = dataManager.Components;

            cmpnts.Changed += () =>
            {
                // Sensor availability: the VOC and RH flags come from the board component set, the
                // CO2 flag from the Hac1 component set.
                VOCEnabled = cmpnts.CheckComponent(BoardComponents.VocSens);
                RHEnabled = cmpnts.CheckComponent(BoardComponents.RhSens);
            };

            var hacCmpn = dataManager.Hac1Components;
            hacCmpn.Changed += () =>
            {
                CO2Enabled = hacCmpn.CheckComponent(Components.CO2Sensor);
            };

            var rhspsummer = dataManager.RHSetpointSummer;
            rhspsummer.Changed += () =>
            {
                if (rhspsummer.Value == 0)
                {
                    RhSummer.IsEnabled = false;
                }
                else
                {
                    RhSummer.Value = rhspsummer.Value;
                    RhSummer.IsEnabled = true;
                }
            };

            dataManager.DemandTempControllerEnable.Changed += () =>
            {
                DemandTempControllerEnable = dataManager.DemandTempControllerEnable.Value;
            };

            dataManager.DemandTempControllerPBand.Changed += () =>
            {
                // A band of 0 disables the editor and leaves PBand as it was; any other band sets
                // the editor, enables it and also moves PBand so the bypass band ends follow.
                if (dataManager.DemandTempControllerPBand.Value == 0)
                {
                    DemandPBand.IsEnabled = false;
                }
                else
                {
                    DemandPBand.Value = dataManager.DemandTempControllerPBand.Value;
                    DemandPBand.IsEnabled = true;
                    PBand = dataManager.DemandTempControllerPBand.Value;
                }
            };
        }

        /// <summary>
        /// Gets dependency parameters.
        /// </summary>
        /// <returns>Parameter names.</returns>
        public IEnumerable<ParameterNames> GetDependending()
        {
            // The nine parameters this page depends on; GetRtdbData writes every one of them.
            return new[]
            {
                ParameterNames.RhSetpoint, // 170
                ParameterNames.prmPPM1External, // 281
                ParameterNames.prmPPM2External, // 282
                ParameterNames.prmPPM3External, // 283
                ParameterNames.prmPPM1Unit, // 284
                ParameterNames.prmPPM2Unit, // 285
                ParameterNames.prmPPM3Unit, // 286
                ParameterNames.prmDemandTempControllerEnable, // 385
                ParameterNames.prmDemandTempControllerPBand, // 386
            };
        }

        /// <summary>
        /// Gets Real-Time Data.
        /// </summary>
        /// <returns>Rtdb Data.</returns>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // A disabled RH editor is written as 0, the value the RH Changed handlers read back as
            // disabled.
            double demand = 0;
            if (Rh.IsEnabled)
            {
                demand = Rh.Value;
            }

            double demandsummer = 0;
            if (RhSummer.IsEnabled)
            {
                demandsummer = RhSummer.Value;
            }

            // Before packing, both columns are re-picked from the current level as in
            // UpadteValues; the CO2 column is left untouched while Userdefined is true, so
            // user-edited or read CO2 thresholds are sent.
            if (_isSummerWinterBypass)
            {
                _currentSetpointState = GetTableColumnR();
                if (!Userdefined)
                {
                    _currentSetpointStateCo2 = GetTableColumnCO2R();
                }
            }
            else
            {
                _currentSetpointState = GetTableColumn();
                if (!Userdefined)
                {
                    _currentSetpointStateCo2 = GetTableColumnCO2();
                }
            }

            // The (int) casts cut off the fraction of the RH setpoints, so 45.7 is sent as 45; the
            // controller flag is sent as 1 or 0.
            return new[]
            {
                new ParameterRawData(ParameterNames.RhSetpoint, RtdbDataConverter.ToRaw((int)demand)),
                new ParameterRawData(ParameterNames.prmPPM1Unit, RtdbDataConverter.ToRaw(_currentSetpointState.Voc.Ppm1)),
                new ParameterRawData(ParameterNames.prmPPM2Unit, RtdbDataConverter.ToRaw(_currentSetpointState.Voc.Ppm2)),
                new ParameterRawData(ParameterNames.prmPPM3Unit, RtdbDataConverter.ToRaw(_currentSetpointState.Voc.Ppm3)),
                new ParameterRawData(ParameterNames.prmPPM1External, RtdbDataConverter.ToRaw(_currentSetpointStateCo2.Co2.Ppm1)),
                new ParameterRawData(ParameterNames.prmPPM2External, RtdbDataConverter.ToRaw(_currentSetpointStateCo2.Co2.Ppm2)),
                new ParameterRawData(ParameterNames.prmPPM3External, RtdbDataConverter.ToRaw(_currentSetpointStateCo2.Co2.Ppm3)),
                new ParameterRawData(ParameterNames.prmDemandTempControllerEnable, RtdbDataConverter.ToRaw(DemandTempControllerEnable ? 1 : 0)),
                new ParameterRawData(ParameterNames.prmDemandTempControllerPBand, RtdbDataConverter.ToRaw(DemandPBand.Value)),
                new ParameterRawData(ParameterNames.RHSetpointSummer, RtdbDataConverter.ToRaw((int)demandsummer)),
            };
        }

        /// <summary>
        /// Rebuilds FansMode in a fixed order: demand, humidity, VOC, CO2, temperature, then raises
        /// every ratio and ratio text. The bs argument is not read, so the null the firmware
        /// handler passes is accepted.
        /// </summary>
        public void BoardSystemHandle(BoardSystem bs)
        {
            _fansmode.Clear();
            _fansmode.Add(_fanDemandSetting);
            _fansmode.Add(_fanHumiditySetting);
            _fansmode.Add(_fanvocSetting);
            _fansmode.Add(_fanco2Setting);
            _fansmode.Add(_fanTemperatureSetting);
            RaisePropertyChanged("HumiditySpeedRatio");
            RaisePropertyChanged("TemperatureSpeedRatio");
            RaisePropertyChanged("HumidityMinNominalSpeedRatio");
            RaisePropertyChanged("TemperatureMinNominalSpeedRatio");
            RaisePropertyChanged("DemandMinSpeedRatio");
            RaisePropertyChanged("VOCSpeedRatio");
            RaisePropertyChanged("VOCNominalMaxSpeedRatio");
            RaisePropertyChanged("VOCMinNominalSpeedRatio");
            RaisePropertyChanged("CO2SpeedRatio");
            RaisePropertyChanged("CO2NominalMaxSpeedRatio");
            RaisePropertyChanged("CO2MinNominalSpeedRatio");
        }

        /// <summary>
        /// Restores the RH setpoints, both threshold columns and the temperature controller values
        /// from the customer settings, raises every threshold property, and then sets both lists to
        /// Low with notification.
        /// </summary>
        public override void OnReset()
        {
            // TypeReset 0 runs the base reset and takes the RH setpoints from the defaults that
            // SetDemand and SetDemandSummer keep, as Rh and RhSummer are those objects. Any other
            // value takes them from the prmRomIdx values and skips base.OnReset.
            if (_systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
                Rh.Value = _systemSettings.CustomerSettings.SetDemand.Default;
                RhSummer.Value = _systemSettings.CustomerSettings.SetDemandSummer.Default;
            }
            else
            {
                Rh.Value = _systemSettings.CustomerSettings.prmRomIdxRhSetPointval;
                RhSummer.Value = _systemSettings.CustomerSettings.prmRomIdxRhSetPointvalSummer;
            }

            // Both columns receive the full set of reset thresholds, CO2 and VOC parts alike.
            _currentSetpointStateCo2.Co2.Ppm1 = _systemSettings.CustomerSettings.prmPPM1External;
            _currentSetpointStateCo2.Co2.Ppm2 = _systemSettings.CustomerSettings.prmPPM2External;
            _currentSetpointStateCo2.Co2.Ppm3 = _systemSettings.CustomerSettings.prmPPM3External;
            _currentSetpointStateCo2.Voc.Ppm1 = _systemSettings.CustomerSettings.prmPPM1Unit;
            _currentSetpointStateCo2.Voc.Ppm2 = _systemSettings.CustomerSettings.prmPPM2Unit;
            _currentSetpointStateCo2.Voc.Ppm3 = _systemSettings.CustomerSettings.prmPPM3Unit;
            _currentSetpointState.Voc.Ppm1 = _systemSettings.CustomerSettings.prmPPM1Unit;
            _currentSetpointState.Voc.Ppm2 = _systemSettings.CustomerSettings.prmPPM2Unit;
            _currentSetpointState.Voc.Ppm3 = _systemSettings.CustomerSettings.prmPPM3Unit;
            _currentSetpointState.Co2.Ppm1 = _systemSettings.CustomerSettings.prmPPM1External;
            _currentSetpointState.Co2.Ppm2 = _systemSettings.CustomerSettings.prmPPM2External;
            _currentSetpointState.Co2.Ppm3 = _systemSettings.CustomerSettings.prmPPM3External;
            // Any nonzero stored flag enables the controller.
            DemandTempControllerEnable = _systemSettings.CustomerSettings.prmDemandTempControllerEnable != 0;
            DemandPBand.Value = _systemSettings.CustomerSettings.prmDemandTempControllerPBand;
            // The range values are derived from the reset thresholds; the selections forced to Low
            // below then set them, and the columns, to Low.
            RVoc.Value = GetSetPointInt(_currentSetpointState);
            RCO2.Value = GetSetPointCO2Int(_currentSetpointStateCo2);
            RaisePropertyChanged("VOC_Low");
            RaisePropertyChanged("VOC_Medium");
            RaisePropertyChanged("VOC_High");
            RaisePropertyChanged("VOC_MinToNominal");
            RaisePropertyChanged("VOC_NominalToMax");
            RaisePropertyChanged("CO2_Low");
            RaisePropertyChanged("CO2_Medium");
            RaisePropertyChanged("CO2_High");
            RaisePropertyChanged("CO2_MinToNominal");
            RaisePropertyChanged("CO2_NominalToMax");
            Voc.SetSelected(VocSetPointKind.Low);
            CO2.SetSelected(VocSetPointKind.Low);
        }

        /// <summary>
        /// Re-picks both threshold columns from the current level and raises every threshold
        /// property, keeping the CO2 column while Userdefined is true.
        /// </summary>
        public void UpadteValues()
        {
            if (_isSummerWinterBypass)
            {
                _currentSetpointState = GetTableColumnR();
                if (!Userdefined)
                {
                    _currentSetpointStateCo2 = GetTableColumnCO2R();
                }
            }
            else
            {
                _currentSetpointState = GetTableColumn();
                if (!Userdefined)
                {
                    _currentSetpointStateCo2 = GetTableColumnCO2();
                }
            }

            RaisePropertyChanged("Userdefined");
            RaisePropertyChanged("CO2Enabled");
            RaisePropertyChanged("VOC_Low");
            RaisePropertyChanged("VOC_Medium");
            RaisePropertyChanged("VOC_High");
            RaisePropertyChanged("VOC_MinToNominal");
            RaisePropertyChanged("VOC_NominalToMax");
            RaisePropertyChanged("CO2_Low");
            RaisePropertyChanged("CO2_Medium");
            RaisePropertyChanged("CO2_High");
            RaisePropertyChanged("CO2_MinToNominal");
            RaisePropertyChanged("CO2_NominalToMax");
        }

        /// <summary>
        /// Narrows the band editor's double to float; the PBand setter raises the band ends and
        /// range strings.
        /// </summary>
        public void UpadteValuesPBand()
        {
            PBand = (float)DemandPBand.Value;
        }

        /// <summary>
        /// Classifies a VOC column against the table with High tested first: all three parts at or
        /// below High's give High, an exact match with Medium gives Medium, all three at or above
        /// Low's give Low, and anything else gives -1. If High held 500, 700, 900, a column 400,
        /// 700, 900 counts as High although it matches nothing exactly.
        /// </summary>
        private VocSetPointKind GetSetPoint(Table.Collumn clmn)
        {
            if (clmn.Voc.Ppm1 <= _setpointsTable.High.Voc.Ppm1
                && clmn.Voc.Ppm2 <= _setpointsTable.High.Voc.Ppm2
                && clmn.Voc.Ppm3 <= _setpointsTable.High.Voc.Ppm3)
            {
                return VocSetPointKind.High;
            }

            if (clmn.Voc.Ppm1 == _setpointsTable.Medium.Voc.Ppm1
                && clmn.Voc.Ppm2 == _setpointsTable.Medium.Voc.Ppm2
                && clmn.Voc.Ppm3 == _setpointsTable.Medium.Voc.Ppm3)
            {
                return VocSetPointKind.Medium;
            }

            if (clmn.Voc.Ppm1 >= _setpointsTable.Low.Voc.Ppm1
                && clmn.Voc.Ppm2 >= _setpointsTable.Low.Voc.Ppm2
                && clmn.Voc.Ppm3 >= _setpointsTable.Low.Voc.Ppm3)
            {
                return VocSetPointKind.Low;
            }

            // -1 names no level; its integer form is read by GetTableColumnR as keep the current
            // column.
            return (VocSetPointKind)(-1);
        }

        /// <summary>
        /// Same test as GetSetPoint on the Co2 parts; because High is tested before Medium, a
        /// column equal to Medium that is also at or below High in all three parts is reported as
        /// High.
        /// </summary>
        private VocSetPointKind GetSetPointCO2(Table.Collumn clmn)
        {
            if (clmn.Co2.Ppm1 <= _setpointsTable.High.Co2.Ppm1
                && clmn.Co2.Ppm2 <= _setpointsTable.High.Co2.Ppm2
                && clmn.Co2.Ppm3 <= _setpointsTable.High.Co2.Ppm3)
            {
                return VocSetPointKind.High;
            }

            if (clmn.Co2.Ppm1 == _setpointsTable.Medium.Co2.Ppm1
                && clmn.Co2.Ppm2 == _setpointsTable.Medium.Co2.Ppm2
                && clmn.Co2.Ppm3 == _setpointsTable.Medium.Co2.Ppm3)
            {
                return VocSetPointKind.Medium;
            }

            if (clmn.Co2.Ppm1 >= _setpointsTable.Low.Co2.Ppm1
                && clmn.Co2.Ppm2 >= _setpointsTable.Low.Co2.Ppm2
                && clmn.Co2.Ppm3 >= _setpointsTable.Low.Co2.Ppm3)
            {
                return VocSetPointKind.Low;
            }

            return (VocSetPointKind)(-1);
        }

        /// <summary>
        /// Integer forms of the level, stored in RCO2 and RVoc; -1 for a column that matches no
        /// level.
        /// </summary>
        private int GetSetPointCO2Int(Table.Collumn clmnCo2)
        {
            return (int)GetSetPointCO2(clmnCo2);
        }

        private int GetSetPointInt(Table.Collumn clmn)
        {
            return (int)GetSetPoint(clmn);
        }

        /// <summary>
        /// Maps the Voc list selection to a table column; no selection or an unknown kind keeps the
        /// current VOC column.
        /// </summary>
        private Table.Collumn GetTableColumn()
        {
            if (Voc.Selected == null)
            {
                return _currentSetpointState;
            }

            switch (Voc.Selected.Value)
            {
                case VocSetPointKind.Low:
                    return _setpointsTable.Low;
                case VocSetPointKind.Medium:
                    return _setpointsTable.Medium;
                case VocSetPointKind.High:
                    return _setpointsTable.High;
                default:
                    return _currentSetpointState;
            }
        }

        /// <summary>
        /// Same mapping for the CO2 list, falling back to the current CO2 column.
        /// </summary>
        private Table.Collumn GetTableColumnCO2()
        {
            if (CO2.Selected == null)
            {
                return _currentSetpointStateCo2;
            }

            switch (CO2.Selected.Value)
            {
                case VocSetPointKind.Low:
                    return _setpointsTable.Low;
                case VocSetPointKind.Medium:
                    return _setpointsTable.Medium;
                case VocSetPointKind.High:
                    return _setpointsTable.High;
                default:
                    return _currentSetpointStateCo2;
            }
        }

        /// <summary>
        /// Maps the RCO2 integer to a table column: 0 Low, 1 Medium, 2 High; any other number, such
        /// as the -1 stored for an unmatched read, keeps the current CO2 column.
        /// </summary>
        private Table.Collumn GetTableColumnCO2R()
        {
            var rvalue = RCO2.Value;
            if (rvalue == 0)
            {
                return _setpointsTable.Low;
            }

            if (rvalue == 1)
            {
                return _setpointsTable.Medium;
            }

            if (rvalue == 2)
            {
                return _setpointsTable.High;
            }

            return _currentSetpointStateCo2;
        }

        /// <summary>
        /// Same mapping for the RVoc integer, falling back to the current VOC column.
        /// </summary>
        private Table.Collumn GetTableColumnR()
        {
            var rvalue = RVoc.Value;

            if (rvalue == 0)
            {
                return _setpointsTable.Low;
            }

            if (rvalue == 1)
            {
                return _setpointsTable.Medium;
            }

            if (rvalue == 2)
            {
                return _setpointsTable.High;
            }

            return _currentSetpointState;
        }

        /// <summary>
        /// True only when the CO2 part matches none of the three table columns exactly; unlike
        /// GetSetPointCO2 there are no range tests, so a column differing from Medium by 1 in one
        /// part counts as user-defined.
        /// </summary>
        private bool GetUserSetPointCO2(Table.Collumn clmn)
        {
            if (clmn.Co2.Ppm1 == _setpointsTable.High.Co2.Ppm1
                && clmn.Co2.Ppm2 == _setpointsTable.High.Co2.Ppm2
                && clmn.Co2.Ppm3 == _setpointsTable.High.Co2.Ppm3)
            {
                return false;
            }

            if (clmn.Co2.Ppm1 == _setpointsTable.Medium.Co2.Ppm1
                && clmn.Co2.Ppm2 == _setpointsTable.Medium.Co2.Ppm2
                && clmn.Co2.Ppm3 == _setpointsTable.Medium.Co2.Ppm3)
            {
                return false;
            }

            if (clmn.Co2.Ppm1 == _setpointsTable.Low.Co2.Ppm1
                && clmn.Co2.Ppm2 == _setpointsTable.Low.Co2.Ppm2
                && clmn.Co2.Ppm3 == _setpointsTable.Low.Co2.Ppm3)
            {
                return false;
            }

            return true;
        }
    }
}
