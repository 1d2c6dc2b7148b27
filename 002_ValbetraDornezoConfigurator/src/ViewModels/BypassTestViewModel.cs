/*
 * Mirrors the board's bypass state, test countdown and Tmax settings into bindable properties, and
 * turns the open, close and end buttons into a raw write of the BypassActualState parameter,
 * raised through SetTestType. SetDepending attaches handlers to DataManager parameters, and
 * GetDependending clears the cached Tmax readings before returning the parameters it needs. The
 * testbypassstarted flag is shared by the countdown handler and the commands. It pairs each
 * SetBusy(false, ids) at test start with one SetBusy(true) at test end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class BypassTestViewModel : TestPartViewModel, IRtdbDependent
    {
        /// <summary>
        /// Values match the raw BypassActualState reading; any other raw value matches no switch
        /// case, so the displayed state is left as it was.
        /// </summary>
        private enum BypassActualState
        {
            Closed = 0,
            Closing = 0x20,
            Opening = 0x40,
            Opened = 0xff
        }

        /// <summary>
        /// Written as a command into the same BypassActualState parameter that the board reports
        /// its state through.
        /// </summary>
        private enum BypassTestTypes
        {
            EndTest = 0,
            Open = 1,
            Close = 2
        }

        private bool _isBpClose;
        private bool _isBpEdabled;
        private bool _isBpOpen;
        private bool _isbypass;
        private bool _isbypasssummer;
        // Field for hide and visible end button
        private bool _isEndTestEnable;
        private bool _isSummerWinterBypass;
        private string _bypassState;

        private uint _bypassProgress;
        private uint _bypassProgressMax;

        /// <summary>
        /// True from the moment a test is started, by button or by a countdown seen from the board,
        /// until the countdown ends, so SetBusy is not repeated for one test.
        /// </summary>
        private bool testbypassstarted;

        private readonly ISystemSettings _systemSettings;
        /// <summary>
        /// -100 is a marker that differs from any real reading not within 0.001 of it, so the first
        /// board value counts as a change in CheckBypass.
        /// </summary>
        private double _bypassTmaxOldValueFromBoard = -100;
        private double _bypassTmaxSummerOldValueFromBoard = -100;

        public BypassTestViewModel() : base(CitizenId.TestBypass, ResetSettingsAvailable.Allowed)
        {
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            CloseBypassCommand = new RelayCommand(OnBypassCloseCommand);
            OpenBypassCommand = new RelayCommand(OnBypassOpenCommand);
            EndBypassTestCommand = new RelayCommand(OnBypassEndCommand);
            _isBpEdabled = false;

            // Set once here with no change notification, so later changes to the customer setting
            // are not reflected.
            ComponentVisibility = _systemSettings.CustomerSettings.IsBypassInclude ? (Visibility.Visible) : Visibility.Collapsed;
        }

        public bool IsBypassClose
        {
            get { return _isBpClose; }
            set
            {
                _isBpClose = value;
                RaisePropertyChanged(nameof(IsBypassClose));
            }
        }

        public bool IsBypassEdabled
        {
            get { return _isBpEdabled; }
            set
            {
                _isBpEdabled = value;
                RaisePropertyChanged(nameof(IsBypassEdabled));
            }
        }

        public bool IsBypassOpen
        {
            get { return _isBpOpen; }
            set
            {
                _isBpOpen = value;
                RaisePropertyChanged(nameof(IsBypassOpen));
            }
        }

        public bool IsEndTestEnable
        {
            get { return _isEndTestEnable; }
            set
            {
                _isEndTestEnable = value;
                RaisePropertyChanged(nameof(IsEndTestEnable));
            }
        }

        public bool IsSummerWinterBypass
        {
            get { return _isSummerWinterBypass; }
            set
            {
                if (_isSummerWinterBypass != value)
                {
                    _isSummerWinterBypass = value;
                    RaisePropertyChanged(nameof(IsSummerWinterBypass));
                }
            }
        }

        public ICommand CloseBypassCommand { get; }

        public ICommand EndBypassTestCommand { get; }

        public ICommand OpenBypassCommand { get; }

        public string BypassState
        {
            get { return _bypassState; }
            set
            {
                _bypassState = value;
                RaisePropertyChanged(nameof(BypassState));
            }
        }

        public uint BypassProgressMax
        {
            get { return _bypassProgressMax; }
            set
            {
                _bypassProgressMax = value;
                RaisePropertyChanged(nameof(BypassProgressMax));
            }
        }

        public uint BypassTestProgress
        {
            get { return _bypassProgress; }
            set
            {
                _bypassProgress = value;
                RaisePropertyChanged(nameof(BypassTestProgress));
            }
        }

        public Visibility ComponentVisibility { get; set; }

        public void SetDepending(DataManager dataManager)
        {
            dataManager.BypassActualState.Changed += () =>
            {
                switch ((BypassActualState)dataManager.BypassActualState.Value)
                {
                    case BypassActualState.Closed:
                        BypassState = ResourcesUniq.BypassSettings_BypassClosedTitle;
                        IsBypassClose = true;
                        IsBypassOpen = false;
                        break;
                    case BypassActualState.Closing:
                        BypassState = ResourcesUniq.BypassSettings_BypassClosingTitle;
                        IsBypassClose = true;
                        IsBypassOpen = false;
                        break;
                    case BypassActualState.Opening:
                        BypassState = ResourcesUniq.BypassSettings_BypassOpeningTitle;
                        IsBypassOpen = true;
                        IsBypassClose = false;
                        break;
                    case BypassActualState.Opened:
                        BypassState = ResourcesUniq.BypassSettings_BypassOpenedTitle;
                        IsBypassOpen = true;
                        IsBypassClose = false;
                        break;
                }
            };

            // Tracks the board's countdown. For example, with the maximum at 0, a timeout of 30
            // seeds BypassProgressMax to 30. A following 29 gives progress 30 - 29 = 1, which
            // enables End and starts the test. A final 0 resets progress to 0 and ends the test.
            dataManager.BypassTestTimeout.Changed +=
                () =>
                {
                    // uint.MaxValue marks the maximum as unarmed, so the next timeout value is
                    // taken as the new maximum whatever its size.
                    if (BypassProgressMax < dataManager.BypassTestTimeout.Value || BypassProgressMax == uint.MaxValue)
                    {
                        BypassProgressMax = dataManager.BypassTestTimeout.Value;
                    }
                    else
                    {
                        // A zero while progress is non-zero means the countdown finished during a
                        // started test, so the lock taken at start is released.
                        if (dataManager.BypassTestTimeout.Value == 0 && BypassTestProgress != 0 && testbypassstarted)
                        {
                            InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true);
                            testbypassstarted = false;
                        }
                        BypassTestProgress = dataManager.BypassTestTimeout.Value == 0 ? 0 : BypassProgressMax - dataManager.BypassTestTimeout.Value;
                    }

                    // Also hit when a timeout of 0 arrives with the maximum at 0 (0 == 0), which
                    // arms the uint.MaxValue marker for the next countdown.
                    if (BypassTestProgress == BypassProgressMax)
                    {
                        BypassTestProgress = 0;
                        BypassProgressMax = uint.MaxValue;
                        if (testbypassstarted)
                        {
                            InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true); //Bypass ended
                            testbypassstarted = false;
                        }
                    }

                    IsEndTestEnable = BypassTestProgress != 0;

                    // Also covers a test the board started on its own, so the same tabs are locked
                    // as when a button starts the test.
                    if (IsEndTestEnable && !testbypassstarted)
                    {
                        InstanceManager.Container.Resolve<IPoliceman>().SetBusy(false, new[]
                        {
                            CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestBypass, CitizenId.TabDataBase
                        }); //Bypass started
                        testbypassstarted = true;
                    }
                };

            dataManager.BypassTmax.Changed += () =>
            {
                CheckBypass(dataManager);
            };

            dataManager.BypassTmaxSummer.Changed += () =>
            {
               CheckBypass(dataManager);
            };

            dataManager.FirmwareVer.Changed += () =>
            {
                FirmwareVersion = dataManager.FirmwareVer.Value;
                // The summer/winter split only applies from this firmware on. CheckBypass reads
                // this flag, so a Tmax reading that arrives before the firmware version is judged
                // under the older rule.
                IsSummerWinterBypass = FirmwareVersion >= Version296;
            };
        }

        /// <summary>
        /// Resetting both caches makes the next Tmax readings count as changed after the handlers
        /// are attached again.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            _bypassTmaxOldValueFromBoard = -100;
            _bypassTmaxSummerOldValueFromBoard = -100;
            return new List<ParameterNames>
            {
                ParameterNames.BypassTmax,
                ParameterNames.BypassTmaxSummer,
                ParameterNames.FirmwareVer,
            };
        }

        /// <summary>
        /// Each Tmax is compared with its cached value and only re-evaluated when it moved by 0.001
        /// or more. A zero Tmax disables that bypass, and the test buttons are enabled only when
        /// both are non-zero. Example: Tmax 55 with summer Tmax 0 is disabled on firmware with the
        /// split, but enabled without it, because summer is then forced on.
        /// </summary>
        private void CheckBypass(DataManager dataManager)
        {

            if (!(Math.Abs(_bypassTmaxSummerOldValueFromBoard - dataManager.BypassTmaxSummer.Value) < 0.001))
            {
                _bypassTmaxSummerOldValueFromBoard = dataManager.BypassTmaxSummer.Value;
                if (Math.Abs(dataManager.BypassTmaxSummer.Value - 0) < 0.001)
                {
                    _isbypasssummer = false;
                }
                else
                {
                    _isbypasssummer = true;
                }

                // Without the summer/winter split, only the main Tmax decides.
                if (!IsSummerWinterBypass)
                {
                    _isbypasssummer = true;
                }

                IsBypassEdabled = _isbypasssummer && _isbypass;
            }

            if (!(Math.Abs(_bypassTmaxOldValueFromBoard - dataManager.BypassTmax.Value) < 0.001))
            {
                _bypassTmaxOldValueFromBoard = dataManager.BypassTmax.Value;
                if (Math.Abs(dataManager.BypassTmax.Value - 0) < 0.001)
                {
                    _isbypass = false;
                }
                else
                {
                    _isbypass = true;
                }

                // Repeated here so that a change to the main Tmax alone still applies the
                // older-firmware rule.
                if (!IsSummerWinterBypass)
                {
                    _isbypasssummer = true;
                }
                IsBypassEdabled = _isbypasssummer && _isbypass;

            }
        }

        /// <summary>
        /// The tabs are locked and the flag set before the request goes out, so the first countdown
        /// reading does not start the test a second time.
        /// </summary>
        private void OnBypassCloseCommand()
        {
            InstanceManager.Container.Resolve<IPoliceman>().SetBusy(false, new[]
            {
                CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestBypass, CitizenId.TabDataBase
            });
            testbypassstarted = true;

            var prmRawData = new[]
            {
                new ParameterRawData(ParameterNames.BypassActualState,
                    RtdbDataConverter.ToRaw((uint) BypassTestTypes.Close))
            };
            OnSetTestTypeRequest(prmRawData);
        }

        /// <summary>
        /// Carries the raw parameter writes built by the commands. What a subscriber does with them
        /// is decided outside this class.
        /// </summary>
        public event Action<IEnumerable<ParameterRawData>> SetTestType;

        /// <summary>
        /// Async void so the UI command can wait. The one-second delay before SetBusy(true) runs
        /// only if a test was started. The flag itself is cleared later by the countdown handler
        /// when it sees zero.
        /// </summary>
        private async void OnBypassEndCommand()
        {
            var prmRawData = new[]
            {
                new ParameterRawData(ParameterNames.BypassActualState,
                    RtdbDataConverter.ToRaw((uint) BypassTestTypes.EndTest))
            };
            OnSetTestTypeRequest(prmRawData);
            if (testbypassstarted)
            {
                await Task.Delay(1000);
                InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true);
            }
        }

        /// <summary>
        /// Mirrors the close command but writes the Open value.
        /// </summary>
        private void OnBypassOpenCommand()
        {
            InstanceManager.Container.Resolve<IPoliceman>().SetBusy(false, new[]
            {
                CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestBypass, CitizenId.TabDataBase
            });
            testbypassstarted = true;

            var prmRawData = new[]
            {
                new ParameterRawData(ParameterNames.BypassActualState,
                    RtdbDataConverter.ToRaw((uint) BypassTestTypes.Open))
            };
            OnSetTestTypeRequest(prmRawData);
        }

        private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            // Copying to a local keeps the handler from becoming null between the check and the
            // call if it is unsubscribed in between.
            var handler = SetTestType;
            if (handler != null) handler(prmRawData);
        }
    }
}
