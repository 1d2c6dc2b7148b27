/*
 * Backs the house settings page: it copies unit parameters from a DataManager into fan step,
 * demand and user override view models, and builds the parameter list written back to the unit.
 * SetDepending subscribes to each parameter's Changed event. The firmware version handler reduces
 * the version to one flag (old, 277, 296 or 300) and then calls BoardSystemHandle, which fills the
 * Fans, FansMode and FansUser collections, so they stay empty until a version arrives.
 * GetDependending and GetRtdbData pick what is read and written from those flags. Housing and
 * isolation pickers are kept in step with fan steps 0 and 1 both ways, and sensor flags decide
 * which demand steps are editable.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Views;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// The step models are created once in the constructor and never replaced, since their fields
    /// are readonly. The view reaches them only through the three collections that
    /// BoardSystemHandle rebuilds.
    /// </summary>
    public class HouseSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        /// <summary>
        /// The two user overrides share the same max and min parameter names and differ only in
        /// their set point parameters and caption.
        /// </summary>
        private readonly FanStepUserViewModel _fanUserSetting1;
        private readonly FanStepUserViewModel _fanUserSetting2;
        /// <summary>
        /// Demand steps. Each one's IsEditable follows its sensor or controller flag, except the
        /// demand minimum, which stays editable from construction on.
        /// </summary>
        private readonly FanStepViewModel _fanco2Setting;
        private readonly FanStepViewModel _fanDemandSetting;
        private readonly FanStepViewModel _fanHumiditySetting;
        /// <summary>
        /// Fan steps 0 to 4. Step 1 is driven by the isolation preset; step 4 and step 1 also
        /// receive the overall max and min speed ratios.
        /// </summary>
        private readonly FanStepViewModel _fanStep0Setting;
        private readonly FanStepViewModel _fanStep1Setting;
        private readonly FanStepViewModel _fanStep2Setting;
        private readonly FanStepViewModel _fanStep3Setting;
        private readonly FanStepViewModel _fanStep4Setting;
        private readonly FanStepViewModel _fanTemperatureSetting;
        private readonly FanStepViewModel _fanvocSetting;
        private readonly ISystemSettings _systemSettings;
        private readonly ObservableCollection<FanStepUserViewModel> _fansuser;
        private readonly ObservableCollection<FanStepViewModel> _fans;
        private readonly ObservableCollection<FanStepViewModel> _fansmode;

        private bool _cO2Enabled;
        private bool _demandTempControllerEnable;
        /// <summary>
        /// Read only once, in SetDepending. Updatelist clears it, so it changes behaviour only if
        /// Updatelist runs before SetDepending.
        /// </summary>
        private bool _isNewVer = true;
        /// <summary>
        /// Starts true, so until a firmware version arrives the page acts as old firmware and
        /// GetRtdbData writes only the fireplace and the five fan steps.
        /// </summary>
        private bool _isOldVersion = true;
        /// <summary>
        /// After the firmware handler has run, at most one of the 277, 296 and 300 flags is true.
        /// </summary>
        private bool _isVersion277;
        private bool _isVersion296;
        private bool _isVersion300;
        /// <summary>
        /// Step 0's enabled state captured by HousingChanged just before it is overwritten; OnReset
        /// restores it when the reset type is 1.
        /// </summary>
        private bool _oldSatetFan0;
        private bool _rHEnabled;
        private bool _vOcEnabled;
        /// <summary>
        /// Filled with six entries in the constructor. The DemandControllerEnable getter later
        /// removes or restores the sixth one.
        /// </summary>
        private ObservableCollection<string> _listAutoSetbackTo = new ObservableCollection<string>();
        private Roles _roles;

        /// <summary>
        /// -1 means not yet computed, or a reference or rpm limit is zero; see the two Calc
        /// methods.
        /// </summary>
        private int _overallMAxSpeedRatio = -1;
        private int _overallMinSpeedRatio = -1;

        /// <summary>
        /// Last fireplace value passed on, used to skip repeats. Because it starts at 0, a first
        /// reported 0 is not forwarded to Fireplace.
        /// </summary>
        private uint _fireplacePresent;
        /// <summary>
        /// Calibrated reference per fan, or the uncalibrated one when the calibrated value is 0. It
        /// is copied into every fan step and demand step.
        /// </summary>
        private uint _refValCalibrEx;
        private uint _refValCalibrSupl;
        private uint _rpmSetMax;
        private uint _rpmSetMin;
        /// <summary>
        /// Used for unit lookups in SystemID_Changed and BoardSystemHandle. _systemSettings serves
        /// resets and isolation presets.
        /// </summary>
        private readonly ISystemSettings systemSettings;
        private uint _autoSetbackToIndex = 2;

        /// <summary>
        /// Subscribes to the isolation and housing pickers before the step models exist. The demand
        /// steps are built with IsOldVersion at its initial true.
        /// </summary>
        public HouseSettingsViewModel() : base(CitizenId.SettingHouse, ResetSettingsAvailable.Allowed)
        {
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            Housing = new HousingViewModelManager();
            Isolation = new IsolationViewModelManager();
            Fireplace = new FireplaceViewModelManager();
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            Isolation.Changed += IsolationChanged;
            Housing.Changed += HousingChanged;

            _fans = new ObservableCollection<FanStepViewModel>();
            _fansmode = new ObservableCollection<FanStepViewModel>();
            _fansuser = new ObservableCollection<FanStepUserViewModel>();

            // Step 0 is the only fan step the user edits here. Steps 1 to 4 are read-only, and
            // step 1 gets its values from IsolationChanged.
            _fanStep0Setting = new FanStepViewModel(ParameterNames.FANStep0Setting, Properties.Resources.Settings_System_FanStep0Caption) { IsEditable = true };
            _fanStep1Setting = new FanStepViewModel(ParameterNames.FANStep1Setting, Properties.Resources.Settings_System_FanStep1Caption) { IsEditable = false };
            _fanStep2Setting = new FanStepViewModel(ParameterNames.FANStep2Setting, Properties.Resources.Settings_System_FanStep2Caption) { IsEditable = false };
            _fanStep3Setting = new FanStepViewModel(ParameterNames.FANStep3Setting, Properties.Resources.Settings_System_FanStep3Caption) { IsEditable = false };
            _fanStep4Setting = new FanStepViewModel(ParameterNames.FANStep4Setting, Properties.Resources.Settings_System_FanStep4Caption) { IsEditable = false };
            // IsOldVersion is still true at this point, so every demand step starts in old version
            // mode until the firmware handler changes it.
            _fanco2Setting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandCO2, Properties.Resources.Settings_System_FanCO2Caption) { IsEditable = true, IsOldVersion = IsOldVersion };
            _fanDemandSetting = new FanStepViewModel(ParameterNames.FanSpeedMinInDemand, Properties.Resources.Settings_System_FanDemandCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
            _fanHumiditySetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandRH, Properties.Resources.Settings_System_FanHumidityCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
            _fanTemperatureSetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandTemp, Properties.Resources.Settings_System_FanTemperatureCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
            _fanvocSetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandVOC, Properties.Resources.Settings_System_FanVOCCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
            // Both overrides take the shared max and min parameters; only the set point names and
            // caption differ.
            _fanUserSetting1 = new FanStepUserViewModel(ParameterNames.ExtractFanRpmSetPointUserdefinedoverride1, ParameterNames.SupplyFanRpmSetPointUserdefinedoverride1, ParameterNames.ExtractFanRpmMaxInUserdefinedoverride, ParameterNames.ExtractFanRpmMinInUserdefinedoverride, ParameterNames.SupplyFanRpmMaxInUserdefinedoverride, ParameterNames.SupplyFanRpmMinInUserdefinedoverride, Properties.Resources.Settings_System_FanUserStep1);
            _fanUserSetting2 = new FanStepUserViewModel(ParameterNames.ExtractFanRpmSetPointUserdefinedoverride2, ParameterNames.SupplyFanRpmSetPointUserdefinedoverride2, ParameterNames.ExtractFanRpmMaxInUserdefinedoverride, ParameterNames.ExtractFanRpmMinInUserdefinedoverride, ParameterNames.SupplyFanRpmMaxInUserdefinedoverride, ParameterNames.SupplyFanRpmMinInUserdefinedoverride, Properties.Resources.Settings_System_FanUserStep2);
            // Edits to step 0 move the housing picker and edits to step 1 move the isolation
            // picker.
            _fanStep0Setting.Changed += ForHousingSynq;
            _fanStep1Setting.Changed += ForIsolationSynk;
            IsSocial = false;
            // All six choices are added up front. The first read of DemandControllerEnable with no
            // demand source enabled drops the sixth.
            ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item1);
            ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item2);
            ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item3);
            ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item4);
            ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item5);
            ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item6);
        }

        /// <summary>
        /// Set from the CO2 sensor bit of the Hac1 components, and it makes the CO2 demand step
        /// editable.
        /// </summary>
        public bool CO2Enabled
        {
            get { return _cO2Enabled; }
            set
            {
                _cO2Enabled = value;
                _fanco2Setting.IsEditable = _cO2Enabled;
                RaisePropertyChanged("CO2Enabled");
                // The local is never used. Reading the property runs its getter, which adds or
                // removes the sixth setback choice before the change is announced.
                bool demandControllerEnable = DemandControllerEnable;
                RaisePropertyChanged("DemandControllerEnable");
            }
        }

        /// <summary>
        /// True when VOC, RH, CO2 or the temperature controller is on. Every read can also change
        /// the setback list, so setters read it on purpose to bring the list in step.
        /// </summary>
        public bool DemandControllerEnable
        {
            get
            {
                bool boo = VOCEnabled || RHEnabled || CO2Enabled || DemandTempControllerEnable;
                // Grows the list only when it has exactly five entries. Example: CO2 turns on
                // while the list holds five, so the sixth entry is appended.
                if (boo && _listAutoSetbackTo.Count == 5)
                {
                    _listAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item6);
                    RaisePropertyChanged("ListAutoSetbackTo");
                    RaisePropertyChanged("Fans");
                    RaisePropertyChanged("FansMode");
                }
                if (!boo && _listAutoSetbackTo.Count == 6)
                {
                    // Index 5 would point past the shortened list, so it moves to 4, the last
                    // entry left. A later write then sends 4 + 1 = 5.
                    if (AutoSetbackToIndex == 5)
                        AutoSetbackToIndex = 4;
                    _listAutoSetbackTo.Remove(Properties.Resources.Settings_Fans_AutoSetbackTo_Item6);
                    RaisePropertyChanged("ListAutoSetbackTo");
                    RaisePropertyChanged("Fans");
                    RaisePropertyChanged("FansMode");
                }

                return boo;
            }
        }

        /// <summary>
        /// Set from the unit's flag. On 300 firmware it also decides whether GetRtdbData writes the
        /// temperature step or the demand minimum as FanSpeedMaxInDemandTemp.
        /// </summary>
        public bool DemandTempControllerEnable
        {
            get { return _demandTempControllerEnable; }
            set
            {
                _demandTempControllerEnable = value;
                _fanTemperatureSetting.IsEditable = _demandTempControllerEnable;
                RaisePropertyChanged("DemandTempControllerEnable");
                // Unlike the sensor setters, this one does not read DemandControllerEnable itself.
                // The setback list adjusts when a binding reads it after this notice.
                RaisePropertyChanged("DemandControllerEnable");
                RaisePropertyChanged("FansMode");
            }
        }

        /// <summary>
        /// The early return keeps the firmware handler's repeated assignments silent. A real change
        /// is pushed into all five demand steps.
        /// </summary>
        public bool IsOldVersion
        {
            get { return _isOldVersion; }
            set
            {
                if (_isOldVersion == value) return;
                _isOldVersion = value;
                RaisePropertyChanged("IsOldVersion");
                _fanco2Setting.IsOldVersion = _isOldVersion;
                _fanDemandSetting.IsOldVersion = _isOldVersion;
                _fanHumiditySetting.IsOldVersion = _isOldVersion;
                _fanTemperatureSetting.IsOldVersion = _isOldVersion;
                _fanvocSetting.IsOldVersion = _isOldVersion;
                RaisePropertyChanged("AutoSetbackToIndex");
                RaisePropertyChanged("IsOldVersionVisible");
            }
        }

        /// <summary>
        /// True for old firmware or when the 277 flag is set; both can hold at once for firmware
        /// exactly at Version277.
        /// </summary>
        public bool IsOldVersionVisible
        {
            get
            {
                return _isOldVersion||_isVersion277;
            }
        }

        public bool IsSocial { get; private set; }

        /// <summary>
        /// Pushes 277 mode into the four max demand steps. It announces AutoSetbackToIndex and
        /// IsOldVersionVisible again as well.
        /// </summary>
        public bool IsVersion277
        {
            get { return _isVersion277; }
            set
            {
                if (_isVersion277 == value) return;
                _isVersion277 = value;
                RaisePropertyChanged("IsVersion277");
                // The demand minimum is written on 277 too, so it keeps loading its ratio.
                _fanco2Setting.Is277Version = _isVersion277;
                _fanHumiditySetting.Is277Version = _isVersion277;
                _fanTemperatureSetting.Is277Version = _isVersion277;
                _fanvocSetting.Is277Version = _isVersion277;
                RaisePropertyChanged("AutoSetbackToIndex");
                RaisePropertyChanged("IsOldVersionVisible");
            }
        }
        /// <summary>
        /// These two setters touch no step models. The firmware handler also writes their fields
        /// directly and announces them afterwards.
        /// </summary>
        public bool IsVersion296
        {
            get { return _isVersion296; }
            set
            {
                if (_isVersion296 == value) return;
                _isVersion296 = value;
                RaisePropertyChanged("IsVersion296");
            }
        }
        public bool IsVersion300
        {
            get { return _isVersion300; }
            set
            {
                if (_isVersion300 == value) return;
                _isVersion300 = value;
                RaisePropertyChanged("IsVersion300");
            }
        }

        /// <summary>
        /// Set from the RhSens component bit. It toggles the humidity step and re-checks the
        /// setback list the same way CO2Enabled does.
        /// </summary>
        public bool RHEnabled
        {
            get { return _rHEnabled; }
            set
            {
                _rHEnabled = value;
                _fanHumiditySetting.IsEditable = _rHEnabled;
                RaisePropertyChanged("RHEnabled");
                bool demandControllerEnable = DemandControllerEnable;
                RaisePropertyChanged("DemandControllerEnable");
            }
        }

        /// <summary>
        /// Set from the VocSens component bit. It toggles the VOC step and re-checks the setback
        /// list the same way CO2Enabled does.
        /// </summary>
        public bool VOCEnabled
        {
            get { return _vOcEnabled; }
            set
            {
                _vOcEnabled = value;
                _fanvocSetting.IsEditable = _vOcEnabled;
                RaisePropertyChanged("VOCEnabled");
                bool demandControllerEnable = DemandControllerEnable;
                RaisePropertyChanged("DemandControllerEnable");
            }
        }

        public FireplaceViewModelManager Fireplace { get; }

        public HousingViewModelManager Housing { get; }

        /// <summary>
        /// Exposed as IEnumerable but backed by observable collections, so the view sees
        /// BoardSystemHandle's Clear and Add calls.
        /// </summary>
        public IEnumerable<FanStepUserViewModel> FansUser
        {
            get { return _fansuser; }
        }

        public IEnumerable<FanStepViewModel> Fans
        {
            get { return _fans; }
        }

        public IEnumerable<FanStepViewModel> FansMode
        {
            get { return _fansmode; }
        }

        public IsolationViewModelManager Isolation { get; }

        /// <summary>
        /// A replaced list skips the six-entry setup. DemandControllerEnable only grows a list of
        /// exactly five and only shrinks one of exactly six.
        /// </summary>
        public ObservableCollection<string> ListAutoSetbackTo
        {
            get { return _listAutoSetbackTo; }
            set
            {
                _listAutoSetbackTo = value;
                RaisePropertyChanged("ListAutoSetbackTo");
            }
        }

        public Roles Role
        {
            get { return _roles; }
            set
            {
                _roles = value;
                RaisePropertyChanged("Role");
            }
        }

        public uint AutoSetbackToIndex
        {
            get
            {
                // Follows the unit's value; it stays 2 (value 3) on firmware that never reports it.
                return _autoSetbackToIndex;
            }
            // A plain store with no range check. Callers keep it within the list, and every write
            // to the unit sends it plus 1.
            set
            {
                _autoSetbackToIndex = value;
                RaisePropertyChanged("AutoSetbackToIndex");
            }
        }

        /// <summary>
        /// Copied from the unit only if _isNewVer was still true when SetDepending ran.
        /// </summary>
        public uint FanSpeedMinInDemand { get; set; }

        /// <summary>
        /// Starts as Visibility.Visible, the enum's default value; only Updatelist changes it, to
        /// Collapsed.
        /// </summary>
        public Visibility isNewVersion { get; set; }

        /// <summary>
        /// Wires every unit parameter to its view model. Values can arrive in any order, so several
        /// handlers reload values again once the firmware flags or the references they depend on
        /// arrive. Call it once, because a second call adds every handler again.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            dataManager.FirmwareVer.Changed += () =>
            {
                // Only a real version change resets the flags and rebuilds the lists.
                if (FirmwareVersion != dataManager.FirmwareVer.Value)
                {
                    FirmwareVersion = dataManager.FirmwareVer.Value;

                    // The raw comparisons overlap: a version at or above Version300 sets all three
                    // flags. The blocks below make them exclusive; each block's setters clear the
                    // fields that later blocks test. For 300, the first block clears 296 and 277,
                    // so only IsVersion300 stays true. For 296, the second block clears 277. Below
                    // Version296, only the third block runs.
                    IsVersion277 = this.FirmwareVersion >= Version277;
                    // These two fields are written directly, so no change notice goes out here.
                    // The two explicit notices after the blocks cover that.
                    _isVersion296 = this.FirmwareVersion >= Version296;
                    _isVersion300 = this.FirmwareVersion >= Version300;
                    // This compares at or below Version277, so firmware exactly at that version
                    // counts as old and also keeps the 277 flag.
                    IsOldVersion = this.FirmwareVersion <= Version277;

                    if (_isVersion300)
                    {
                        IsVersion296 = false;
                        IsVersion300 = true;
                        IsVersion277 = false;
                    }

                    if (_isVersion296)
                    {
                        IsVersion296 = true;
                        IsVersion300 = false;
                        IsVersion277 = false;
                    }

                    if (_isVersion277)
                    {
                        IsVersion296 = false;
                        IsVersion300 = false;
                        IsVersion277 = true;
                    }
                    RaisePropertyChanged("IsVersion296");
                    RaisePropertyChanged("IsVersion300");
                    // Rebuilds the step lists under the final flags. The temperature step is
                    // listed only for 296 and 300.
                    BoardSystemHandle(null);
                    // A demand minimum read before the firmware was known is loaded again under
                    // the final flags, so a save does not write a ratio that was never loaded.
                    _fanDemandSetting.UpdateValue(dataManager.FanSpeedMinInDemand.Value);
                }
            };

            dataManager.FireplacePresent.Changed += () =>
            {
                if (_fireplacePresent != dataManager.FireplacePresent.Value)
                {
                    _fireplacePresent = dataManager.FireplacePresent.Value;
                    Fireplace.SetSelected((FireplaceInHouse)dataManager.FireplacePresent.Value);
                }
            };

            // A calibrated value of 0 falls back to RefValEx. Both overall ratios are recomputed
            // after the change, because each depends on both fan references.
            dataManager.RefValCalibrEx.Changed += () =>
            {
                if (dataManager.RefValCalibrEx.Value == 0)
                    _refValCalibrEx = dataManager.RefValEx.Value;
                else
                    _refValCalibrEx = dataManager.RefValCalibrEx.Value;

                _fanStep0Setting.RefValCalibrEx = _refValCalibrEx;
                _fanStep1Setting.RefValCalibrEx = _refValCalibrEx;
                _fanStep2Setting.RefValCalibrEx = _refValCalibrEx;
                _fanStep3Setting.RefValCalibrEx = _refValCalibrEx;
                _fanStep4Setting.RefValCalibrEx = _refValCalibrEx;
                _fanDemandSetting.RefValCalibrEx = _refValCalibrEx;
                _fanHumiditySetting.RefValCalibrEx = _refValCalibrEx;
                _fanvocSetting.RefValCalibrEx = _refValCalibrEx;
                _fanco2Setting.RefValCalibrEx = _refValCalibrEx;
                _fanTemperatureSetting.RefValCalibrEx = _refValCalibrEx;

                this.CalcOverallMinimumSpeedRatio();
                this.CalcOverallMaximumSpeedRatio();
                // Step 4 receives the overall maximum ratio and step 1 the overall minimum ratio.
                _fanStep4Setting.UpdateMax4(_overallMAxSpeedRatio);
                _fanStep1Setting.UpdateMin1(_overallMinSpeedRatio);
            };

            dataManager.RefValCalibrSupl.Changed += () =>
            {
                if (dataManager.RefValCalibrSupl.Value == 0)
                    _refValCalibrSupl = dataManager.RefValSupl.Value;
                else
                    _refValCalibrSupl = dataManager.RefValCalibrSupl.Value;

                _fanStep0Setting.RefValCalibrSupl = _refValCalibrSupl;
                _fanStep1Setting.RefValCalibrSupl = _refValCalibrSupl;
                _fanStep2Setting.RefValCalibrSupl = _refValCalibrSupl;
                _fanStep3Setting.RefValCalibrSupl = _refValCalibrSupl;
                _fanStep4Setting.RefValCalibrSupl = _refValCalibrSupl;
                _fanDemandSetting.RefValCalibrSupl = _refValCalibrSupl;
                _fanHumiditySetting.RefValCalibrSupl = _refValCalibrSupl;
                _fanvocSetting.RefValCalibrSupl = _refValCalibrSupl;
                _fanco2Setting.RefValCalibrSupl = _refValCalibrSupl;
                _fanTemperatureSetting.RefValCalibrSupl = _refValCalibrSupl;

                this.CalcOverallMinimumSpeedRatio();
                this.CalcOverallMaximumSpeedRatio();
                _fanStep4Setting.UpdateMax4(_overallMAxSpeedRatio);
                _fanStep1Setting.UpdateMin1(_overallMinSpeedRatio);

                // On old firmware the five demand steps are reloaded from the unit's current
                // values once the supply reference arrives. Only this supply handler does so; the
                // extract handler does not.
                if (this.IsOldVersion)
                {
                    _fanDemandSetting.UpdateValue(dataManager.FanSpeedMinInDemand.Value);
                    _fanHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
                    _fanvocSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
                    _fanco2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
                    _fanTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
                }
            };

            // Only the minimum ratio uses RpmSetMin, so only that ratio is recomputed and passed
            // to step 1.
            dataManager.RpmSetMin.Changed += () =>
            {
                _rpmSetMin = dataManager.RpmSetMin.Value;
                this.CalcOverallMinimumSpeedRatio();
                _fanStep1Setting.UpdateMin1(_overallMinSpeedRatio);
            };

            // Only the maximum ratio uses RpmSetMax, so only that ratio is recomputed and passed
            // to step 4.
            dataManager.RpmSetMax.Changed += () =>
            {
                _rpmSetMax = dataManager.RpmSetMax.Value;
                this.CalcOverallMaximumSpeedRatio();
                _fanStep4Setting.UpdateMax4(_overallMAxSpeedRatio);
            };

            dataManager.FanSpeedMaxInDemandRH.Changed += () =>
            {
                _fanHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
            };

            dataManager.FanSpeedMaxInDemandVOC.Changed += () =>
            {
                _fanvocSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
            };

            dataManager.FanSpeedMaxInDemandCO2.Changed += () =>
            {
                _fanco2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
            };

            // Routed through UpdateTempIfDemandChanged like every other reload of the temperature
            // step.
            dataManager.FanSpeedMaxInDemandTemp.Changed += () =>
            {
                UpdateTempIfDemandChanged(dataManager.FanSpeedMaxInDemandTemp.Value);
            };

            // Also becomes the temperature step's custom minimum, and the temperature value is
            // reloaded after that minimum moves. On 277 firmware the four max demand steps are
            // reloaded as well.
            dataManager.FanSpeedMinInDemand.Changed += () =>
            {
                _fanDemandSetting.UpdateValue(dataManager.FanSpeedMinInDemand.Value);
                _fanTemperatureSetting.UpdateMinCustom(dataManager.FanSpeedMinInDemand.Value);
                UpdateTempIfDemandChanged(dataManager.FanSpeedMaxInDemandTemp.Value);

                if (IsVersion277)
                {
                    _fanHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
                    _fanvocSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
                    _fanco2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
                    _fanTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
                }
             };

            // DemandControllerEnable is read only when the unit reports 6, because && stops early.
            // That read can itself shrink the list and move index 5 to 4 before the new index is
            // set.
            dataManager.AutoSetbackTo.Changed += () =>
            {
                // Firmware value 6 maps to index 4 when the sixth choice is absent, otherwise to
                // index 5; every other value maps to value - 1. Writes send AutoSetbackToIndex +
                // 1, which turns index 4 back into 5.
                if (dataManager.AutoSetbackTo.Value == 6 && DemandControllerEnable == false)
                    AutoSetbackToIndex = dataManager.AutoSetbackTo.Value - 2;
                else
                 AutoSetbackToIndex = dataManager.AutoSetbackTo.Value - 1;
            };
         
            // Board components carry the VOC and RH sensor bits; the Hac1 set carries the CO2
            // sensor bit.
            var cmpnts = dataManager.Components;
            cmpnts.Changed += () =>
            {
                VOCEnabled = cmpnts.CheckComponent(BoardComponents.VocSens);
                RHEnabled = cmpnts.CheckComponent(BoardComponents.RhSens);
            };

            var hacCmpn = dataManager.Hac1Components;
            hacCmpn.Changed += () =>
            {
                CO2Enabled = hacCmpn.CheckComponent(Models.Components.CO2Sensor);
            };

            dataManager.DemandTempControllerEnable.Changed += () =>
            {
                DemandTempControllerEnable = dataManager.DemandTempControllerEnable.Value;
                UpdateTempIfDemandChanged(dataManager.FanSpeedMaxInDemandTemp.Value);
            };


            // Max and min limits are shared, so each goes to both user overrides. Set points go
            // only to their own override.
            dataManager.SupplyFanRpmMaxInUserdefinedoverride.Changed += () =>
            {
                    _fanUserSetting1.UpdateSupplyMax(dataManager.SupplyFanRpmMaxInUserdefinedoverride.Value);
                    _fanUserSetting2.UpdateSupplyMax(dataManager.SupplyFanRpmMaxInUserdefinedoverride.Value);
            };

            dataManager.SupplyFanRpmMinInUserdefinedoverride.Changed += () =>
            {
                    _fanUserSetting1.UpdateSupplyMin(dataManager.SupplyFanRpmMinInUserdefinedoverride.Value);
                    _fanUserSetting2.UpdateSupplyMin(dataManager.SupplyFanRpmMinInUserdefinedoverride.Value);
            };


            dataManager.SupplyFanRpmSetPointUserdefinedoverride1.Changed += () =>
            {
                    _fanUserSetting1.UpdateSupply(dataManager.SupplyFanRpmSetPointUserdefinedoverride1.Value);
            };

            dataManager.SupplyFanRpmSetPointUserdefinedoverride2.Changed += () =>
            {
                    _fanUserSetting2.UpdateSupply(dataManager.SupplyFanRpmSetPointUserdefinedoverride2.Value);
            };

            dataManager.ExtractFanRpmMaxInUserdefinedoverride.Changed += () =>
            {
                    _fanUserSetting1.UpdateExtractMax(dataManager.ExtractFanRpmMaxInUserdefinedoverride.Value);
                    _fanUserSetting2.UpdateExtractMax(dataManager.ExtractFanRpmMaxInUserdefinedoverride.Value);
            };

            dataManager.ExtractFanRpmMinInUserdefinedoverride.Changed += () =>
            {
                    _fanUserSetting1.UpdateExtractMin(dataManager.ExtractFanRpmMinInUserdefinedoverride.Value);
                    _fanUserSetting2.UpdateExtractMin(dataManager.ExtractFanRpmMinInUserdefinedoverride.Value);
            };

            dataManager.ExtractFanRpmSetPointUserdefinedoverride1.Changed += () =>
            {
                    _fanUserSetting1.UpdateExtract(dataManager.ExtractFanRpmSetPointUserdefinedoverride1.Value);
            };

            dataManager.ExtractFanRpmSetPointUserdefinedoverride2.Changed += () =>
            {
                    _fanUserSetting2.UpdateExtract(dataManager.ExtractFanRpmSetPointUserdefinedoverride2.Value);
            };

            // The board system id is compared with the current unit in SystemID_Changed.
            dataManager.SystemID.Changed += () =>
                 SystemID_Changed(dataManager.SystemID.BoardSystems);

            // The five fan steps map one to one to the unit's FANStep parameters.
            var fanStep0SettingWelmetix = dataManager.FANStep0Setting;
            var fanStep1SettingWelmetix = dataManager.FANStep1Setting;
            var fanStep2SettingWelmetix = dataManager.FANStep2Setting;
            var fanStep3SettingWelmetix = dataManager.FANStep3Setting;
            var fanStep4SettingWelmetix = dataManager.FANStep4Setting;

            fanStep0SettingWelmetix.Changed += () =>
            {
                _fanStep0Setting.UpdateValue(fanStep0SettingWelmetix.Value);
            };

            fanStep1SettingWelmetix.Changed += () =>
            {
                _fanStep1Setting.UpdateValue(fanStep1SettingWelmetix.Value);
            };

            fanStep2SettingWelmetix.Changed += () =>
            {
                _fanStep2Setting.UpdateValue(fanStep2SettingWelmetix.Value);
            };

            fanStep3SettingWelmetix.Changed += () =>
            {
                _fanStep3Setting.UpdateValue(fanStep3SettingWelmetix.Value);
            };

            fanStep4SettingWelmetix.Changed += () =>
            {
                _fanStep4Setting.UpdateValue(fanStep4SettingWelmetix.Value);
            };

            // Adds a second FanSpeedMinInDemand handler beside the earlier one. It mirrors the raw
            // value into the FanSpeedMinInDemand property.
            if (_isNewVer)
            {
                dataManager.FanSpeedMinInDemand.Changed += () =>
                {
                    FanSpeedMinInDemand = dataManager.FanSpeedMinInDemand.Value;
                    RaisePropertyChanged("FanSpeedMinInDemand");
                };
            }
        }

        /// <summary>
        /// Reloads the temperature step with the given value every time. Callers pass the unit's
        /// temperature value whenever it, the demand minimum or the controller flag changes.
        /// </summary>
        public void UpdateTempIfDemandChanged(uint value)
        {
            _fanTemperatureSetting.UpdateValue(value);
        }

        /// <summary>
        /// Acts only when the new id differs from CurrentUnit. It does not change CurrentUnit
        /// itself.
        /// </summary>
        private void SystemID_Changed(int value)
        {
            if (systemSettings.CurrentUnit != value)
            {
                // A unit with no settings leaves the fireplace as it is; that rule is written
                // below.
                UnitSettings dropping = systemSettings.GetUnitSettings(value);
                // A system with no unit settings leaves the fireplace as it is.
                if (dropping != null)
                 Fireplace.IsEnabled =dropping.EnaFirePlace;
            }
        }

        /// <summary>
        /// Picks the parameters to read from the version flags. Without a 296 or 300 flag it
        /// returns the fireplace and the five fan steps. 296 adds the demand minimum, auto setback
        /// and four demand maxima; 300 adds those plus the eight user override parameters.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            ParameterNames[] dependenses = { ParameterNames.FireplacePresent, ParameterNames.FANStep0Setting, ParameterNames.FANStep1Setting, ParameterNames.FANStep2Setting, ParameterNames.FANStep3Setting, ParameterNames.FANStep4Setting, };
            if (IsVersion296 == true)
                    dependenses = new ParameterNames[]
                    {
                        ParameterNames.FireplacePresent, ParameterNames.FANStep0Setting, ParameterNames.FANStep1Setting,
                        ParameterNames.FANStep2Setting, ParameterNames.FANStep3Setting, ParameterNames.FANStep4Setting,
                        ParameterNames.FanSpeedMinInDemand, ParameterNames.BSB_PARA_AutoSetbackTo,
                        ParameterNames.FanSpeedMaxInDemandRH, ParameterNames.FanSpeedMaxInDemandVOC,
                        ParameterNames.FanSpeedMaxInDemandCO2, ParameterNames.FanSpeedMaxInDemandTemp
                    };
            // Checked last, so on 300 firmware this array replaces the 296 one, if both were ever
            // set.
            if (IsVersion300 == true)
            {
                dependenses = new ParameterNames[]
                    {
                        ParameterNames.FireplacePresent, ParameterNames.FANStep0Setting, ParameterNames.FANStep1Setting,
                        ParameterNames.FANStep2Setting, ParameterNames.FANStep3Setting, ParameterNames.FANStep4Setting,
                        ParameterNames.BSB_PARA_AutoSetbackTo,ParameterNames.FanSpeedMinInDemand,
                        ParameterNames.FanSpeedMaxInDemandRH, ParameterNames.FanSpeedMaxInDemandVOC,
                        ParameterNames.FanSpeedMaxInDemandCO2, ParameterNames.FanSpeedMaxInDemandTemp,
                        ParameterNames.SupplyFanRpmMaxInUserdefinedoverride,
                        ParameterNames.SupplyFanRpmSetPointUserdefinedoverride1,
                        ParameterNames.SupplyFanRpmSetPointUserdefinedoverride2,
                        ParameterNames.SupplyFanRpmMinInUserdefinedoverride,
                        ParameterNames.ExtractFanRpmMaxInUserdefinedoverride,
                        ParameterNames.ExtractFanRpmSetPointUserdefinedoverride1,
                        ParameterNames.ExtractFanRpmSetPointUserdefinedoverride2,
                        ParameterNames.ExtractFanRpmMinInUserdefinedoverride,
                    };
            }
            return dependenses;
        }

        /// <summary>
        /// Builds the write list the same way, with later checks replacing earlier arrays. Old
        /// firmware, and any state before a version is known, writes only the fireplace and the
        /// five fan steps.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            ParameterRawData[] data =
            {
                new ParameterRawData(ParameterNames.FireplacePresent, RtdbDataConverter.ToRaw((uint) Fireplace.Selected.Value)),
                new ParameterRawData(ParameterNames.FANStep0Setting, _fanStep0Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FANStep1Setting, _fanStep1Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FANStep2Setting, _fanStep2Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FANStep3Setting, _fanStep3Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FANStep4Setting, _fanStep4Setting.GetParamData())
            };

            // True only when the old, 296 and 300 flags are all clear, which after the firmware
            // handler means firmware above Version277 and below Version296. It adds auto setback,
            // sent as index plus 1, and the demand minimum.
            if(IsVersion300 == false && IsOldVersion == false && IsVersion296 == false)
            {
                data = new[]
                {
                    new ParameterRawData(ParameterNames.FireplacePresent, RtdbDataConverter.ToRaw((uint) Fireplace.Selected.Value)),
                    new ParameterRawData(ParameterNames.FANStep0Setting, _fanStep0Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep1Setting, _fanStep1Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep2Setting, _fanStep2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep3Setting, _fanStep3Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep4Setting, _fanStep4Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.BSB_PARA_AutoSetbackTo,RtdbDataConverter.ToRaw(AutoSetbackToIndex + 1)),
                    new ParameterRawData(ParameterNames.FanSpeedMinInDemand, _fanDemandSetting.GetParamData()),
                };
            }
            // 296 firmware also writes the four demand maxima taken from their step models.
            if (IsVersion296 == true)
                    data = new[]
                    {
                    new ParameterRawData(ParameterNames.FireplacePresent, RtdbDataConverter.ToRaw((uint) Fireplace.Selected.Value)),
                    new ParameterRawData(ParameterNames.FANStep0Setting, _fanStep0Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep1Setting, _fanStep1Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep2Setting, _fanStep2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep3Setting, _fanStep3Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep4Setting, _fanStep4Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.BSB_PARA_AutoSetbackTo,RtdbDataConverter.ToRaw(AutoSetbackToIndex + 1)),
                    new ParameterRawData(ParameterNames.FanSpeedMinInDemand, _fanDemandSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandRH,_fanHumiditySetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandVOC,_fanvocSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandCO2,_fanco2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandTemp,_fanTemperatureSetting.GetParamData())
                    };
            // FanSpeedMaxInDemandTemp carries the temperature step when the temperature controller
            // is on, and the demand minimum otherwise. User set points are written as speed ratios
            // from the override models. The three user defined max and min parameters are written
            // as 0.
            if (IsVersion300 == true)
                    data = new[]
                    {
                    new ParameterRawData(ParameterNames.FireplacePresent, RtdbDataConverter.ToRaw((uint) Fireplace.Selected.Value)),
                    new ParameterRawData(ParameterNames.FANStep0Setting, _fanStep0Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep1Setting, _fanStep1Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep2Setting, _fanStep2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep3Setting, _fanStep3Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FANStep4Setting, _fanStep4Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.BSB_PARA_AutoSetbackTo,RtdbDataConverter.ToRaw(AutoSetbackToIndex + 1)),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandTemp,
                                        this.DemandTempControllerEnable==true ? _fanTemperatureSetting.GetParamData():_fanDemandSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMinInDemand, _fanDemandSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandRH,_fanHumiditySetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandVOC,_fanvocSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandCO2,_fanco2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.SupplyFanRpmSetPointUserdefinedoverride1,RtdbDataConverter.ToRaw(_fanUserSetting1.SpeedRatioSupply)),
                    new ParameterRawData(ParameterNames.SupplyFanRpmSetPointUserdefinedoverride2,RtdbDataConverter.ToRaw(_fanUserSetting2.SpeedRatioSupply)),
                    new ParameterRawData(ParameterNames.ExtractFanRpmSetPointUserdefinedoverride1,RtdbDataConverter.ToRaw(_fanUserSetting1.SpeedRatioExtract)),
                    new ParameterRawData(ParameterNames.ExtractFanRpmSetPointUserdefinedoverride2,RtdbDataConverter.ToRaw(_fanUserSetting2.SpeedRatioExtract)),
                    new ParameterRawData(ParameterNames.SupplyFanRpmMaxInUserdefined,RtdbDataConverter.ToRaw(0)),
                    new ParameterRawData(ParameterNames.ExtractFanRpmMaxInUserdefined,RtdbDataConverter.ToRaw(0)),
                    new ParameterRawData(ParameterNames.SupplyFanRpmMinInUserdefined,RtdbDataConverter.ToRaw(0))
                    };

            return data;
        }

        /// <summary>
        /// Rebuilds all three lists from scratch, so repeated calls on firmware changes never
        /// duplicate entries. Fan steps are listed from step 4 down to step 0.
        /// </summary>
        public void BoardSystemHandle(BoardSystem bs)
        {
            // All fan steps are made visible first, because ForHousingSynq and ForIsolationSynk
            // ignore changes from invisible steps.
            _fanStep0Setting.IsVisible = true;
            _fanStep1Setting.IsVisible = true;
            _fanStep2Setting.IsVisible = true;
            _fanStep3Setting.IsVisible = true;
            _fanStep4Setting.IsVisible = true;
            _fans.Clear();
            _fans.Add(_fanStep4Setting);
            _fans.Add(_fanStep3Setting);
            _fans.Add(_fanStep2Setting);
            _fans.Add(_fanStep1Setting);
            _fans.Add(_fanStep0Setting);

            _fansmode.Clear();
            _fansmode.Add(_fanDemandSetting);
            _fansmode.Add(_fanHumiditySetting);
            _fansmode.Add(_fanvocSetting);
            _fansmode.Add(_fanco2Setting);
            // The temperature demand step is offered only on 296 or 300 firmware.
            if (IsVersion300 == true || IsVersion296 == true)
            {
                _fansmode.Add(_fanTemperatureSetting);
            }

            _fansuser.Clear();
            _fansuser.Add(_fanUserSetting1);
            _fansuser.Add(_fanUserSetting2);



            // Requires settings for the current unit, since EnaFirePlace is read directly from the
            // lookup result.
            UnitSettings unit = systemSettings.GetUnitSettings(systemSettings.CurrentUnit);
       
            Fireplace.IsEnabled = unit.EnaFirePlace;
        }

        public event Action<HousingKind> HousingKindChanged;

        /// <summary>
        /// Copies the delegate so the null check and the call use the same handler list.
        /// </summary>
        public void OnHousingChanged(HousingKind newValue)
        {
            var localHandle = HousingKindChanged;
            if (localHandle != null)
                localHandle(newValue);
        }

        /// <summary>
        /// After the base reset, sets the pickers back to poor isolation and no fireplace in both
        /// branches. Reset type 1 also restores step 0's enabled state saved by the last
        /// HousingChanged and picks Social housing for unit 4. Other reset types always pick
        /// NonSocial.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();
            if (_systemSettings.CustomerSettings.TypeReset == 1)
            {
                _fanStep0Setting.IsEnabled = _oldSatetFan0;
                if (_systemSettings.CurrentUnit == 4)
                    Housing.SetSelected(HousingKind.Social);
                else
                    Housing.SetSelected(HousingKind.NonSocial);
                Isolation.SetSelected(IsolationOfHouseKind.Poor);
                Fireplace.SetSelected(FireplaceInHouse.NotPresent);
            }
            else
            {
                Housing.SetSelected(HousingKind.NonSocial);
                Isolation.SetSelected(IsolationOfHouseKind.Poor);
                Fireplace.SetSelected(FireplaceInHouse.NotPresent);
            }
        }

        /// <summary>
        /// Only reset type 1 reloads air flow; other types leave every step unchanged. Fan and
        /// demand steps take the customer default values.
        /// </summary>
        public void OnResetAirFlow()
        {
            if (_systemSettings.CustomerSettings.TypeReset == 1)
            {
                _fanStep0Setting.UpdateValue(_systemSettings.CustomerSettings.prmFANStep0Setting);
                _fanStep1Setting.UpdateValue(_systemSettings.CustomerSettings.prmFANStep1Setting);
                _fanStep2Setting.UpdateValue(_systemSettings.CustomerSettings.prmFANStep2Setting);
                _fanStep3Setting.UpdateValue(_systemSettings.CustomerSettings.prmFANStep3Setting);
                _fanStep4Setting.UpdateValue(_systemSettings.CustomerSettings.prmFANStep4Setting);
                _fanTemperatureSetting.UpdateValue(_systemSettings.CustomerSettings.prmFanSpeedMaxInDemandTemp);
                _fanvocSetting.UpdateValue(_systemSettings.CustomerSettings.prmFanSpeedMaxInDemandVOC);
                _fanco2Setting.UpdateValue(_systemSettings.CustomerSettings.prmFanSpeedMaxInDemandCO2);
                _fanDemandSetting.UpdateValue(_systemSettings.CustomerSettings.prmFanSpeedMinInDemand);
                _fanHumiditySetting.UpdateValue(_systemSettings.CustomerSettings.prmFanSpeedMaxInDemandRH);
                

                // Here each override gets its own customer max and min, while values from the unit
                // give both overrides the same shared limits. Limits are loaded before the set
                // points.
                _fanUserSetting1.UpdateSupplyMax((uint)_systemSettings.CustomerSettings.prmSupplyFanRpmSetPointUserdefinedoverride1.Maximum);
                _fanUserSetting2.UpdateSupplyMax((uint)_systemSettings.CustomerSettings.prmSupplyFanRpmSetPointUserdefinedoverride2.Maximum);
                _fanUserSetting1.UpdateSupplyMin((uint)_systemSettings.CustomerSettings.prmSupplyFanRpmSetPointUserdefinedoverride1.Minimum);
                _fanUserSetting2.UpdateSupplyMin((uint)_systemSettings.CustomerSettings.prmSupplyFanRpmSetPointUserdefinedoverride2.Minimum);
                _fanUserSetting1.UpdateSupply((uint)_systemSettings.CustomerSettings.prmSupplyFanRpmSetPointUserdefinedoverride1.Value);
                _fanUserSetting2.UpdateSupply((uint)_systemSettings.CustomerSettings.prmSupplyFanRpmSetPointUserdefinedoverride2.Value);
                _fanUserSetting1.UpdateExtractMax((uint)_systemSettings.CustomerSettings.prmExtractFanRpmSetPointUserdefinedoverride1.Maximum);
                _fanUserSetting2.UpdateExtractMax((uint)_systemSettings.CustomerSettings.prmExtractFanRpmSetPointUserdefinedoverride2.Maximum);
                _fanUserSetting1.UpdateExtractMin((uint)_systemSettings.CustomerSettings.prmExtractFanRpmSetPointUserdefinedoverride1.Minimum);
                _fanUserSetting2.UpdateExtractMin((uint)_systemSettings.CustomerSettings.prmExtractFanRpmSetPointUserdefinedoverride2.Minimum);
                _fanUserSetting1.UpdateExtract((uint)_systemSettings.CustomerSettings.prmExtractFanRpmSetPointUserdefinedoverride1.Value);
                _fanUserSetting2.UpdateExtract((uint)_systemSettings.CustomerSettings.prmExtractFanRpmSetPointUserdefinedoverride2.Value);

            }

        }

        /// <summary>
        /// Hides the new-version part of the view and clears _isNewVer. Clearing _isNewVer matters
        /// only before SetDepending.
        /// </summary>
        public void Updatelist()
        {
            _isNewVer = false;
            isNewVersion = Visibility.Collapsed;
            RaisePropertyChanged("isNewVersion");
        }

        /// <summary>
        /// Turns RpmSetMax into a percentage of each fan's reference, truncated, and keeps the
        /// smaller. Example: 2000 rpm with references 4000 and 8000 gives 50 and 25, so 25. A zero
        /// reference or zero max leaves that side at -1, which then wins, so one missing side gives
        /// -1.
        /// </summary>
        private void CalcOverallMaximumSpeedRatio()
        {
            int calcRatioEx = -1;
            int calcRatioSupl = -1;

            if (_refValCalibrEx != 0 && _rpmSetMax != 0)
                calcRatioEx = (int)(((float)_rpmSetMax / (float)_refValCalibrEx) * 100);

            if (_refValCalibrSupl != 0 && _rpmSetMax != 0)
                calcRatioSupl = (int)(((float)_rpmSetMax / (float)_refValCalibrSupl) * 100);

            if(calcRatioEx < calcRatioSupl)
            {
                _overallMAxSpeedRatio = calcRatioEx;
                return;
            }

            _overallMAxSpeedRatio = calcRatioSupl;
        }

        /// <summary>
        /// Turns RpmSetMin into a percentage of each reference and keeps the larger. Example: 1000
        /// rpm with references 4000 and 8000 gives 25 and 12.5, truncated to 12, so 25. A missing
        /// side stays -1 and loses; the result is -1 only when both sides are missing.
        /// </summary>
        private void CalcOverallMinimumSpeedRatio()
        {
            int calcRatioEx = -1;
            int calcRatioSupl = -1;

            if (_refValCalibrEx != 0 && _rpmSetMin != 0)
                calcRatioEx = (int)(((float)_rpmSetMin / (float)_refValCalibrEx) * 100);

            if (_refValCalibrSupl != 0 && _rpmSetMin != 0)
                calcRatioSupl = (int)(((float)_rpmSetMin / (float)_refValCalibrSupl) * 100);

            if (calcRatioEx > calcRatioSupl)
            {
                _overallMinSpeedRatio = calcRatioEx;
                return;
            }

            _overallMinSpeedRatio = calcRatioSupl;
        }

        /// <summary>
        /// Runs when step 0 changes: enabled means NonSocial, disabled means Social. The picker is
        /// set without notifying, so HousingChanged does not run and reset step 0. Nothing happens
        /// if it already matches.
        /// </summary>
        private void ForHousingSynq(FanStepViewModel obj)
        {
            if (!obj.IsVisible)
                return;  
            var visible = obj.IsEnabled ? HousingKind.NonSocial : HousingKind.Social;
            var housing = Housing.Selected;
            if (housing == null)
            {
                Housing.SetSelectedWithoutNotify(visible);
                return;
            }
            if (housing.Value != visible)
            {
                Housing.SetSelectedWithoutNotify(visible);
                return;
            } 
        }

        /// <summary>
        /// Runs when step 1 changes and looks for the isolation preset whose speed ratio equals
        /// step 1's. If several match, the last one listed wins; no match gives NotDefined.
        /// </summary>
        private void ForIsolationSynk(FanStepViewModel obj)
        {
            if (!obj.IsVisible)
                return;

            var hypothetical = IsolationOfHouseKind.NotDefined;
            foreach (var housesSetting in _systemSettings.CustomerSettings.HousesSettings)
            {
                if (obj.SpeedRatio == housesSetting.Value.SpeedRatio)
                    hypothetical = housesSetting.Key;
            }

            var housing = Isolation.Selected;
            // With no selection yet, a missing match leaves the picker empty. With a selection, a
            // missing match replaces it with NotDefined.
            if (housing == null)
            {
                if(hypothetical!= IsolationOfHouseKind.NotDefined)
                    Isolation.SetSelectedWithoutNotify(hypothetical);
            }
            else
            {
                if (housing.Value != hypothetical)
                {
                    // Set without notifying, so IsolationChanged does not copy a preset back into
                    // step 1.
                    Isolation.SetSelectedWithoutNotify(hypothetical);
                }
            }
            // The picker is usable only while step 1 matches a preset.
            Isolation.IsEnabled = !(hypothetical == IsolationOfHouseKind.NotDefined);
        }

        /// <summary>
        /// Runs on a notifying housing change. Step 0's enabled state is saved before being
        /// overwritten so OnReset can restore it; Social housing disables step 0.
        /// </summary>
        private void HousingChanged(HousingItemViewModel obj)
        {
            IsSocial = obj.Value == HousingKind.Social;
            RaisePropertyChanged("IsSocial");
            _oldSatetFan0 = _fanStep0Setting.IsEnabled;
            _fanStep0Setting.IsEnabled = obj.Value != HousingKind.Social;
            OnHousingChanged(obj.Value);
        }

        /// <summary>
        /// Copies the chosen preset's speed ratio, auto setback and duty cycle into step 1 and
        /// enables it. The chosen kind must have an entry in HousesSettings.
        /// </summary>
        private void IsolationChanged(IsolationItemViewModel obj)
        {
            var isolation = _systemSettings.CustomerSettings.HousesSettings[obj.Value];
            var speed = isolation.SpeedRatio;
            _fanStep1Setting.IsEnabled = true;
            _fanStep1Setting.AutoSetback = isolation.AutoSetback;
            _fanStep1Setting.SpeedRatio = speed;
            _fanStep1Setting.DutyCycle = isolation.DutyCycle;
        }
    }
}
