/*
 * Backs the bypass settings panel: it mirrors the board's bypass temperatures and manual timeout
 * into range controls taken from CustomerSettings, and writes them back as raw parameters.
 * SetDepending subscribes to DataManager change events, GetDependending names the parameters to
 * read and puts the last-seen maxima back to -100 so the next readings pass the change test, and
 * GetRtdbData builds the outgoing list. CheckBypass, run from both maximum-temperature events,
 * derives IsBypassEdabled from whether the maxima are zero, and that flag then decides whether
 * GetRtdbData sends the edited values or the defaults. OnReset restores the controls according to
 * CustomerSettings.TypeReset.
 */
using System;
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Implements IRtdbDependent to receive board values and IRtdbUpdates to supply values to
    /// write; the bypass flags held here link the two sides.
    /// </summary>
    public class BypassSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings systemSettings;
        private readonly RangeSettingViewModel tmin;
        private readonly RangeSettingViewModel tmax;
        private readonly RangeSettingViewModel tminsummer;
        private readonly RangeSettingViewModel tmaxsummer;
        private readonly RangeSettingViewModel manualBypassTimeout;
        /// <summary>
        /// Backing flag for IsBypassEdabled; it starts false, so GetRtdbData sends defaults until
        /// CheckBypass has set it true.
        /// </summary>
        private bool isBpEdabled;
        private bool isBpSummerEdabled;
        /// <summary>
        /// Set from the firmware version; while false, CheckBypass forces the summer flag true so
        /// only BypassTmax decides.
        /// </summary>
        private bool isSummerWinterBypass;
        /// <summary>
        /// Results of CheckBypass: isbypass is true when the board's BypassTmax is nonzero,
        /// isbypasssummer when BypassTmaxSummer is nonzero.
        /// </summary>
        private bool isbypass;
        private bool isbypasssummer;
        /// <summary>
        /// Last BypassTmax and BypassTmaxSummer handled by CheckBypass; a value is only
        /// re-evaluated when it differs from these by at least 0.001. Starting at -100, a first
        /// reading of 0 differs by 100 and is processed.
        /// </summary>
        private double bypassTmaxOldValueFromBoard = -100;
        private double bypassTmaxSummerOldValueFromBoard = -100;

        public BypassSettingsViewModel()
            : base(CitizenId.SettingBypass, ResetSettingsAvailable.Allowed)
        {
            // ISystemSettings is resolved from the application's Unity container; CustomerSettings
            // on it supplies the controls, defaults and reset values used throughout.
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            isBpEdabled = false;
            isBpSummerEdabled = false;
            // create controls

            tmin = systemSettings.CustomerSettings.Tmin;
            // The range controls are taken from CustomerSettings rather than built here, and
            // OnReset later reads values back from the same CustomerSettings entries.
            tmax = systemSettings.CustomerSettings.Tmax;
            tminsummer = systemSettings.CustomerSettings.TminSummer;
            tmaxsummer = systemSettings.CustomerSettings.TmaxSummer;
            manualBypassTimeout = systemSettings.CustomerSettings.ManualBypassTimeout;
            // Visibility is decided once, at construction, from IsBypassInclude.
            ComponentVisibility = systemSettings.CustomerSettings.IsBypassInclude ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Properties

        /// <summary>
        /// Read-only accessors for the range controls; SetDepending and OnReset change their Value
        /// and IsEnabled through these.
        /// </summary>
        public RangeSettingViewModel Tmin
        {
            get { return tmin; }
        }

        public RangeSettingViewModel Tmax
        {
            get { return tmax; }
        }

        public RangeSettingViewModel TminSummer
        {
            get { return tminsummer; }
        }

        public RangeSettingViewModel TmaxSummer
        {
            get { return tmaxsummer; }
        }

        public RangeSettingViewModel ManualBypassTimeout
        {
            get { return manualBypassTimeout; }
        }

        public Visibility ComponentVisibility { get; set; }

        public bool IsSummerWinterBypass
        {
            get { return isSummerWinterBypass; }
            set
            {
                // PropertyChanged is raised only when the value really changes.
                if (isSummerWinterBypass != value)
                {
                    isSummerWinterBypass = value;
                    RaisePropertyChanged("IsSummerWinterBypass");
                }
            }
        }

        #endregion

        #region IRtdbDependent

        public void SetDepending(DataManager dataManager)
        {
            // Each handler below copies the board value into its control and sets IsEnabled, so a
            // control is enabled once its value has arrived.
            dataManager.FirmwareVer.Changed += () =>
            {
                FirmwareVersion = dataManager.FirmwareVer.Value;
                // The new flag is only used at the next CheckBypass call, which reads
                // IsSummerWinterBypass when it runs.
                IsSummerWinterBypass = (FirmwareVersion >= Version296);
            };
            dataManager.BypassTmin.Changed += () =>
            {
                Tmin.Value = dataManager.BypassTmin.Value;
                Tmin.IsEnabled = true;
            };

            dataManager.BypassTminSummer.Changed += () =>
            {
                TminSummer.Value = dataManager.BypassTminSummer.Value;
                TminSummer.IsEnabled = true;
            };
            // Both maximum events run the same check, which looks at both values; its 0.001 change
            // test keeps the unchanged one from being reprocessed.
            dataManager.BypassTmaxSummer.Changed += () =>
            {
                CheckBypass(dataManager);
            };

            dataManager.BypassTmax.Changed += () =>
            {
                CheckBypass(dataManager);
            };

            dataManager.BypassTimeout.Changed += () =>
            {
                // The board value is in seconds and is shown in whole minutes, rounded up.
                // Example: 70 s gives 1.1667, Math.Round gives 1, 1.1667 > 1 so 2; 90 s gives 1.5,
                // Math.Round rounds to even 2, not greater, so 2; 150 s gives 2.5, rounded to 2,
                // greater, so 3.
                double result = dataManager.BypassTimeout.Value / 60.0;
                double roun = Math.Round(result);
                ManualBypassTimeout.Value = result > roun ? roun + 1 : roun;
                ManualBypassTimeout.IsEnabled = true;
            };
        }

        /// <summary>
        /// A maximum of 0 (within 0.001) marks that bypass as off and its control then shows its
        /// Minimum instead of 0. IsBypassEdabled is true only when both flags are true. Example
        /// with IsSummerWinterBypass true: BypassTmax 24 and BypassTmaxSummer 0 give isbypass true
        /// and isbypasssummer false, so the bypass is disabled.
        /// </summary>
        private void CheckBypass(DataManager dataManager)
        {
            // The summer part is skipped unless the value moved by at least 0.001 since it was
            // last handled.
            if (Math.Abs(bypassTmaxSummerOldValueFromBoard - dataManager.BypassTmaxSummer.Value) >= 0.001)
            {
                bypassTmaxSummerOldValueFromBoard = dataManager.BypassTmaxSummer.Value;

                if (Math.Abs(dataManager.BypassTmaxSummer.Value - 0.0) < 0.001)
                {
                    isbypasssummer = false;
                    // Shows the control's Minimum rather than the 0 read from the board.
                    TmaxSummer.Value = TmaxSummer.Minimum;
                }
                else
                {
                    isbypasssummer = true;
                    TmaxSummer.Value = dataManager.BypassTmaxSummer.Value;
                }
                TmaxSummer.IsEnabled = true;
                // Applied after the summer value is read so that, when IsSummerWinterBypass is
                // false, a zero summer maximum cannot disable the bypass.
                if (!IsSummerWinterBypass) isbypasssummer = true;
                // Recomputed here and again below so the flag is current whichever of the two
                // values changed.
                IsBypassEdabled = isbypasssummer && isbypass;
            }

            // Same steps for BypassTmax, using its own last-seen value.
            if (Math.Abs(bypassTmaxOldValueFromBoard - dataManager.BypassTmax.Value) >= 0.001)
            {
                bypassTmaxOldValueFromBoard = dataManager.BypassTmax.Value;

                if (Math.Abs(dataManager.BypassTmax.Value - 0.0) < 0.001)
                {
                    isbypass = false;
                    Tmax.Value = Tmax.Minimum;
                }
                else
                {
                    isbypass = true;
                    Tmax.Value = dataManager.BypassTmax.Value;
                }
                Tmax.IsEnabled = true;
                if (!IsSummerWinterBypass) isbypasssummer = true;
                IsBypassEdabled = isbypasssummer && isbypass;
            }
        }

        /// <summary>
        /// Resetting both last-seen maxima before returning the list makes CheckBypass process the
        /// readings that follow even if they equal the previous ones.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            bypassTmaxOldValueFromBoard = -100;
            bypassTmaxSummerOldValueFromBoard = -100;

            return new[]
            {
                ParameterNames.BypassMinimumTemp,
                ParameterNames.BypassMaximumTemp,
                ParameterNames.ManualBypassTimeout
            };
        }

        #endregion

        #region IRtdbUpdates impl

        /// <summary>
        /// When IsBypassEdabled is true the edited control values are sent, otherwise the
        /// CustomerSettings defaults; in both cases the timeout goes from minutes to seconds.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            double tminVal = 0;
            double tmaxVal = 0;
            double tminvalSummer = 0;
            double tmaxvalSummer = 0;
            UInt32 timeoutVal = 0;

            if (IsBypassEdabled)
            {
                tminVal = tmin.Value;
                tmaxVal = tmax.Value;
                tminvalSummer = tminsummer.Value;
                tmaxvalSummer = tmaxsummer.Value;
                // The cast applies to Value before the multiplication, so any fraction is dropped
                // first: 5 minutes gives 300 seconds.
                timeoutVal = (UInt32)manualBypassTimeout.Value * 60; // min --> sec
            }
            else
            {
                tminVal = systemSettings.CustomerSettings.Tmin.Default;
                tmaxVal = systemSettings.CustomerSettings.Tmax.Default;
                tminvalSummer = systemSettings.CustomerSettings.TminSummer.Default;
                tmaxvalSummer = systemSettings.CustomerSettings.TmaxSummer.Default;
                timeoutVal = (UInt32)systemSettings.CustomerSettings.ManualBypassTimeout.Default * 60; // min --> sec
            }
            // A maximum of 0 is what CheckBypass reads back as bypass off, so a disabled bypass is
            // written as 0 rather than as the default.
            if (!IsBypassEdabled) tmaxVal = 0; //prm#223
            // The summer maximum is zeroed the same way when IsBypassSummerEdabled is false.
            if (!IsBypassSummerEdabled) tmaxvalSummer = 0;  //prm#383
            // The VocTest pair repeats the min and max as Int32, truncating toward zero, so 21.7
            // becomes 21.
            return new[]
            {
                // manual bypass timeout
                new ParameterRawData(ParameterNames.ManualBypassTimeout,
                                     RtdbDataConverter.ToRaw(timeoutVal)),
                // min temp
                new ParameterRawData(ParameterNames.BypassMinimumTemp,
                                     RtdbDataConverter.ToRaw(tminVal)),
                // max temp
                new ParameterRawData(ParameterNames.BypassMaximumTemp,
                                     RtdbDataConverter.ToRaw(tmaxVal)),                
                // min temp dilutionTest
                new ParameterRawData(ParameterNames.VocTestBypassMinTemp,
                                     RtdbDataConverter.ToRaw((Int32)tminVal)),
                // max temp dilutionTest
                new ParameterRawData(ParameterNames.VocTestBypassMaxTemp,
                                     RtdbDataConverter.ToRaw((Int32)tmaxVal)),
                // min temp summer
                new ParameterRawData(ParameterNames.BypassMinimumTempSummer,
                                     RtdbDataConverter.ToRaw(tminvalSummer)),
                // max temp summer
                new ParameterRawData(ParameterNames.BypassMaximumTempSummer,
                                     RtdbDataConverter.ToRaw(tmaxvalSummer)),
            };
        }

        #endregion

        /// <summary>
        /// PRM #29 AD4 Bypass setting enabled flag from Toolkit feature
        /// </summary>
        public bool IsBypassEdabled
        {
            get { return isBpEdabled; }
            // Notifies for both IsBypassEdabled and IsBypassSummerEdabled on every assignment,
            // even when the value is unchanged.
            set 
            {
                isBpEdabled = value;
                RaisePropertyChanged("IsBypassEdabled");
                RaisePropertyChanged("IsBypassSummerEdabled");
            }
        }

        public bool IsBypassSummerEdabled
        {
            get { return isBpEdabled; }
            set
            {
                isBpEdabled = value;
                RaisePropertyChanged("IsBypassSummerEdabled");
            }
        }

        public event Action<IEnumerable<ParameterRawData>> SetTestType;
        /// <summary>
        /// The event is copied to a local before the null test so an unsubscribe between the test
        /// and the call cannot lead to invoking null.
        /// </summary>
        private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            var handler = SetTestType;
            if (handler != null)
            {
                handler(prmRawData);
            }
        }

        /// <summary>
        /// TypeReset 0 runs the base reset first. Each group of controls is then restored from
        /// CustomerSettings only if its enable flag is set, and TypeReset 1 replaces the restored
        /// values with the prm fields of CustomerSettings; any other TypeReset skips both the base
        /// reset and those overrides.
        /// </summary>
        public override void OnReset()
        {
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
            }

            if (IsBypassEdabled)
            {
                // tmin
                Tmin.IsEnabled = systemSettings.CustomerSettings.Tmin.IsEnabled;
                Tmin.Value = systemSettings.CustomerSettings.Tmin.Value;
                //tmax
                Tmax.IsEnabled = systemSettings.CustomerSettings.Tmax.IsEnabled;
                Tmax.Value = systemSettings.CustomerSettings.Tmax.Value;
                //bypass manual timeout
                ManualBypassTimeout.IsEnabled = systemSettings.CustomerSettings.ManualBypassTimeout.IsEnabled;
                ManualBypassTimeout.Value = systemSettings.CustomerSettings.ManualBypassTimeout.Value;

                // Only for TypeReset 1: overrides the values just copied while keeping the
                // IsEnabled states set above.
                if (systemSettings.CustomerSettings.TypeReset == 1)
                {
                    // tmin
                    Tmin.Value = systemSettings.CustomerSettings.prmBypassTminval;
                    //tmax
                    Tmax.Value = systemSettings.CustomerSettings.prmBypassTmaxval;
                    //bypass manual timeout
                    ManualBypassTimeout.Value =systemSettings.CustomerSettings.prmRamIdxBypassManualTimeout;
                }
            }
            // Summer controls follow the same pattern under IsBypassSummerEdabled;
            // ManualBypassTimeout is not touched in this part.
            if (IsBypassSummerEdabled)
            {         
                //tmin summer
                TminSummer.IsEnabled = systemSettings.CustomerSettings.TminSummer.IsEnabled;
                TminSummer.Value = systemSettings.CustomerSettings.TminSummer.Value;
                //tmax summer
                TmaxSummer.IsEnabled = systemSettings.CustomerSettings.TmaxSummer.IsEnabled;
                TmaxSummer.Value = systemSettings.CustomerSettings.TmaxSummer.Value;

                if (systemSettings.CustomerSettings.TypeReset == 1)
                {
                    // tmin
                    TminSummer.Value = systemSettings.CustomerSettings.prmBypassTminvalSummer;
                    //tmax
                    TmaxSummer.Value = systemSettings.CustomerSettings.prmBypassTmaxvalSummer;
                }
            }
        }//OnReset

    }
}
