/*
 * Mirrors the bypass temperature limits and the manual bypass timeout between the controller's
 * real-time database and editable range settings, and decides whether bypass counts as enabled.
 * SetDepending hooks board change events. The minimum values and the timeout are copied straight
 * in. The two maximum values go through CheckBypass and CheckBypassSummer, which treat a board
 * value of 0 as off and set IsBypassEdabled only once both maxima have been seen. GetRtdbData
 * turns the current state back into raw parameters and writes 0 as the maximum when bypass is off.
 * GetDependending clears the last-seen maxima so that the next board read is processed afresh.
 */
using System;
using System.Collections.Generic;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using System.Windows;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
#pragma warning disable 67

    public class BypassSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings _systemSettings;
        /// <summary>
        /// Backing flag for both IsBypassEdabled and IsBypassSummerEdabled; the two properties read
        /// and write this one field, so winter and summer enablement can never differ.
        /// </summary>
        private bool _isBpEdabled;
        /// <summary>
        /// Per-season results of the last board check, combined with a logical AND into
        /// IsBypassEdabled.
        /// </summary>
        private bool _isbypass = false;
        private bool _isbypasssummer = false;
        private bool _isSummerWinterBypass = false;

        /// <summary>
        /// Each is set once the matching maximum has been read from the board; IsBypassEdabled is
        /// only recomputed when both are set, and nothing in this class clears them again.
        /// </summary>
        private bool _bypassSummerUpdate = false;
        private bool _bypassUpdate = false;
        /// <summary>
        /// Last board maximum seen; -100 lies far from any real reading, so the first value,
        /// including 0, always counts as a change.
        /// </summary>
        private double _bypassTmaxOldValueFromBoard = -100;
        private double _bypassTmaxSummerOldValueFromBoard = -100;
        public BypassSettingsViewModel()
            : base(CitizenId.SettingBypass, ResetSettingsAvailable.Allowed)
        {
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            _isBpEdabled = false;
            // The range settings come from the shared customer settings, so their limits, defaults
            // and enabled state are those configured there.
            Tmin = _systemSettings.CustomerSettings.Tmin;
            Tmax = _systemSettings.CustomerSettings.Tmax;
            TminSummer = _systemSettings.CustomerSettings.TminSummer;
            TmaxSummer = _systemSettings.CustomerSettings.TmaxSummer;
            ManualBypassTimeout = _systemSettings.CustomerSettings.ManualBypassTimeout;
            // The whole bypass block is shown only when the customer settings include a bypass.
            ComponentVisibility = (_systemSettings.CustomerSettings.IsBypassInclude) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The setter has no equality check, so every assignment raises change notices; it also
        /// raises the summer name because both getters read the same field.
        /// </summary>
        public bool IsBypassEdabled
        {
            get { return _isBpEdabled; }
            set
            {
                _isBpEdabled = value;
                RaisePropertyChanged("IsBypassEdabled");
                RaisePropertyChanged("IsBypassSummerEdabled");
            }
        }

        /// <summary>
        /// Writes the shared flag but notifies only its own name, so views bound to IsBypassEdabled
        /// are not told of a change made here.
        /// </summary>
        public bool IsBypassSummerEdabled
        {
            get { return _isBpEdabled; }
            set
            {
                _isBpEdabled = value;
                RaisePropertyChanged("IsBypassSummerEdabled");
            }
        }

        /// <summary>
        /// Set from the firmware version; when false, the summer maximum is ignored when deciding
        /// enablement.
        /// </summary>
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
        /// Values reach this view model only through these handlers, so this must be wired before
        /// board data arrives; each handler enables its control after filling it.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            dataManager.FirmwareVer.Changed += delegate
            {
                FirmwareVersion = dataManager.FirmwareVer.Value;
                // Split summer and winter bypass is assumed only when the firmware reports
                // Version296 or later.
                IsSummerWinterBypass = (FirmwareVersion >= Version296);
            };

            dataManager.BypassTmin.Changed += delegate
            {
                Tmin.Value = dataManager.BypassTmin.Value;
                Tmin.IsEnabled = true;
            };
            dataManager.BypassTminSummer.Changed += delegate
            {
                TminSummer.Value = dataManager.BypassTminSummer.Value;
                TminSummer.IsEnabled = true;
            };

            dataManager.BypassTmaxSummer.Changed += delegate
            {
                CheckBypassSummer(dataManager);
            };

            dataManager.BypassTmax.Changed += delegate
            {
                CheckBypass(dataManager);
            };
            dataManager.BypassTimeout.Changed += delegate
            {
                // The board timeout is in seconds and is rounded up to whole minutes here.
                // Math.Round rounds halves to even, so a value above its rounded result gets one
                // more minute. For example, 150 s gives 2.5, which rounds to 2 and then becomes 3;
                // 170 s gives 2.83, which rounds to 3 and stays 3; 120 s stays 2.
                var tempManualByPassValue = dataManager.BypassTimeout.Value / 60.0;
                var divisionResult = (double)Math.Round(tempManualByPassValue);
                ManualBypassTimeout.Value = (tempManualByPassValue > divisionResult) ? divisionResult + 1 : divisionResult;
                ManualBypassTimeout.IsEnabled = true;
            };
        }

     
        public IEnumerable<ParameterNames> GetDependending()
        {
            // Resetting the sentinels makes CheckBypass and CheckBypassSummer treat the next board
            // values as new even if they equal the last ones, so the controls are refreshed on
            // each read cycle.
            _bypassTmaxOldValueFromBoard = -100;
            _bypassTmaxSummerOldValueFromBoard = -100;

            return new[]
            {
                ParameterNames.prmBypassTmin,
                ParameterNames.prmBypassTmax,
                 ParameterNames.prmRamIdxBypassManualTimeout
            };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            var tMin = 0.0;
            var tMax = 0.0;
            var tminSummer = 0.0;
            var tmaxSummer = 0.0;
            var manualbypasstimeintezval = (uint)0;

            // With bypass off, the configured defaults are sent instead of the edited values. The
            // (uint) cast applies before the multiplication by 60, so a fractional minute count is
            // truncated first; for example, 3 min becomes 180 s, the inverse of the rounding in
            // SetDepending.
            if (!IsBypassEdabled)
            {
                tMin = _systemSettings.CustomerSettings.Tmin.Default;
                tMax = _systemSettings.CustomerSettings.Tmax.Default;
                tminSummer = _systemSettings.CustomerSettings.TminSummer.Default;
                tmaxSummer = _systemSettings.CustomerSettings.TmaxSummer.Default;
                manualbypasstimeintezval = (uint)_systemSettings.CustomerSettings.ManualBypassTimeout.Default * 60;
            }
            else
            {
                tMin = Tmin.Value;
                tMax = Tmax.Value;
                tminSummer = TminSummer.Value;
                tmaxSummer = TmaxSummer.Value;
                manualbypasstimeintezval = (uint)ManualBypassTimeout.Value * 60;
            }
            // A maximum of 0 is how the board marks bypass off, which matches the 0 test in
            // CheckBypass; both checks read the same flag, so they always zero both maxima
            // together.
            if (!IsBypassEdabled)
            {
                tMax = 0;
            }
            if (!IsBypassSummerEdabled)
            {
                tmaxSummer = 0;
            }
         
            // The RAM-index min and max copies are sent as integers, so fractional degrees are
            // dropped (21.7 becomes 21); the summer limits go out under prmBypassTminval and
            // prmBypassTmaxval.
            return new[]
            {
                new ParameterRawData(ParameterNames.prmRamIdxBypassManualTimeout ,manualbypasstimeintezval.ToRaw()),
                new ParameterRawData(ParameterNames.prmBypassTmin, tMin.ToRaw()),
                new ParameterRawData(ParameterNames.prmBypassTmax, tMax.ToRaw()),
                new ParameterRawData(ParameterNames.prmRamIdxBypassTminval, ((int)tMin).ToRaw()),
                new ParameterRawData(ParameterNames.prmRamIdxBypassTmaxval, ((int)tMax).ToRaw()),

                new ParameterRawData(ParameterNames.prmBypassTminval, tminSummer.ToRaw()),
                new ParameterRawData(ParameterNames.prmBypassTmaxval, tmaxSummer.ToRaw())
            };
        }

        /// <summary>
        /// TypeReset 0 also runs the base reset; TypeReset 1 overwrites the copied customer values
        /// with the stored prm values. Nothing is restored for a season whose flag is off.
        /// </summary>
        public override void OnReset()
        {
            if (_systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
            }
            if (IsBypassEdabled)
            {
                Tmin.IsEnabled = _systemSettings.CustomerSettings.Tmin.IsEnabled;
                Tmin.Value = _systemSettings.CustomerSettings.Tmin.Value;
                Tmax.IsEnabled = _systemSettings.CustomerSettings.Tmax.IsEnabled;
                Tmax.Value = _systemSettings.CustomerSettings.Tmax.Value;
                ManualBypassTimeout.IsEnabled = _systemSettings.CustomerSettings.ManualBypassTimeout.IsEnabled;
                // The timeout takes the default rather than the current customer value, unless
                // TypeReset 1 replaces it below.
                ManualBypassTimeout.Value = _systemSettings.CustomerSettings.ManualBypassTimeout.Default;

                if (_systemSettings.CustomerSettings.TypeReset == 1)
                {
                    Tmin.Value = _systemSettings.CustomerSettings.prmBypassTminval;
                    Tmax.Value = _systemSettings.CustomerSettings.prmBypassTmaxval;
                    ManualBypassTimeout.Value = _systemSettings.CustomerSettings.prmRamIdxBypassManualTimeout;
                }
            }
            if (IsBypassSummerEdabled)
            {
                TminSummer.IsEnabled = _systemSettings.CustomerSettings.TminSummer.IsEnabled;
                TminSummer.Value = _systemSettings.CustomerSettings.TminSummer.Value;
                TmaxSummer.IsEnabled = _systemSettings.CustomerSettings.TmaxSummer.IsEnabled;
                TmaxSummer.Value = _systemSettings.CustomerSettings.TmaxSummer.Value;
                if (_systemSettings.CustomerSettings.TypeReset == 1)
                {
                    TminSummer.Value = _systemSettings.CustomerSettings.prmBypassTminvalSummer;
                    TmaxSummer.Value = _systemSettings.CustomerSettings.prmBypassTmaxvalSummer;

                }
            }
        }

        public RangeSettingViewModel Tmin { get; }
        public RangeSettingViewModel Tmax { get; }
        public RangeSettingViewModel TminSummer { get; }
        public RangeSettingViewModel TmaxSummer { get; }
        public RangeSettingViewModel ManualBypassTimeout { get; }
        public Visibility ComponentVisibility { get; set; }

        /// <summary>
        /// Acts only when the board value differs from the last one by 0.001 or more. A 0 turns the
        /// summer flag off and parks the slider at its minimum; any other value is shown as is. On
        /// firmware without the summer and winter split, the summer flag is forced on, so only the
        /// winter maximum decides. For example, Tmax 22 with TmaxSummer 0 on newer firmware gives
        /// true AND false, so bypass is shown as disabled.
        /// </summary>
        private void CheckBypassSummer(DataManager dataManager)
        {
            if (!(Math.Abs(_bypassTmaxSummerOldValueFromBoard - dataManager.BypassTmaxSummer.Value) < 0.001))
            {
                _bypassTmaxSummerOldValueFromBoard = dataManager.BypassTmaxSummer.Value;
                _bypassSummerUpdate = true;
                if (Math.Abs(dataManager.BypassTmaxSummer.Value - 0.0f) < 0.001)
                {
                    _isbypasssummer = false;
                    TmaxSummer.Value = TmaxSummer.Minimum;
                }
                else
                {
                    _isbypasssummer = true;
                    TmaxSummer.Value = dataManager.BypassTmaxSummer.Value;
                }
                TmaxSummer.IsEnabled = true;

                if (!IsSummerWinterBypass)
                {
                    _isbypasssummer = true;
                }
                if (_bypassSummerUpdate && _bypassUpdate)
                {
                    IsBypassEdabled = (_isbypasssummer & _isbypass);
                }
            }
        }
        /// <summary>
        /// Same steps as CheckBypassSummer, but for the winter maximum; it also forces the summer
        /// flag on for older firmware, so the result holds whichever event arrives last.
        /// </summary>
        private void CheckBypass(DataManager dataManager)
        {
            if (!(Math.Abs(_bypassTmaxOldValueFromBoard - dataManager.BypassTmax.Value) < 0.001))
            {
                _bypassTmaxOldValueFromBoard = dataManager.BypassTmax.Value;
                _bypassUpdate = true;
                if (Math.Abs(dataManager.BypassTmax.Value - 0.0f) < 0.001)
                {
                    _isbypass = false;
                    Tmax.Value = Tmax.Minimum;
                }
                else
                {
                    _isbypass = true;
                    Tmax.Value = dataManager.BypassTmax.Value;
                }
                Tmax.IsEnabled = true;

                if (!IsSummerWinterBypass)
                {
                    _isbypasssummer = true;
                }
                if (_bypassSummerUpdate && _bypassUpdate)
                {
                    IsBypassEdabled = (_isbypasssummer & _isbypass);
                }
            }
        }

        public event Action<IEnumerable<ParameterRawData>> SetTestType;
        private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot leave it null.
            var handler = SetTestType;
            if (handler != null)
                handler(prmRawData);
        }
    }

#pragma warning restore 67
}
