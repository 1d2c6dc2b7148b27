/*
 * Binds one controller board's general settings to a WPF view: system type and fitted components,
 * board name, serial number, clock and time zone, filter period, week program, bypass state and
 * the remaining fan calibration margin. Data from the board comes in through the RTDB data
 * handlers passed to SetDepending, and each handler's Changed callback updates the bound
 * properties. Data goes back to the board as ParameterRawData arrays built by GetRtdbData and
 * GetRtdbDataForUnitTypeTab. User actions that need the board (clock set, week program choice,
 * mode change, filter reset, exploitation-date reset) are raised as events for the owner to send.
 * Two nested citizen objects let the policy service turn serial-number editing and the
 * exploitation-date reset on or off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// View model for the main tab, registered under CitizenId.TabMain through its CitizenViewModel
    /// base.
    /// </summary>
    public class BoardInfoViewModal : CitizenViewModel, IBoardInfoViewModal
    {
        /// <summary>
        /// Ordered component list whose IsSelected flags are OR'd into the SystemID word by
        /// GetRtdbData; the bypass, preheater and servoflow entries are the shared instances held
        /// in the fields below.
        /// </summary>
        private readonly IEnumerable<BoardComponentViewModel> boardComponents;
        /// <summary>
        /// Board types built once from the unit settings in the constructor; CurrentBoard is always
        /// picked from this list by matching BoardId.
        /// </summary>
        private readonly IList<BoardSystem> brds;
        private readonly ICommand dateTimeCommand;
        private readonly ICommand dateTimeExpResetCommand;
        private readonly SerialNumberFunctionCitizen serialNumberFunction;
        private readonly ResetDateTimeExplosionFunctionCitizen dateTimeExpFunction;
        /// <summary>
        /// Programs parsed from the embedded XML plus program 11 at the end; the first entry is the
        /// fallback when the board reports an unknown program number.
        /// </summary>
        private readonly ObservableCollection<BaseWeekProgramViewModel> programs;
        private readonly ICommand resetFilterTimeCommand;
        private readonly SplButtonViewModel systemModeViewModel;
        private readonly WeekProgramEditorViewModel wpevm;
        private readonly NetworkSettingsViewModel netvm;
        private DateTime boardDateTime;
        private string boardName;
        private string boardSerialNumber;
        private BoardSystem currentBoard;
        /// <summary>
        /// BoardId last reported by the board; GetRtdbDataForUnitTypeTab compares it with
        /// CurrentBoard to detect a unit type change. Only the SystemID handler assigns it.
        /// </summary>
        private int oldBoardId;
        private BaseWeekProgramViewModel currentProgram;
        /// <summary>
        /// Program 11 view model, filled from board data by UpdateWeekProgramEditorDataFromBoard
        /// rather than from the XML file.
        /// </summary>
        private readonly WeekProgram11ViewModel wp11View;
        /// <summary>
        /// Filter period in the units shown to the user; the board value is this number times 30
        /// (see GetRtdbData and the FilterDefaultTime handler).
        /// </summary>
        private double filterPeriod;
        private int filterTime;
        private bool isDataTimeSync;
        private bool isWeekProgramState;
        private readonly IEnumerable<IComponentViewModel> components;
        private readonly IEnumerable<IComponentViewModel> hac1Components;
        private readonly ICommand editTimeCommand;
        private readonly BoardComponentViewModel hac1BrdComponent;
        private TimeSpan boardWorkTime;
        private readonly BoardComponentViewModel bypassVm;
        private readonly BoardComponentViewModel servoflowBrdComponent;
        private readonly BoardComponentViewModel preheaterBrdComponent;
        private readonly ISystemSettings _systemSettings;
        /// <summary>
        /// The four calibration values below are copied from their handlers and used only by
        /// RemainingRPMPercent.
        /// </summary>
        private uint _initCalibrationFlowEx;
        private uint _weeklyCalibrationFlowEx;
        private uint _initCalibrationFlowSupl;
        private uint _weeklyCalibrationFlowSupl;
        private bool _isServoflowComponentEnabled;
        private bool isDayLightSavingTimeEnabled;
        private bool isSummerWinterBypass;
        private bool isbypassselect;
        private bool isbypasssummerselect;
        private bool isSerialNumberEditEnable;
        private DateTime explDate;
        private bool isResetDateTimeExpEnable;
        /// <summary>
        /// Largest gap between board clock and PC clock that still counts as in sync.
        /// </summary>
        private readonly TimeSpan fiveMinetsTimeSpan = new TimeSpan(0, 5, 0);
        private TimeZoneInfo currentTimeZone = TimeZoneInfo.Local;

        /// <summary>
        /// Static, so the automatic clock push and its message happen at most once per process,
        /// shared by every instance.
        /// </summary>
        private static bool showMessage  = true;

        /// <summary>
        /// Speed limit applied in the NominalRpmSetMax handler for older firmware.
        /// </summary>
        private static uint MaxSpeed = 2700;

        public bool DemoMode { get; set; }

        /// <summary>
        /// Inverse of IsServoflowComponentEnabled for bindings; its change notice comes from that
        /// property's setter, and its own setter does nothing.
        /// </summary>
        public bool IsServoflowComponentDisabled
        {
            get { return !_isServoflowComponentEnabled; }
            private set { }
        }

        public bool IsServoflowComponentEnabled
        {
            get { return _isServoflowComponentEnabled; }
            // Raises both names so bindings to either property refresh.
            private set
            {
                _isServoflowComponentEnabled = value;
                RaisePropertyChanged("IsServoflowComponentEnabled");
                RaisePropertyChanged("IsServoflowComponentDisabled");
            }
        }

        /// <summary>
        /// Takes the smaller of the exhaust and supply margins, divides by 4 and clamps to 0..100.
        /// Example: exhaust init 1000, weekly 1200 gives 200; supply init 1000, weekly 1100 gives
        /// 300; the minimum 200 divided by 4 returns 50.
        /// </summary>
        public uint RemainingRPMPercent
        {
            get
            {
                // Casting to int lets the margin go negative when the weekly value exceeds init
                // plus 400, which the clamp below then turns into 0.
                int persent = (int)_initCalibrationFlowEx + 400 - (int)_weeklyCalibrationFlowEx;
                int presentOtam = (int)_initCalibrationFlowSupl + 400 - (int)_weeklyCalibrationFlowSupl;

                // The worse of the two fans decides the result.
                persent = persent < presentOtam ? persent : presentOtam;

                // Integer division truncates toward zero, so a margin of -3 becomes 0 and 401
                // becomes 100.
                persent = persent / 4;

                if (persent > 100)
                {
                    persent = 100;
                }
                else if (persent < 0)
                {
                    persent = 0;
                }
                return (uint)persent;
            }

            // Empty setter; the value is always derived, and the calibration handlers raise its
            // change notice.
            private set { }
        }

        /// <summary>
        /// Builds every component and program list up front so bindings have data before
        /// SetDepending wires in any board values.
        /// </summary>
        public BoardInfoViewModal()
            : base(CitizenId.TabMain)
        {
            _systemSettings  = InstanceManager.Container.Resolve<ISystemSettings>();
            // Each citizen registers itself with the policy service in its constructor, so these
            // run with the view model still only partly built.
            serialNumberFunction = new SerialNumberFunctionCitizen(this);
            dateTimeExpFunction  = new ResetDateTimeExplosionFunctionCitizen(this);

            // Kept out of both lists; the view reaches it through the Hac1 property and the
            // Components handler sets it.
            hac1BrdComponent = new BoardComponentViewModel(Models.BoardComponents.Hac1) { IsSelected = false};

            // Visibility of the bypass, servoflow and preheater entries comes from customer
            // settings; the same bypass and preheater objects are placed in both lists below, so a
            // change through one list shows in the other.
            bypassVm            = new BoardComponentViewModel(Models.BoardComponents.Bypass) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsBypassInclude ? Visibility.Visible : Visibility.Collapsed};
            servoflowBrdComponent = new BoardComponentViewModel(Models.BoardComponents.Servoflow) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsServoflowInclude ? Visibility.Visible : Visibility.Collapsed};
            preheaterBrdComponent = new BoardComponentViewModel(Models.BoardComponents.IntPreheater) {IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsPreheaterInclude ? Visibility.Visible : Visibility.Collapsed};
            boardComponents = new BoardComponentViewModel[]
            {
                new BoardComponentViewModel(Models.BoardComponents.Fp1) { IsSelected = false},
                new BoardComponentViewModel(Models.BoardComponents.Week) { IsSelected = false},
                bypassVm,
                preheaterBrdComponent,
                servoflowBrdComponent,
                new BoardComponentViewModel(Models.BoardComponents.RhSens) { IsSelected = false},
                new BoardComponentViewModel(Models.BoardComponents.VocSens) { IsSelected = false},
                new BoardComponentViewModel(Models.BoardComponents.ExtOverride) { IsSelected = false},
                new BoardComponentViewModel(Models.BoardComponents.Hrc2) { IsSelected = false},
                new BoardComponentViewModel(Models.BoardComponents.Apps) { IsSelected = false},
                new BoardComponentViewModel(Models.BoardComponents.ZigBee) { IsSelected = false}
            };

            // Second list for the components view; its Servoflow entry is a separate object from
            // servoflowBrdComponent, so selecting one does not change the other.
            components = new IComponentViewModel[]
            {
                new SwitchComponentViewModel(SwitchComponentViewModel.SwitchId.A) { IsSelected = false},
                new SwitchComponentViewModel(SwitchComponentViewModel.SwitchId.B) { IsSelected = false},
                new BoardComponentViewModel(Models.BoardComponents.VocSens) { IsSelected = false},
                bypassVm,
                preheaterBrdComponent,
                new BoardComponentViewModel(Models.BoardComponents.Servoflow) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsServoflowInclude ? Visibility.Visible : Visibility.Collapsed},
                new BoardComponentViewModel(Models.BoardComponents.RhSens) { IsSelected = false},
            };

            // HAC1 sub-components; every entry except Hygrostat is set from the active-components
            // handler, and Hygrostat follows the hygrostat signal.
            hac1Components = new IComponentViewModel[]
            {
                new Hac1ComponentsViewModel(Models.Components.CO2Sensor) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.Hygrostat) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.PreHeater) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsPreheaterInclude ? Visibility.Visible : Visibility.Collapsed },
                new Hac1ComponentsViewModel(Models.Components.PreCooler) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.AfterHeater) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.AfterCooler) { IsSelected = false }
            };

            // One BoardSystem per configured unit, in settings order.
            brds = new List<BoardSystem>();

            foreach (var brd in _systemSettings.UnitsSettings)
            {
                brds.Add(new BoardSystem(brd.UnitId, brd.UnitName));
            }


            // The sync command pushes the PC's current local time, converted to the chosen time
            // zone by OnSetNewDateTimeValue.
            dateTimeCommand = new RelayCommand(() =>
                {
                    OnSetNewDateTimeValue(DateTime.Now);                    
                });

            // Only raises ExploitationDateTimeReset; the subscriber does the actual reset.
            dateTimeExpResetCommand = new RelayCommand(RaiseExploitationDateTimeReset);

            systemModeViewModel = new SplButtonViewModel();
            // Mode picks in the split button are forwarded as ModeChanged.
            systemModeViewModel.TakeMode += OnModeChanged;

            // Starts as in sync, so no out-of-sync state shows before the first board time
            // arrives.
            IsDataTimeSync = true;
            boardWorkTime = TimeSpan.Zero;

            // Loads the week program definitions from an embedded WPF pack resource; a missing
            // resource throws here and the view model is not created.
            StreamReader sr = new StreamReader(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/EvdaNo;component/Resource/WeekPrograms.xml")).Stream);
            var weekprogramdoc = XDocument.Load(sr);
            sr.Close();

            wp11View = new WeekProgram11ViewModel(WeekProgramNumbers.P11, Resources.WeekPrograms_ProgramCaption + 11);


            // The collection initializer appends program 11 after the parsed programs.
            programs = new ObservableCollection<BaseWeekProgramViewModel>(WeekProgramsParser.Parse(weekprogramdoc))
            {
                wp11View
            };
            
            // Throws if the XML yields no programs and program 11 is absent, but program 11 is
            // always added, so index 0 exists.
            currentProgram = programs[0];

            // Editor and network view models come from the Unity container, so their lifetime
            // depends on the container's registration.
            wpevm = InstanceManager.Container.Resolve<WeekProgramEditorViewModel>();
            netvm = InstanceManager.Container.Resolve<NetworkSettingsViewModel>();

            resetFilterTimeCommand = new RelayCommand(OnResetFilterTimeCommand);


            editTimeCommand = new RelayCommand(OnEditTimeCommand);
            // Starts empty so BoardSerialNumber is never null before the board sends a value.
            boardSerialNumber = "";
        }


        /// <summary>
        /// Sets the remembered SystemID raw value to UInt32.MaxValue so the next SystemID change is
        /// treated as new and re-applies components and board type, even if the value matches the
        /// last one.
        /// </summary>
        public void ResetSystemType()
        {
            _oldSystemInfoRawValue = UInt32.MaxValue;
        }

        public void UpdateProgramm11BySocial(HousingKind hk)
        {
            this.WeekProgramEditorViewModel.UpdateBySocial(hk);
        }

        /// <summary>
        /// Reads DialogResult right after Send, so this relies on the message recipient having
        /// shown the editor and closed it before Send returns; only a true result pushes the edited
        /// time.
        /// </summary>
        private void OnEditTimeCommand()
        {

            var te = new DateTimeEditor();
            te.SetDateTime(boardDateTime);
            Messenger.Default.Send<DateTimeEditor>(te);

            if (te.DialogResult == true)
            {
                var newBoardDateTime = te.GetResult();
                OnSetNewDateTimeValue(newBoardDateTime);
            }
        }

        public ICommand DateTimeCommand
        {
            get { return dateTimeCommand;}
        }

        public ICommand ResetExploitationDateCommand { get { return dateTimeExpResetCommand; } }

        public SplButtonViewModel SystemModeViewModel
        {
            get { return systemModeViewModel;}
        }

        public event Action<BoardBusinessLogicStates> ModeChanged;

        public event Action<UInt32> DateTimeChanged;

        public event Action<UInt32> MaxSpeedChanged;

        public event Action<WeekProgramNumbers> WeekProgramChanged;

        public event Action<BoardSystem> BoardTypeChanged;

        public event Action ExploitationDateTimeReset;

        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed on another thread
        /// cannot null it between the check and the call; the other Raise and On helpers below use
        /// the same pattern.
        /// </summary>
        void RaiseExploitationDateTimeReset()
        {
            var handler = ExploitationDateTimeReset;
            if(handler != null)
            {
                handler();
            }
        }

        void RaiseBoardTypeChanged(BoardSystem bs)
        {

            var handler = BoardTypeChanged;
            if (handler  != null)
            {
                handler(bs);
            }

        }

        /// <summary>
        /// Setter always raises both the property change and BoardTypeChanged, even when the same
        /// board is assigned again.
        /// </summary>
        public BoardSystem CurrentBoard
        {
            get { return currentBoard; }
            set
            {
                currentBoard = value;
                RaisePropertyChanged("CurrentBoard");
                RaiseBoardTypeChanged(currentBoard);
            }
        }

        public bool IsDayLightSavingTimeEnabled
        {
            get { return isDayLightSavingTimeEnabled; }
            set
            {
                isDayLightSavingTimeEnabled = value;
                RaisePropertyChanged("IsDayLightSavingTimeEnabled");
            }
        }

        public IEnumerable<BoardComponentViewModel> BoardComponents
        {
            get { return boardComponents;}
        }

        public IEnumerable<IComponentViewModel> Components
        {
            get { return components;}
        }

        /// <summary>
        /// Finds the longest name among the switch and board entries of Components (the first found
        /// wins on ties), then measures it in 16-point Segoe UI with WinForms TextRenderer and
        /// returns that width in pixels.
        /// </summary>
        public int ComponentsWitdh
        {
            get
            {
                string maxname = "";
                foreach (var component in this.components.OfType<SwitchComponentViewModel>())
                {
                    if (component.Name.Length > maxname.Length )
                    {
                        maxname = component.Name;
                    }
                }
                foreach (var component in this.components.OfType<BoardComponentViewModel>())
                {
                    if (component.Name.Length > maxname.Length)
                    {
                        maxname = component.Name;
                    }
                }

                Font font = new Font("Segoe UI", 16);
                System.Drawing.Size stringSize = TextRenderer.MeasureText(maxname, font);

                return stringSize.Width;
            }
        }


        public IEnumerable<IComponentViewModel> Hac1Components
        {
            get { return hac1Components;}
        }

        public IComponentViewModel ServoflowBoardComponent
        {
            get { return servoflowBrdComponent; }
        }

        public IComponentViewModel PreheaterBoardComponent
        {
            get { return preheaterBrdComponent; }
        }

        public IComponentViewModel Hac1
        {
            get { return hac1BrdComponent;}
        }

        
        public IEnumerable<BoardSystem> Boards
        {
            get { return brds;}
        }

        /// <summary>
        /// Each new board time also recomputes IsDataTimeSync: the absolute gap to DateTime.Now
        /// must be under five minutes. Example: board 10:03, PC 10:00 gives 3 minutes, so in sync;
        /// board 10:07 is not.
        /// </summary>
        public DateTime BoardDateTime
        {
            get { return boardDateTime; }
            private set
            {
                boardDateTime = value;
                RaisePropertyChanged("BoardDateTime");
                // Duration makes the gap positive, so a board clock ahead or behind is handled the
                // same way.
                TimeSpan differnce = (boardDateTime - DateTime.Now).Duration();
                
                IsDataTimeSync = differnce < fiveMinetsTimeSpan.Duration();
            }
        }

        /// <summary>
        /// Builds a new list from the operating system on each read.
        /// </summary>
        public ReadOnlyCollection<TimeZoneInfo> TimeZones
        {
            get
            {
                return TimeZoneInfo.GetSystemTimeZones();
            }
        }

        TimeZoneInfo TimeZoneNew = TimeZoneInfo.Local;
        string sTimeZoneNew = "";
        

        public TimeSpan BoardWorkTime
        {
            get { return boardWorkTime; }
            private set
            {
                boardWorkTime = value;
                RaisePropertyChanged("BoardWorkTime");
            }
        }

        /// <summary>
        /// Raises a change only when the value really changes.
        /// </summary>
        public bool IsDataTimeSync
        {
            get { return isDataTimeSync; }
            set
            {
                if (isDataTimeSync != value)
                {
                    isDataTimeSync = value;
                    RaisePropertyChanged("IsDataTimeSync");
                }
            }
        }

        public string BoardName
        {
            get { return boardName; }
            set
            {
                boardName = value;
                RaisePropertyChanged("BoardName");
            }
        }


        public TimeZoneInfo CurrentTimeZone
        {
            get { return currentTimeZone; }
            set
            {
                currentTimeZone = value;
                RaisePropertyChanged("CurrentTimeZone");
            }
        }

        /// <summary>
        /// Accepts a value only if SystemNumberRtdbDataHandler.ConvertToLong parses it without
        /// throwing; otherwise it shows an error box and keeps the old value, which is also what
        /// happens when a bad value arrives from the board.
        /// </summary>
        public string BoardSerialNumber
        {
            get { return boardSerialNumber; }
            set
            {
                try
                {
                    SystemNumberRtdbDataHandler.ConvertToLong(value);
                    boardSerialNumber = value;
                    RaisePropertyChanged("BoardSerialNumber");
                }
                catch
                {
                    CustomMessageBox.Show("Incorrect format of serial number", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        /// <summary>
        /// A user choice raises WeekProgramChanged so the owner can send it; the board-driven
        /// handler sets the field directly so that event is not raised for values that came from
        /// the board.
        /// </summary>
        public BaseWeekProgramViewModel CurrentProgram
        {
            get { return currentProgram; }
            set
            {
                if (currentProgram != value)
                {
                    currentProgram = value;
                    RaisePropertyChanged("CurrentProgram");
                    OnWeekProgramChanged();
                }
            }
        }

        public IEnumerable<BaseWeekProgramViewModel> Programs
        {
            get { return programs;}
        }

        /// <summary>
        /// True while the board's business-logic state is WeekProgram; set only by the
        /// CurrentBLState handler.
        /// </summary>
        public bool IsWeekProgramState
        {
            get { return isWeekProgramState; }
            private set
            {
                if (isWeekProgramState != value)
                {
                    isWeekProgramState = value;
                    RaisePropertyChanged("IsWeekProgramState");
                }
            }
        }

        /// <summary>
        /// TypeReset 0 restores a fixed period of 12; any other TypeReset uses the customer
        /// default.
        /// </summary>
        public void OnResetSettings()
        {

            if (_systemSettings.CustomerSettings.TypeReset == 0)
            {
                FilterPeriod = 12;
            }
            else
            {
                FilterPeriod = _systemSettings.CustomerSettings.prmFilterDefaulTime;
            }
        }

        /// <summary>
        /// Board name and daylight saving below are reset only when TypeReset is 1; other values
        /// leave them unchanged.
        /// </summary>
        public void OnResetBoardName()
        {
            if (_systemSettings.CustomerSettings.TypeReset == 1 )
            {
                BoardName = _systemSettings.CustomerSettings.prmSystemName;
            }
        }

        public void OnResetDayLightSaving()
        {
            if (_systemSettings.CustomerSettings.TypeReset == 1)
            {
                IsDayLightSavingTimeEnabled = _systemSettings.CustomerSettings.prmDayLightSavingTimeEnabled;
            }
        }


        public WeekProgramEditorViewModel WeekProgramEditorViewModel
        {
            get { return wpevm; }
        }

        public NetworkSettingsViewModel NetworkSettingsViewModel
        {
            get { return netvm;}
        }

        /// <summary>
        /// Remaining filter time exactly as the board reports it, with no unit conversion.
        /// </summary>
        public int FilterTime
        {
            get { return filterTime; }
            set
            {
                filterTime = value;
                RaisePropertyChanged("FilterTime");
            }
        }

        public double FilterPeriod
        {
            get { return filterPeriod; }
            set
            {
                filterPeriod = value;
                RaisePropertyChanged("FilterPeriod"); 
            }
        }

        public ICommand ResetFilterTimeCommand
        {
            get { return resetFilterTimeCommand;}
        }

        public ICommand EditTimeCommand
        {
            get { return editTimeCommand;}
        }

        public event Action ResetFilterTime;
        

        /// <summary>
        /// Subscribes this view model to each listed handler; each call adds another set of
        /// subscriptions, so call it once per DataManager.
        /// </summary>
        public void SetDepending(DataManager dataManager)
    {
            this.AttachHandlers(dataManager.SystemID,
                                dataManager.BrdDateTime,
                                dataManager.BoardName,
                                dataManager.BoardSerNum,
                                dataManager.CurrentBLState, 
                                dataManager.NumOfWeekProgram, 
                                dataManager.FilterDefaultTime,
                                dataManager.SwitchAB,
                                dataManager.Components,
                                dataManager.Hac1Components,
                                dataManager.HygrostatSignal,
                                dataManager.FilterRemainingTime,
                                dataManager.BrdWorkTime,
                                dataManager.BypassTmax,
                                dataManager.StartExploitationDateStamp,
                                dataManager.DayLightSavingTimeEnabled,
                                dataManager.InitCalibrationFlowEx,
                                dataManager.WeeklyCalibrationFlowEx,
                                dataManager.InitCalibrationFlowSupl,
                                dataManager.WeeklyCalibrationFlowSupl,
                                dataManager.NominalRpmSetMax,
                                dataManager.RpmSetMax,
                                dataManager.FirmwareVer,
                                dataManager.BypassTmaxSummer);
      }



        /// <summary>
        /// Parameters this tab reports it depends on, returned unchanged by GetDependending.
        /// </summary>
        readonly IEnumerable<ParameterNames> depends = new[] {
                                                                   ParameterNames.SystemID,
                                                                   ParameterNames.BrdDateTime,
                                                                   ParameterNames.BoardName1,
                                                                   ParameterNames.BoardName2,
                                                                   ParameterNames.BoardName3,
                                                                   ParameterNames.BoardName4,
                                                                   ParameterNames.BoardName5,
                                                                   ParameterNames.BoardName6,
                                                                   ParameterNames.BoardName7,
                                                                   ParameterNames.BoardName8, 
                                                                   ParameterNames.CurrentBLState,
                                                                   ParameterNames.NumOfWeekProgram,
                                                                   ParameterNames.SwitchAB,
                                                                   ParameterNames.Components ,
                                                                   ParameterNames.FilterRemainingTime,
                                                                   ParameterNames.FilterDefaulTime,
                                                                   ParameterNames.DayLightSavingTimeEnabled,
                                                                   ParameterNames.StartExploitationDateStamp,
                                                                   ParameterNames.WeeklyCalibrationFlowSupl
                                                           };


        public IEnumerable<ParameterNames> GetDependending()
        {
            return depends;
        }

        /// <summary>
        /// Packs the user-editable settings into raw parameters: SystemID, filter period, the eight
        /// board-name words, the two serial-number halves and the daylight-saving flag. Needs
        /// CurrentBoard set and a serial number that ConvertToLong accepts.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            int systeminfoField = 0;

            // Starts with no flags and ORs in the flag of each selected component; unselected ones
            // leave their bits clear.
            BoardComponents bc = 0;

            foreach (BoardComponentViewModel bcvm in boardComponents)
            {
                BoardComponents BoardComponent = bcvm.BoardComponent;

                if (bcvm.IsSelected)
                    {
                        bc |= BoardComponent;
                    }
            }

            // Component flags fill the low part of the word and the board type id is shifted into
            // the top byte. Example: BoardId 3 adds 0x03000000.
            systeminfoField |= (int)bc;
            systeminfoField |= CurrentBoard.BoardId << 24;

            // The encoded name is copied into exactly eight words; words past eight are dropped
            // and short names are zero-padded.
            uint[] rawboardname = RtdbDataConverter.Utf8StringToRaw(this.BoardName);

            uint[] foramtedname = new uint[8];

            for (int i = 0; i < foramtedname.Length; i++)
            {
                if (i < rawboardname.Length)
                {
                    foramtedname[i] = rawboardname[i];
                }
                else
                {
                    foramtedname[i] = 0;
                }
            } 

            // The serial number is split into two 32-bit words: low half first, high half second.
            // Example: 0x0000000500000007 becomes 7 and 5.
            ulong foramtedSerialNumber = SystemNumberRtdbDataHandler.ConvertToLong(boardSerialNumber);

            int leftFormatedSerNumber = (int)(foramtedSerialNumber);
            int rightFormatedSerNumber = (int)(foramtedSerialNumber >> 32);


            // The board stores daylight saving as 1 or 0.
            int dayOfLightSaving = 0;

            if (this.isDayLightSavingTimeEnabled)
            {
                dayOfLightSaving = 1;
            }

            // FilterPeriod times 30 is truncated to int. Example: 12 gives 360; 12.5 gives 375.
            var result = new[]
                           {
                               new ParameterRawData(ParameterNames.SystemID, RtdbDataConverter.ToRaw(systeminfoField)),
                               new ParameterRawData(ParameterNames.FilterDefaulTime, RtdbDataConverter.ToRaw((int)(this.FilterPeriod*30))),
                               new ParameterRawData(ParameterNames.BoardName1, RtdbDataConverter.ToRaw(foramtedname[0])),
                               new ParameterRawData(ParameterNames.BoardName2, RtdbDataConverter.ToRaw(foramtedname[1])),
                               new ParameterRawData(ParameterNames.BoardName3, RtdbDataConverter.ToRaw(foramtedname[2])),
                               new ParameterRawData(ParameterNames.BoardName4, RtdbDataConverter.ToRaw(foramtedname[3])),
                               new ParameterRawData(ParameterNames.BoardName5, RtdbDataConverter.ToRaw(foramtedname[4])),
                               new ParameterRawData(ParameterNames.BoardName6, RtdbDataConverter.ToRaw(foramtedname[5])),
                               new ParameterRawData(ParameterNames.BoardName7, RtdbDataConverter.ToRaw(foramtedname[6])),
                               new ParameterRawData(ParameterNames.BoardName8, RtdbDataConverter.ToRaw(foramtedname[7])),
                               new ParameterRawData(ParameterNames.BoardSerialNumber1, RtdbDataConverter.ToRaw(leftFormatedSerNumber)),
                               new ParameterRawData(ParameterNames.BoardSerialNumber2, RtdbDataConverter.ToRaw(rightFormatedSerNumber)),
                               new ParameterRawData(ParameterNames.DayLightSavingTimeEnabled, RtdbDataConverter.ToRaw(dayOfLightSaving))
                           };

            return result;
        }


        /// <summary>
        /// Packs the board name and serial number like GetRtdbData. If the selected board type
        /// differs from the one last reported, it asks for confirmation and adds the new unit's
        /// default settings, the panel type and a performance-table timestamp.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbDataForUnitTypeTab()
        {


            uint[] rawboardname = RtdbDataConverter.Utf8StringToRaw(this.BoardName);

            uint[] foramtedname = new uint[8];

            for (int i = 0; i < foramtedname.Length; i++)
            {
                if (i < rawboardname.Length)
                {
                    foramtedname[i] = rawboardname[i];
                }
                else
                {
                    foramtedname[i] = 0;
                }
            }

            ulong foramtedSerialNumber = SystemNumberRtdbDataHandler.ConvertToLong(boardSerialNumber);

            int leftFormatedSerNumber = (int)(foramtedSerialNumber);
            int rightFormatedSerNumber = (int)(foramtedSerialNumber >> 32);



            var result = new[]
                           {                               
                               new ParameterRawData(ParameterNames.BoardName1, RtdbDataConverter.ToRaw(foramtedname[0])),
                               new ParameterRawData(ParameterNames.BoardName2, RtdbDataConverter.ToRaw(foramtedname[1])),
                               new ParameterRawData(ParameterNames.BoardName3, RtdbDataConverter.ToRaw(foramtedname[2])),
                               new ParameterRawData(ParameterNames.BoardName4, RtdbDataConverter.ToRaw(foramtedname[3])),
                               new ParameterRawData(ParameterNames.BoardName5, RtdbDataConverter.ToRaw(foramtedname[4])),
                               new ParameterRawData(ParameterNames.BoardName6, RtdbDataConverter.ToRaw(foramtedname[5])),
                               new ParameterRawData(ParameterNames.BoardName7, RtdbDataConverter.ToRaw(foramtedname[6])),
                               new ParameterRawData(ParameterNames.BoardName8, RtdbDataConverter.ToRaw(foramtedname[7])),
                               new ParameterRawData(ParameterNames.BoardSerialNumber1, RtdbDataConverter.ToRaw(leftFormatedSerNumber)),
                               new ParameterRawData(ParameterNames.BoardSerialNumber2, RtdbDataConverter.ToRaw(rightFormatedSerNumber))
                           };

            
            // The check uses oldBoardId, which changes only once the board reports the new
            // SystemID, so this branch keeps running on each call until that happens.
            if (CurrentBoard.BoardId != this.oldBoardId)
            {
                //переключаем тип системы
                if (CustomMessageBox.Show(Resources.BoardInfo_WarningUnitChangedMessage, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                {
                    // Cancel sends only the name and serial number, leaving the unit type
                    // unchanged on the board.
                    return result;
                }
                ;
                // Default settings are read from the unit's default file, looked up by the new
                // board id and the unit's full name.
                var unit = _systemSettings.GetUnitSettings(this.CurrentBoard.BoardId);

                var flowTable = unit.ConfigarationFlowTable;

                uint panelType = 29;
                var panelData = new[]
                                    {
                                        new ParameterRawData(ParameterNames.SystemTypePanel, RtdbDataConverter.ToRaw(panelType))
                                    };

                //задаем системные установки
                IEnumerable<ParameterRawData> data = _systemSettings.GetParameterRawData(_systemSettings.OpenUnitDefaultSettings(unit.FullUnitName));

                // Order of the combined sequence: unit defaults, then the panel type, then the
                // name and serial words, then the performance-table entries below.
                data = data.Concat(panelData);
                data = data.Concat(result);
                
                // Demo mode also writes four fixed raw performance-table values along with the
                // timestamp; otherwise only the timestamp is sent.
                if (DemoMode)
                {
                    //обновляем таблицу производительности
                    uint time = (uint)DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
                    var sData = new[]
                                    {
                                        new ParameterRawData(ParameterNames.TablePerformanceTime, RtdbDataConverter.ToRaw(time)),
                                        new ParameterRawData(ParameterNames.TablePerformance_1, new RawData(0x41600000)), // 14в
                                        new ParameterRawData(ParameterNames.TablePerformance_2, new RawData(0x41B00000)), // 22в
                                        new ParameterRawData(ParameterNames.TablePerformance_3, new RawData(0x41B80000)), // 23в
                                        new ParameterRawData(ParameterNames.TablePerformance_4, new RawData(0x41700000)) // 15в
                                    };
                    data = data.Concat(sData);
                }
                else
                {
                    uint time = (uint)DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
                    var sData = new[]
                                    {
                                        new ParameterRawData(ParameterNames.TablePerformanceTime, RtdbDataConverter.ToRaw(time))
                                    };
                    data = data.Concat(sData);
                }
                
                // Materialized so the lazily concatenated sequence is built only once.
                return data.ToArray();
            }
            
            return result;
        }

        /// <summary>
        /// Sends the number of the program now held in currentProgram.
        /// </summary>
        private void OnWeekProgramChanged()
        {
            var handler = WeekProgramChanged;
            if (handler != null)
            {
                handler(currentProgram.Number);
            }
        }

        private void OnDateTimeChanged(UInt32 unixtime)
        {
            var handler = DateTimeChanged;
            if (handler != null)
            {
                handler(unixtime);
            }
        }

        private void OnMaxSpeedChanged(UInt32 maxspeed)
        {
            var handler = MaxSpeedChanged;
            if (handler != null)
            {
                handler(maxspeed);
            }
        }

        void OnModeChanged(BoardBusinessLogicStates newMode)
        {
            var handler = ModeChanged;
            if (handler != null)
            {
                handler(newMode);
            }
        }

        /// <summary>
        /// Treats the given time as PC local time, converts it into the selected time zone and
        /// sends it as a Unix timestamp through DateTimeChanged.
        /// </summary>
        void OnSetNewDateTimeValue(DateTime dt)
        {
            DateTime sendTime = TimeZoneInfo.ConvertTime(dt, TimeZoneInfo.Local, currentTimeZone);
            OnDateTimeChanged((uint)DateTimeConverter.ConvertToUnixTimestamp(sendTime));
        }

        /// <summary>
        /// Last SystemID raw value applied; UInt32.MaxValue forces the next change to be applied
        /// (see ResetSystemType).
        /// </summary>
        private uint _oldSystemInfoRawValue = UInt32.MaxValue;

        /// <summary>
        /// Attaches one Changed callback to each handler. Callbacks read other handlers' current
        /// values (systemInfo, FirmwareVer, RpmSetMax) at the moment they run, so what they see
        /// depends on the order in which values arrive.
        /// </summary>
        private void AttachHandlers(SystemIdRtdbDataHandler systemInfo, UIntRtdbDataHandler dateTime, StringRtdbDataHandler gBoardName, SystemNumberRtdbDataHandler gBoardSerNum, BusinessLogicStateRtdbDataHandler boardBlState, UIntRtdbDataHandler numOfWeekProgram, UIntRtdbDataHandler filterDefaultTime, SwitchAorBRtdbDataHandler switchAb, SystemComponentsRtdbDataHandler componets, ActiveComponetsRtdbDataHandler hac1ComponetsHandler, BoolRtdbDataHandler hygrostatSignal, UIntRtdbDataHandler filterRemTime, UIntRtdbDataHandler brdWorkTime, FloatRtdbDataHandler bypassTmax, UIntRtdbDataHandler  explorationDateStapm, UIntRtdbDataHandler dayLightSavingTimeEnabled, UIntRtdbDataHandler initCalibrationFlowEx, 
            UIntRtdbDataHandler weeklyCalibrationFlowEx, UIntRtdbDataHandler initCalibrationFlowSupl, UIntRtdbDataHandler weeklyCalibrationFlowSupl, UIntRtdbDataHandler NominalRpmSetMax, UIntRtdbDataHandler RpmSetMax, UIntRtdbDataHandler FirmwareVer, FloatRtdbDataHandler bypassTmaxSummer)
        {

            systemInfo.Changed += () =>
                {
                    // Components and board type are re-applied only when the raw word differs from
                    // the last one, so repeated identical notices don't override user edits.
                    if (_oldSystemInfoRawValue != systemInfo.Value)
                    {
                        _oldSystemInfoRawValue = systemInfo.Value;

                        // Servoflow is forced unselected in demo mode or on a VAV board; every
                        // other component takes its bit from the SystemID word. Example: on a VAV
                        // board Servoflow is cleared and hidden, while in demo mode on another
                        // board it is cleared but visible.
                        foreach (var component in boardComponents)
                        {
                            // вырезка сервофлоу в демо-режиме
                            if (DemoMode && component.BoardComponent == Models.BoardComponents.Servoflow
                                || systemInfo.BoardSystems == (int)BoardTypes.VAV && component.BoardComponent == Models.BoardComponents.Servoflow)
                            {
                                component.IsSelected = false;
                                if (systemInfo.BoardSystems == (int)BoardTypes.VAV)
                                {
                                    servoflowBrdComponent.ComponentVisibility = Visibility.Hidden;
                                }
                                else
                                {
                                    servoflowBrdComponent.ComponentVisibility = Visibility.Visible;
                                }

                            }
                            else
                            {
                                component.IsSelected = systemInfo.CheckComponent(component.BoardComponent);
                            }                            


                        }

                        // Selecting the matching board raises BoardTypeChanged and records its id
                        // as the baseline for unit-type change detection; if no board matches,
                        // both stay unchanged.
                        foreach (var brd in brds)
                        {
                            if (brd.BoardId == systemInfo.BoardSystems)
                            {
                                CurrentBoard = brd;

                                oldBoardId = brd.BoardId;
                            }
                        }
                    }

                    // Servoflow visibility is set on every notice, including repeats skipped by
                    // the check above.
                    if (systemInfo.BoardSystems == (int)BoardTypes.VAV)
                    {
                        servoflowBrdComponent.ComponentVisibility = Visibility.Hidden;
                    }
                    else
                    {
                        servoflowBrdComponent.ComponentVisibility = Visibility.Visible;
                    }
                };

            // Converts the Unix time to BoardDateTime, which updates IsDataTimeSync; on the first
            // out-of-sync reading in this process it pushes the PC time, and it always moves the
            // program's selection to the board's day and hour.
            dateTime.Changed += () =>
            {
                BoardDateTime = DateTimeConverter.UnixTimeStampToDateTime(dateTime.Value);

                // showMessage is cleared before pushing, so a later out-of-sync reading does not
                // push again, even from another instance.
                if (IsDataTimeSync == false && showMessage)
                {
                    showMessage = false;
                    OnSetNewDateTimeValue(DateTime.Now);                    

                    if (DemoMode == false)
                    {
                        // The information box is skipped in demo mode, but the time is still
                        // pushed.
                        CustomMessageBox.Show(Resources.Message_SynchronizationOfTheCurrentTimeInformation, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    
                }

                if (currentProgram != null)
                {
                    currentProgram.UpdateCurrentSelectionByTime(BoardDateTime.DayOfWeek, (Hours)(byte)BoardDateTime.Hour);
                }
            };
            // Only firmware below 607 on HAC2 or FlowSensor boards is limited: if the nominal or
            // current max speed is over 2700, MaxSpeedChanged(2700) is raised and a notice shown.
            // A change of RpmSetMax alone does not trigger this check.
            NominalRpmSetMax.Changed += () =>
                {
                    if (FirmwareVer.Value < 607u)
                    {
                        if (systemInfo.BoardSystems == (int)BoardTypes.HAC2 || systemInfo.BoardSystems == (int)BoardTypes.FlowSensor)
                        {
                            if (NominalRpmSetMax.Value > MaxSpeed || RpmSetMax.Value > MaxSpeed)
                            {
                                OnMaxSpeedChanged(MaxSpeed);

                                CustomMessageBox.Show(Resources.Message_Maximum_fan_speed, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        };
                    }
                };

            gBoardName.Changed += () =>
                {
                    BoardName = gBoardName.Value;
                };

            // The split button reads the business-logic state itself; this callback only tracks
            // whether the week program is active.
            systemModeViewModel.SetDependency(boardBlState);
            boardBlState.Changed += () =>
                {
                    IsWeekProgramState = boardBlState.Value == BoardBusinessLogicStates.WeekProgram;
                };

            numOfWeekProgram.Changed += () =>
                {
                    // Sets the field directly and raises only the property change, so
                    // WeekProgramChanged is not echoed back to the board; an unknown number falls
                    // back to the first program.
                    currentProgram = programs.FirstOrDefault(p => (uint)p.Number == numOfWeekProgram.Value) ?? programs[0];
                    RaisePropertyChanged("CurrentProgram");
                };

            filterRemTime.Changed += () =>
                {
                    FilterTime = (int)filterRemTime.Value;
                };

            // Reverse of the GetRtdbData conversion. Example: a raw 360 shows as 12.0.
            filterDefaultTime.Changed += () =>
                {
                    FilterPeriod = filterDefaultTime.Value / 30.0;
                };

            // Switch A follows the handler's Right value and switch B its Left value.
            switchAb.Changed += () =>
                {
                    foreach (var switchComponent in components.OfType<SwitchComponentViewModel>())
                    {
                        if (switchComponent.Id == SwitchComponentViewModel.SwitchId.A)
                        {
                            switchComponent.IsSelected = switchAb.Right;
                        }
                        else if (switchComponent.Id == SwitchComponentViewModel.SwitchId.B)
                        {
                            switchComponent.IsSelected = switchAb.Left;
                        }
                    }
                };

            // Sets the Components list from the component bits, except Bypass and IntPreheater:
            // those objects are shared with BoardComponents and are set by CheckBypass and by the
            // SystemID handler.
            componets.Changed += () =>
                {
                    foreach (var component in components.OfType<BoardComponentViewModel>())
                    {

                        if (component.BoardComponent != Models.BoardComponents.Bypass
                            && component.BoardComponent != Models.BoardComponents.IntPreheater)
                        {
                            // Same Servoflow rule as the SystemID handler: cleared in demo mode or
                            // on VAV, and hidden only on VAV.
                            if (DemoMode && component.BoardComponent == Models.BoardComponents.Servoflow
                                || systemInfo.BoardSystems == (int)BoardTypes.VAV && component.BoardComponent == Models.BoardComponents.Servoflow)
                            {
                                if (systemInfo.BoardSystems == (int)BoardTypes.VAV)
                                {
                                    servoflowBrdComponent.ComponentVisibility = Visibility.Hidden;
                                }
                                else
                                {
                                    servoflowBrdComponent.ComponentVisibility = Visibility.Visible;
                                }
                                component.IsSelected = false;
                            }
                            else
                            {
                                component.IsSelected = componets.CheckComponent(component.BoardComponent);
                            }
                        }
                    }


                    // HAC1 is not in either list, so it is set here on its own.
                    hac1BrdComponent.IsSelected = componets.CheckComponent(hac1BrdComponent.BoardComponent);

                    // Servoflow enablement is not updated in demo mode or on VAV boards, so it
                    // keeps its last value there.
                    if (DemoMode == false && systemInfo.BoardSystems != (int)BoardTypes.VAV)
                    {
                        IsServoflowComponentEnabled = componets.CheckComponent(Models.BoardComponents.Servoflow);
                    }
                };


            // Hygrostat is skipped here because the separate hygrostat signal drives it.
            hac1ComponetsHandler.Changed += () =>
                {
                    foreach (var component in hac1Components.OfType<Hac1ComponentsViewModel>())
                    {
                        if (component.Id != Models.Components.Hygrostat)
                        {   
                            component.IsSelected = hac1ComponetsHandler.CheckComponent(component.Id);
                        }
                    }

                };

            hygrostatSignal.Changed += () =>
                {
                    foreach (var component in hac1Components.OfType<Hac1ComponentsViewModel>())
                    {
                        if (component.Id == Models.Components.Hygrostat)
                        {
                            component.IsSelected = hygrostatSignal.Value;
                        }
                    }
                };

            brdWorkTime.Changed += () =>
                {
                };


            // Both thresholds feed one selection, so a change of either re-evaluates the bypass
            // from both current values.
            bypassTmax.Changed += () =>
                {
                    CheckBypass(bypassTmax, bypassTmaxSummer);
                };

            bypassTmaxSummer.Changed += () =>
                {
                    CheckBypass(bypassTmax, bypassTmaxSummer);
                };

            // The formatted value goes through the BoardSerialNumber setter, so a value that fails
            // to parse shows an error box.
            gBoardSerNum.Changed += () =>
                {
                    BoardSerialNumber = gBoardSerNum.FormatedValue;
                };

            // A zero timestamp means no start date is set; the flag is an auto-property, so its
            // change notice is raised by hand.
            explorationDateStapm.Changed += () =>
                {

                    StartExploitationDate = DateTimeConverter.UnixTimeStampToDateTime(explorationDateStapm.Value);
                    IsNotSetExploitationDate = explorationDateStapm.Value == 0;

                    RaisePropertyChanged("IsNotSetExploitationDate");
                    
                };

            // Only a value of exactly 1 counts as enabled; any other value turns daylight saving
            // off.
            dayLightSavingTimeEnabled.Changed += () =>
                {
                    if (dayLightSavingTimeEnabled.Value == 1)
                    {
                        IsDayLightSavingTimeEnabled = true;
                    }
                    else
                    {
                        IsDayLightSavingTimeEnabled = false;
                    }
                    
                };

            // Each of the four calibration callbacks stores its value and refreshes
            // RemainingRPMPercent, so the percentage follows whichever value arrives last.
            initCalibrationFlowEx.Changed += ()=>
            {
                _initCalibrationFlowEx = initCalibrationFlowEx.Value;
                RaisePropertyChanged("RemainingRPMPercent"); 
            };

            weeklyCalibrationFlowEx.Changed += () =>
            {
                _weeklyCalibrationFlowEx = weeklyCalibrationFlowEx.Value;
                RaisePropertyChanged("RemainingRPMPercent"); 
            };

            initCalibrationFlowSupl.Changed += () =>
            {
                _initCalibrationFlowSupl = initCalibrationFlowSupl.Value;
                RaisePropertyChanged("RemainingRPMPercent"); 
            };

            weeklyCalibrationFlowSupl.Changed += () =>
            {
                _weeklyCalibrationFlowSupl = weeklyCalibrationFlowSupl.Value;
                RaisePropertyChanged("RemainingRPMPercent");
            };

            // Firmware 608 or later supports separate summer and winter bypass thresholds. The
            // flag is read by CheckBypass, which runs again only when a threshold changes.
            FirmwareVer.Changed += () =>
                                       {
                                           IsSummerWinterBypass = FirmwareVer.Value >= 608u;
                                       };
        }


        public bool IsSummerWinterBypass
        {
            get { return isSummerWinterBypass; }
            set
            {
                if (isSummerWinterBypass != value)
                {
                    isSummerWinterBypass = value;
                    RaisePropertyChanged("IsSummerWinterBypass");
                }
            }
        }
        

        /// <summary>
        /// The bypass counts as selected when both thresholds are non-zero (more than 0.001 away
        /// from zero). Without summer/winter support the summer threshold is ignored. Example:
        /// winter 25.0, summer 0.0 gives false on firmware 608 and true on firmware 600.
        /// </summary>
        private void CheckBypass(FloatRtdbDataHandler bypassTmax, FloatRtdbDataHandler bypassTmaxSummer)
        {
            this.isbypassselect = Math.Abs(bypassTmax.Value - 0.000) > 0.001 ? true : false;
            this.isbypasssummerselect = Math.Abs(bypassTmaxSummer.Value - 0.000) > 0.001 ? true : false;
            if (IsSummerWinterBypass == false)
            {
                this.isbypasssummerselect = true;
            }
            bypassVm.IsSelected = isbypasssummerselect && isbypassselect ? true : false;            
        }

        /// <summary>
        /// Set by the exploitation-date handler, which raises its change notice by hand.
        /// </summary>
        public bool IsNotSetExploitationDate { get; set; }

        /// <summary>
        /// Passes the board's day programs to the editor and refreshes the program 11 view model in
        /// the list; if program 11 is absent or of another type, only the editor is updated.
        /// </summary>
        public void UpdateWeekProgramEditorDataFromBoard(DayProgramCollection wp11)
        {
            this.WeekProgramEditorViewModel.SetCurrentRawProgramFromBoard(wp11);

            var wP = this.programs.FirstOrDefault(p => p.Number == WeekProgramNumbers.P11) as WeekProgram11ViewModel;

            if (wP != null)
            {
                wP.Update(wp11);
            }
        }

        void OnResetFilterTimeCommand()
        {
            var handler = ResetFilterTime;
            
            if(handler != null)
            {
                handler();
            }
        }

        #region Запрет редактирования системного номера

        /// <summary>
        /// Set only through SerialNumberFunctionCitizen when the policy service arrests or releases
        /// it.
        /// </summary>
        public bool IsSerialNumberEditEnable
        {
            get { return isSerialNumberEditEnable; }
            private set { 

                isSerialNumberEditEnable = value;
                RaisePropertyChanged("IsSerialNumberEditEnable");
            }
        }

        public bool IsResetDateTimeExpEnable
        {
            get { return isResetDateTimeExpEnable; }
            private set
            {
                isResetDateTimeExpEnable = value;
                RaisePropertyChanged("IsResetDateTimeExpEnable"); 
            }
        }
        
        /// <summary>
        /// Lets the policy service switch serial-number editing: Arrest and Release write straight
        /// into the view model's IsSerialNumberEditEnable, so IsFree always mirrors that property.
        /// </summary>
        private class SerialNumberFunctionCitizen : ICitizen
        {
            private readonly BoardInfoViewModal target;

            public SerialNumberFunctionCitizen(BoardInfoViewModal target)
            {
                this.target = target;
                // Registers with the policy service from the container as soon as it is built,
                // which happens in the view model's constructor.
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }

            public void Arrest()
            {
                this.IsFree = false;
            }

            public Policy.CitizenId Id
            {
                get
                {
                    return CitizenId.EditSerialNumberFunction;
                }
            }

            public void Release()
            {
                this.IsFree = true; 
            }

            public bool IsFree
            {
                get { return target.IsSerialNumberEditEnable; }
                private set { target.IsSerialNumberEditEnable = value; }
            }
        }


        /// <summary>
        /// Same pattern as the serial-number citizen, but it drives IsResetDateTimeExpEnable for
        /// the exploitation-date reset command.
        /// </summary>
        private class ResetDateTimeExplosionFunctionCitizen : ICitizen
        {
            private readonly BoardInfoViewModal target;

            public ResetDateTimeExplosionFunctionCitizen(BoardInfoViewModal target)
            {
                this.target = target;
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }

            public void Arrest()
            {
                this.IsFree = false;
            }

            public Policy.CitizenId Id
            {
                get
                {
                    return CitizenId.ResetDateTimeExpFunction;
                }
            }

            public void Release()
            {
                this.IsFree = true;
            }

            public bool IsFree
            {
                get { return target.IsResetDateTimeExpEnable; }
                private set { target.IsResetDateTimeExpEnable = value; }
            }
        }

        #endregion


        /// <summary>
        /// Skips the change notice when the same date is set again, so repeated identical board
        /// values don't refresh bindings.
        /// </summary>
        public DateTime StartExploitationDate
        {
            get { return explDate; }
            private set { 

                if(explDate == value) { return; }

                explDate = value;
                RaisePropertyChanged("StartExploitationDate");
            }
        }
    }
}
