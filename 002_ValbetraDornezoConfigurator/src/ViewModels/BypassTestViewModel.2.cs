/*
 * Backs the bypass test panel: three commands ask for the bypass to open, close or end its test,
 * and SetDepending turns board readings into a state text, a progress bar and enable flags. Each
 * command packs one BypassTestTypes value into a CommandBypassEnd parameter and hands it to the
 * subscribers of SetTestType, which do the sending. BypassActualState readings set the state text
 * and the open/close flags, BypassTestTimeout readings drive progress and the end-test flag, and
 * the two maximum temperatures feed the same CheckBypass rules as the settings panel to produce
 * IsBypassEdabled.
 */
using System;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class BypassTestViewModel : TestPartViewModel, IRtdbDependent
    {
        private readonly ISystemSettings systemSettings;
        private readonly ICommand closeBypassCommand;
        private readonly ICommand openBypassCommand;
        private readonly ICommand endBypassTestCommand;

        private bool isBpEdabled;
        private string bypassState;
        /// <summary>
        /// Countdown length taken at the start of a test; UInt32.MaxValue marks that the next
        /// timeout reading becomes the new maximum.
        /// </summary>
        private UInt32 bypassProgressMax;
        private UInt32 bypassProgress;
        private bool isEndTestEnable;
        private bool isBpOpen;
        private bool isBpClose;
        private bool isbypass;
        private bool isbypasssummer;   
        private bool isSummerWinterBypass;
        /// <summary>
        /// Last maxima handled by CheckBypass; -100 lets the next readings pass its 0.001 change
        /// test.
        /// </summary>
        private double bypassTmaxOldValueFromBoard = -100;
        private double bypassTmaxSummerOldValueFromBoard = -100;
        public BypassTestViewModel() : base(CitizenId.TestBypass, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            // create commands
            closeBypassCommand = new RelayCommand(OnBypassCloseCommand);
            // RelayCommand is built without a CanExecute delegate, so each command can always
            // execute.
            openBypassCommand = new RelayCommand(OnBypassOpenCommand);
            endBypassTestCommand = new RelayCommand(OnBypassEndCommand);
            isBpEdabled = false;
            // Visibility is decided once, at construction, from IsBypassInclude.
            ComponentVisibility = systemSettings.CustomerSettings.IsBypassInclude ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// All three commands write the same parameter, CommandBypassEnd, and differ only in value:
        /// 0 ends the test, 1 opens and 2 closes, as listed in BypassTestTypes.
        /// </summary>
        private void OnBypassEndCommand()
        {
            var prmRawData = new[]
                             {
                                 new ParameterRawData(ParameterNames.CommandBypassEnd,
                                                      RtdbDataConverter.ToRaw((UInt32)BypassTestTypes.EndTest))
                             };

            // Nothing is sent if no handler is subscribed to SetTestType.
            OnSetTestTypeRequest(prmRawData);
        }

        private void OnBypassOpenCommand()
        {

            var prmRawData = new[] 
                             { new ParameterRawData(ParameterNames.CommandBypassEnd,
                                                     RtdbDataConverter.ToRaw((UInt32)BypassTestTypes.Open)) 
            };
            
            OnSetTestTypeRequest(prmRawData);
        }

        private void OnBypassCloseCommand()
        {
            var prmRawData = new[]
                             {
                                 new ParameterRawData(ParameterNames.CommandBypassEnd,
                                                      RtdbDataConverter.ToRaw((UInt32)BypassTestTypes.Close))
                             };

            OnSetTestTypeRequest(prmRawData);
        }

        public Visibility ComponentVisibility { get; set; }

        


        #region IRtdbDependent
        public void SetDepending(DataManager dataManager)
        {
            // The board value is cast to Int32 and then to the enum, so 0, 32, 64 and 255 select
            // Closed, Closing, Opening and Opened; any other value matches no case and leaves the
            // previous state shown.
            dataManager.BypassActualState.Changed += () =>
                {
                    switch ((BypassActualState)(Int32)dataManager.BypassActualState.Value)
                    {
                        // Closing counts as closed and Opening as open for the two flags, so they
                        // change as soon as movement starts.
                        case BypassActualState.Closed:
                            BypassState = Properties.Resources.BypassSettings_BypassClosedTitle;
                            IsBypassClose = true;
                            IsBypassOpen = false;
                            break;
                        case BypassActualState.Closing:
                            BypassState = Properties.Resources.BypassSettings_BypassClosingTitle;
                            IsBypassClose = true;
                            IsBypassOpen = false;
                            break;
                        case BypassActualState.Opening:
                            BypassState = Properties.Resources.BypassSettings_BypassOpeningTitle;
                            IsBypassOpen = true;
                            IsBypassClose = false;
                            break;
                        case BypassActualState.Opened:
                            BypassState = Properties.Resources.BypassSettings_BypassOpenedTitle;
                            IsBypassOpen = true;
                            IsBypassClose = false;
                            break;
                    }

                };
            // The board counts the test timeout down; a reading above the stored maximum becomes
            // the maximum, and later readings give progress = maximum - remaining. Example: 30
            // sets the maximum; 12 then gives progress 18; 0 gives progress 0 through the explicit
            // zero case rather than 30.
            dataManager.BypassTestTimeout.Changed += () =>
                {
                    if ((BypassProgressMax < dataManager.BypassTestTimeout.Value) ||
                        (BypassProgressMax == UInt32.MaxValue))
                    {
                        BypassProgressMax = dataManager.BypassTestTimeout.Value;
                    }
                    else
                    {
                        BypassTestProgress = dataManager.BypassTestTimeout.Value == 0
                                         ? 0 : BypassProgressMax - dataManager.BypassTestTimeout.Value;
                    }
                    // When progress equals the maximum, for instance both 0 after a first reading
                    // of 0, progress is cleared and the maximum set to UInt32.MaxValue so the next
                    // reading starts a new count.
                    if (BypassTestProgress == BypassProgressMax)
                    {
                        BypassTestProgress = 0;
                        BypassProgressMax = UInt32.MaxValue;
                    }

                    // End test is enabled only while progress is nonzero.
                    IsEndTestEnable = BypassTestProgress != 0;
                };
            // Both maximum events share one check that covers both values.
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
                 // The result is only used at the next CheckBypass call.
                 IsSummerWinterBypass = (FirmwareVersion >= Version296);
             };
        }

        /// <summary>
        /// Same rules as the settings panel, but only flags are set: a maximum of 0 (within 0.001)
        /// marks that bypass off, a false IsSummerWinterBypass forces the summer flag true, and
        /// IsBypassEdabled is true only when both flags are. Example: BypassTmax 0 gives false
        /// whatever the summer value.
        /// </summary>
        private void CheckBypass(DataManager dataManager)
        {
            if (Math.Abs(bypassTmaxSummerOldValueFromBoard - dataManager.BypassTmaxSummer.Value) >= 0.001)
            {
                bypassTmaxSummerOldValueFromBoard = dataManager.BypassTmaxSummer.Value;

                if (Math.Abs(dataManager.BypassTmaxSummer.Value - 0.0) < 0.001)
                {
                    isbypasssummer = false;
                }
                else
                {
                    isbypasssummer = true;
                }
                if (!IsSummerWinterBypass) isbypasssummer = true;
                IsBypassEdabled = isbypasssummer && isbypass;
            }

            if (Math.Abs(bypassTmaxOldValueFromBoard - dataManager.BypassTmax.Value) >= 0.001)
            {
                bypassTmaxOldValueFromBoard = dataManager.BypassTmax.Value;

                if (Math.Abs(dataManager.BypassTmax.Value - 0.0) < 0.001)
                {
                    isbypass = false;
                }
                else
                {
                    isbypass = true;
                }
                if (!IsSummerWinterBypass) isbypasssummer = true;
                IsBypassEdabled = isbypasssummer && isbypass;
            }
        }
        ///
        /// // PRM #163 AD4 isSummerWinterBypass flag from Toolkit feature
        ///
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

        /// <summary>
        /// Resetting the last-seen maxima makes the next readings pass CheckBypass's change test;
        /// the list is the same one the settings panel returns.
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
        #endregion IRtdbDependent

        /// <summary>
        /// PRM #32 AD4 TEST enabled flag from Toolkit feature
        /// </summary>
        public bool IsEndTestEnable
        {
            get { return isEndTestEnable; }
            set
            {
                // This setter and the state setters below notify on every assignment, even when
                // the value is unchanged.
                isEndTestEnable = value;
                RaisePropertyChanged("IsEndTestEnable");
            }
        }
        /// ///
        /// PRM #32 AD4 BypassTest enabled flag from Toolkit feature
        ///
        public bool IsBypassEdabled
        {
            get { return isBpEdabled; }
            set
            {
                isBpEdabled = value;
                RaisePropertyChanged("IsBypassEdabled");
            }
        }

        public bool IsBypassClose
        {
            get { return isBpClose; }
            set
            {
                isBpClose = value;
                RaisePropertyChanged("IsBypassClose");
            }
        }

        public bool IsBypassOpen
        {
            get { return isBpOpen; }
            set
            {
                isBpOpen = value;
                RaisePropertyChanged("IsBypassOpen");
            }
        }

        public String BypassState
        {
            get { return bypassState; }
            set
            {
                bypassState = value;
                RaisePropertyChanged("BypassState");
            }
        }

        /// <summary>
        /// Set from BypassTestTimeout readings; UInt32.MaxValue doubles as the restart marker.
        /// </summary>
        public UInt32 BypassProgressMax
        {
            get { return bypassProgressMax; }
            set
            {
                bypassProgressMax = value;
                RaisePropertyChanged("BypassProgressMax");
            }
        }

        public UInt32 BypassTestProgress
        {
            get { return bypassProgress; }
            set
            {
                bypassProgress = value;
                RaisePropertyChanged("BypassTestProgress");
            }
        }


        public ICommand CloseBypassCommand
        {
            get { return closeBypassCommand; }
        }

        public ICommand OpenBypassCommand
        {
            get { return openBypassCommand; }
        }

        public ICommand EndBypassTestCommand
        {
            get { return endBypassTestCommand; }
        }




        public event Action<IEnumerable<ParameterRawData>> SetTestType;
        private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            // The event is copied to a local before the null test so an unsubscribe in between
            // cannot lead to invoking null.
            var handler = SetTestType;
            if (handler != null)
            {
                handler(prmRawData);
            }
        }

        /// <summary>
        /// Raw board values of the bypass state; only these four are handled by the switch in
        /// SetDepending.
        /// </summary>
        private enum BypassActualState { Closed = 0, Closing = 32, Opening = 64, Opened = 255 }

        /// <summary>
        /// Values written to CommandBypassEnd by the three commands.
        /// </summary>
        private enum BypassTestTypes { EndTest = 0, Open = 1, Close = 2 }



    }
}
