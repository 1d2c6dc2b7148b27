/*
 * Backs a board information tab and a guided factory reset wizard for a connected board.
 * SetDepending wires the board's data handlers to lambdas in AttachHandlers, which copy each
 * reported value into bindable properties such as the component selections, date and time, name,
 * serial number, filter times, bypass state and calibration counters. Values go back to the board
 * only through events the host subscribes to: SaveRequest carries raw parameter arrays from
 * GetRtdbData, GetRtdbDataForUnitTypeTab or GetRtdbDataFactoryReset, LoadRequest asks for a
 * re-read, and narrower events carry the date, bypass temperatures, fan settings and mode. The
 * wizard moves through the IsStep1 to IsStep3 flags, and OnSave, a one-shot timer and the next
 * SystemInfo notification together decide whether the reset succeeded. Several handlers share
 * fields, such as the bypass latches, the calibration counters and the cached board ids, so the
 * order in which the board reports values affects what is shown.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Containers;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Ektos.Communication.Core;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Most setters raise PropertyChanged with a literal property name, so renaming a property also
    /// needs the string changed. Two nested citizens register themselves in the constructor and
    /// turn the serial number and exploitation date editing on and off through private setters.
    /// </summary>
    public class BoardInfoViewModal : CitizenViewModel, IBoardInfoViewModal
    {
        #region Fields

        /// <summary>
        /// Converts between the day count the board stores and the month value shown in
        /// FilterPeriod. For example, a board value of 360 days reads as 12.0 months, and a
        /// FilterPeriod of 6 is written back as 180.
        /// </summary>
        private const int FilterNumberOfDaysInMonth = 30;

        /// <summary>
        /// Selection is set from the SystemInfo component bits in the SystemInfo handler and from
        /// the two bypass temperatures in CheckBypass and CheckBypassSummer. The components handler
        /// skips it.
        /// </summary>
        private readonly BoardComponentViewModel _bypassVm;
        /// <summary>
        /// Not in BoardComponents or Components. The components handler sets its selection, and the
        /// view reaches it through the Hac1 property.
        /// </summary>
        private readonly BoardComponentViewModel _hac1BrdComponent;
        private readonly BoardComponentViewModel _preheaterBrdComponent;
        /// <summary>
        /// Visibility starts from customer settings. The SystemInfo and components handlers set it
        /// to Collapsed.
        /// </summary>
        private readonly BoardComponentViewModel _servoflowBrdComponent;
        /// <summary>
        /// Written straight from the board handler in AttachHandlers, bypassing the property setter
        /// and its fan setting side effects.
        /// </summary>
        private bool _demandTempControllerEnable;
        private readonly IEnumerable<ParameterNames> _depends;

        /// <summary>
        /// One BoardSystem per configured unit, in settings order. The first entry is the fallback
        /// when SystemInfo reports an unknown board id.
        /// </summary>
        private readonly IList<BoardSystem> _brds;
        private readonly ISystemSettings _systemSettings;
        /// <summary>
        /// Parsed programs followed by program 11. Both CurrentProgram and the week program handler
        /// pick entries from here.
        /// </summary>
        private readonly ObservableCollection<BaseWeekProgramViewModel> _programs;
        /// <summary>
        /// Arrest and Release on this citizen toggle IsResetDateTimeExpEnable.
        /// </summary>
        private readonly ResetDateTimeExplosionFunctionCitizen _dateTimeExpFunction;
        /// <summary>
        /// Arrest and Release on this citizen toggle IsSerialNumberEditEnable.
        /// </summary>
        private readonly SerialNumberFunctionCitizen _serialNumberFunction;
        /// <summary>
        /// Largest gap between board time and PC time, either direction, that still counts as
        /// synchronised in the BoardDateTime setter.
        /// </summary>
        private readonly TimeSpan _fiveMinetsTimeSpan;
        private readonly WeekProgram11ViewModel _wp11View;
        /// <summary>
        /// Changed either through CurrentProgram, which raises WeekProgramChanged, or directly by
        /// the week program handler, which does not.
        /// </summary>
        private BaseWeekProgramViewModel _currentProgram;
        private BoardSystem _currentBoard;
        private bool _factoryResetIsSuccefuly;
        /// <summary>
        /// True when the last winter bypass temperature read from the board was non-zero. It is
        /// combined with _isbypasssummerselect.
        /// </summary>
        private bool _isbypassselect;
        private bool _isbypasssummerselect;
        private bool _isCanOkChange;
        private bool _isDataTimeSync;
        private bool _isDayLightSavingTimeEnabled;
        /// <summary>
        /// Set by ReadCalibrationFromDevice after a wizard save and cleared by the SystemInfo
        /// handler once it has judged the reset.
        /// </summary>
        private bool _isFinish;
        private bool _isMacAdreesEditEnable;
        private bool _isResetDateTimeExpEnable;
        private bool _isSerialNumberEditEnable;
        private bool _isServoflowComponentEnabled;
        /// <summary>
        /// Exactly one of the three step flags is true after OnStep2 or OnStep3. Step 1 is the
        /// initial state.
        /// </summary>
        private bool _isStep1;
        private bool _isStep2;
        private bool _isStep3;
        private bool _isSummerWinterBypass;
        private bool _isWeekProgramState;
        private bool _step4Enable;

        private DateTime _boardDateTime;
        private DateTime _explDate;
        private double _filterPeriod;
        private int _filterTime;
        /// <summary>
        /// Board id last matched from SystemInfo. GetRtdbDataForUnitTypeTab compares it with
        /// CurrentBoard to detect a unit type change, and a failed reset sets it to Int32.MaxValue
        /// so the next comparison differs.
        /// </summary>
        private int _oldBoardId;
        /// <summary>
        /// Board id recorded by GetRtdbDataFactoryReset. It is compared with the id read back after
        /// the reset.
        /// </summary>
        private int OldBoardID;

        private string _boardName;

        private string _boardSerialNumber;
        private string _message;
        private Timer _timer;

        private TimeSpan _boardWorkTime;
        private TimeZoneInfo _currentTimeZone;
        /// <summary>
        /// The four calibration counters feed RemainingRPMPercent, and the two initial values also
        /// gate CanReset.
        /// </summary>
        private UInt32 _initCalibrationFlowEx;
        private UInt32 _initCalibrationFlowSupl;
        /// <summary>
        /// Last processed SystemInfo raw value. It starts at 0, so a first report of 0 is treated
        /// as unchanged. ResetSystemType sets it to UInt32.MaxValue so the next report is
        /// processed.
        /// </summary>
        private UInt32 _oldSystemInfoRawValue;
        private UInt32 _weeklyCalibrationFlowEx;
        private UInt32 _weeklyCalibrationFlowSupl;
        /// <summary>
        /// Holds the unit default parameter set built by the last unit type change or factory reset
        /// request.
        /// </summary>
        private ParameterRawData[] defaultRtdb;
        private bool _isBpEnabled;

        /// <summary>
        /// Holds the minimum fan speed in demand. The board handler updates it from reported
        /// values, and the DemandTempControllerEnable setter loads the unit default into it.
        /// </summary>
        private readonly FanStepViewModel _fanDemandSetting;

        /// <summary>
        /// BoardSystems from the latest SystemInfo notification, updated even when the raw value is
        /// unchanged. GetParameterRawData uses it to choose the unit default settings and sees 0
        /// before any report.
        /// </summary>
        private int systemBoardId;

        #endregion

        public BoardInfoViewModal()
            : base(CitizenId.TabMain)
        {
            // Resolved first because the component visibilities and the board list below read its
            // settings.
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            // Each citizen constructor registers with the IPoliceman, so registration happens
            // while this constructor is still running.
            _serialNumberFunction = new SerialNumberFunctionCitizen(this);
            _dateTimeExpFunction = new ResetDateTimeExplosionFunctionCitizen(this);
            _fiveMinetsTimeSpan = new TimeSpan(0, 5, 0);
            _currentTimeZone = TimeZoneInfo.Local;
            // Lets the first unsynchronised date report show its information box once. The
            // dateTime handler then clears it.
            ShowMessage = true;
            _isStep1 = true;

            // Kept out of both component lists. Only the Hac1 property exposes it.
            _hac1BrdComponent = new BoardComponentViewModel(Models.BoardComponents.Hac1) { IsSelected = false };

            // _bypassVm and _preheaterBrdComponent are shared between BoardComponents and
            // Components, so one tick updates both lists. The servoflow entry in Components is a
            // separate instance from _servoflowBrdComponent.
            _bypassVm = new BoardComponentViewModel(Models.BoardComponents.Bypass) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsBypassInclude ? Visibility.Visible : Visibility.Collapsed };
            // Hidden when the customer settings exclude servoflow. The handlers later set it to
            // Collapsed regardless.
            _servoflowBrdComponent = new BoardComponentViewModel(Models.BoardComponents.Servoflow) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsServoflowInclude ? Visibility.Visible : Visibility.Collapsed };
            _preheaterBrdComponent = new BoardComponentViewModel(Models.BoardComponents.IntPreheater) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsPreheaterInclude ? Visibility.Visible : Visibility.Collapsed };
            // GetRtdbData ORs the BoardComponent values of the selected entries here into the
            // SystemInfo word, so these enum values act as bit flags.
            BoardComponents = new BoardComponentViewModel[]
            {
                new BoardComponentViewModel(Models.BoardComponents.Fp1) { IsSelected = false },
                new BoardComponentViewModel(Models.BoardComponents.Week) { IsSelected = false },
                _bypassVm,
                _preheaterBrdComponent,
                _servoflowBrdComponent,
                new BoardComponentViewModel(Models.BoardComponents.RhSens) { IsSelected = false },
                new BoardComponentViewModel(Models.BoardComponents.VocSens) { IsSelected = false },
                new BoardComponentViewModel(Models.BoardComponents.ExtOverride) { IsSelected = false },
                new BoardComponentViewModel(Models.BoardComponents.Hrc2) { IsSelected = false },
                new BoardComponentViewModel(Models.BoardComponents.Apps) { IsSelected = false },
                new BoardComponentViewModel(Models.BoardComponents.ZigBee) { IsSelected = false }
            };

            // Two switches plus board components. ComponentsWitdh measures only this list, and the
            // switch handler finds the switches here by Id.
            Components = new IComponentViewModel[]
            {
                new SwitchComponentViewModel(SwitchComponentViewModel.SwitchId.A) { IsSelected = false },
                new SwitchComponentViewModel(SwitchComponentViewModel.SwitchId.B) { IsSelected = false },
                new BoardComponentViewModel(Models.BoardComponents.VocSens) { IsSelected = false },
                _bypassVm,
                _preheaterBrdComponent,
                new BoardComponentViewModel(Models.BoardComponents.Servoflow) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsServoflowInclude ? Visibility.Visible : Visibility.Collapsed },
                new BoardComponentViewModel(Models.BoardComponents.RhSens) { IsSelected = false },
            };

            // The hygrostat entry follows the hygrostat signal handler. All other entries follow
            // the active components handler.
            Hac1Components = new IComponentViewModel[]
            {
                new Hac1ComponentsViewModel(Models.Components.CO2Sensor) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.Hygrostat) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.PreHeater) { IsSelected = false, ComponentVisibility = _systemSettings.CustomerSettings.IsPreheaterInclude ? Visibility.Visible : Visibility.Collapsed },
                new Hac1ComponentsViewModel(Models.Components.PreCooler) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.AfterHeater) { IsSelected = false },
                new Hac1ComponentsViewModel(Models.Components.AfterCooler) { IsSelected = false }
            };

            // The board list is fixed at construction. Units added to settings later do not
            // appear.
            _brds = new List<BoardSystem>();
            foreach (var brd in _systemSettings.UnitsSettings)
            {
                _brds.Add(new BoardSystem(brd.UnitId, brd.UnitName));
            }

            // Sends the PC's current time converted into CurrentTimeZone, through
            // OnSetNewDateTimeValue and DateTimeChanged.
            DateTimeCommand = new RelayCommand(() => OnSetNewDateTimeValue(DateTime.Now));
            ResetExploitationDateCommand = new RelayCommand(RaiseExploitationDateTimeReset);
            ResetFilterTimeCommand = new RelayCommand(OnResetFilterTimeCommand);
            SaveSettingsCommand = new RelayCommand(OnSave);
            Step2Command = new RelayCommand(OnStep2);
            Step3Command = new RelayCommand(OnStep3);
            Step4Command = new RelayCommand(OnStep4);
            RestartAppCommand = new RelayCommand(OnRestartApp);

            SystemModeViewModel = new SplButtonViewModel();
            SystemModeViewModel.TakeMode += OnModeChanged;

            IsDataTimeSync = true;
            _boardWorkTime = TimeSpan.Zero;

            // The week program definitions come from an XML resource in the application package.
            // The reader is closed once XDocument.Load holds the whole document.
            StreamReader sr = new StreamReader(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/EvdaNo;component/Resource/WeekPrograms.xml")).Stream);
            var weekprogramdoc = XDocument.Load(sr);
            sr.Close();

            // The caption is the resource text with the number 11 appended as a string.
            _wp11View = new WeekProgram11ViewModel(WeekProgramNumbers.P11, Resources.WeekPrograms_ProgramCaption + 11);

            // Program 11 is appended after the parsed programs, so the collection is never empty
            // and _programs[0] below is always valid.
            _programs = new ObservableCollection<BaseWeekProgramViewModel>(WeekProgramsParser.Parse(weekprogramdoc))
            {
                _wp11View
            };
            // Stays the default selection until the board reports a week program number.
            _currentProgram = _programs[0];

            WeekProgramEditorViewModel = InstanceManager.Container.Resolve<WeekProgramEditorViewModel>();
            NetworkSettingsViewModel = InstanceManager.Container.Resolve<NetworkSettingsViewModel>();
            NMac = new MacAddressViewModel();
            // FanSpeedMinInDemand starts editable. It is filled from the board handler or from
            // unit defaults when the demand controller is switched on.
            _fanDemandSetting = new FanStepViewModel(ParameterNames.FanSpeedMinInDemand, Resources.Settings_System_FanDemandCaption) { IsEditable = true, IsOldVersion = false };

            // Exposed through InformedObjects so the host can route the LoadFinished application
            // event to LoadFinishedInformed.
            var loadFinished = new InformedObject(ApplicationEventTypes.LoadFinished);
            loadFinished.Informed += LoadFinishedInformed;
            InformedObjects = new[] { loadFinished };

            _boardSerialNumber = "";
        }

        /// <summary>
        /// Returns true when no servoflow component is enabled. Otherwise both initial calibration
        /// flows must be non-zero, and a false result also turns on ShowCalibartionMessage.
        /// </summary>
        bool CanReset()
        {
            // Clearing first means a message from an earlier failed check does not linger after a
            // later success.
            ShowCalibartionMessage = false;
            RaisePropertyChanged(@"ShowCalibartionMessage");
            if (!IsServoflowComponentEnabled)
            {
                return true;
            }


            // Either initial calibration value still at 0 blocks the reset. For example, Ex 1200
            // and Supl 0 returns false.
            if (_initCalibrationFlowEx == 0 || _initCalibrationFlowSupl == 0)
            {
                ShowCalibartionMessage = true;
                RaisePropertyChanged(@"ShowCalibartionMessage");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has no notifying setter, so CanReset raises the change itself after each assignment.
        /// </summary>
        public bool ShowCalibartionMessage { get; set; }

        /// <summary>
        /// Set by the SystemInfo handler when it judges the wizard's reset: true when the board id
        /// read back matches OldBoardID.
        /// </summary>
        public bool FactoryResetIsSuccefuly
        {
            get { return _factoryResetIsSuccefuly; }
            set
            {
                _factoryResetIsSuccefuly = value;
                RaisePropertyChanged("FactoryResetIsSuccefuly");
            }
        }

        #region Properties

        /// <summary>
        /// Mirrors the last serial number validation in the BoardSerialNumber setter: true when
        /// parsing succeeded, false when it threw.
        /// </summary>
        public bool IsCanOkChange
        {
            get { return _isCanOkChange; }
            set
            {
                _isCanOkChange = value;
                RaisePropertyChanged("IsCanOkChange");
            }
        }

        public bool IsDayLightSavingTimeEnabled
        {
            get { return _isDayLightSavingTimeEnabled; }
            set
            {
                _isDayLightSavingTimeEnabled = value;
                RaisePropertyChanged("IsDayLightSavingTimeEnabled");
            }
        }

        /// <summary>
        /// Turned on by the MAC address handler once the board has reported a MAC. Nothing shown
        /// here turns it off.
        /// </summary>
        public bool IsMACAdreesEditEnable
        {
            get { return _isMacAdreesEditEnable; }
            set
            {
                _isMacAdreesEditEnable = value;
                RaisePropertyChanged("IsMACAdreesEditEnable");
            }
        }

        /// <summary>
        /// Plain auto-property. The exploitation date handler raises its change notification by
        /// hand.
        /// </summary>
        public bool IsNotSetExploitationDate { get; set; }

        /// <summary>
        /// The private setter is reached only through ResetDateTimeExplosionFunctionCitizen.IsFree.
        /// </summary>
        public bool IsResetDateTimeExpEnable
        {
            get { return _isResetDateTimeExpEnable; }
            private set
            {
                _isResetDateTimeExpEnable = value;
                RaisePropertyChanged("IsResetDateTimeExpEnable");
            }
        }

        public bool IsSerialNumberEditEnable
        {
            get { return _isSerialNumberEditEnable; }
            private set
            {
                _isSerialNumberEditEnable = value;
                RaisePropertyChanged("IsSerialNumberEditEnable");
            }
        }

        /// <summary>
        /// Derived from _isServoflowComponentEnabled. The empty setter keeps it bindable, and the
        /// enabled setter raises both names.
        /// </summary>
        public bool IsServoflowComponentDisabled
        {
            get { return !_isServoflowComponentEnabled; }
            private set { }
        }

        public bool IsServoflowComponentEnabled
        {
            get { return _isServoflowComponentEnabled; }
            private set
            {
                _isServoflowComponentEnabled = value;
                RaisePropertyChanged("IsServoflowComponentEnabled");
                RaisePropertyChanged("IsServoflowComponentDisabled");
            }
        }

        public bool IsStep1
        {
            get { return _isStep1; }
            set
            {
                _isStep1 = value;
                RaisePropertyChanged("IsStep1");
            }
        }

        public bool IsStep2
        {
            get { return _isStep2; }
            set
            {
                _isStep2 = value;
                RaisePropertyChanged("IsStep2");
            }
        }

        public bool IsStep3
        {
            get { return _isStep3; }
            set
            {
                _isStep3 = value;
                RaisePropertyChanged("IsStep3");
            }
        }

        /// <summary>
        /// Set from the firmware version handler. CheckBypass reads it to decide whether the summer
        /// temperature matters.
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
        /// Reads the mode view model. The BoardDateTime setter raises its change, so it refreshes
        /// on every board time report.
        /// </summary>
        public bool IsWeekProgramEnable
        {
            get { return SystemModeViewModel.IsEnable; }
        }

        /// <summary>
        /// Turned off by OnStep3 and by a closed transport, and turned on when the SystemInfo
        /// handler finishes the wizard.
        /// </summary>
        public bool Step4Enable
        {
            get { return _step4Enable; }
            set
            {
                _step4Enable = value;
                RaisePropertyChanged("Step4Enable");
            }
        }
        #endregion

        #region Commands

        public ICommand RestartAppCommand { get; private set; }
        public ICommand SaveSettingsCommand { get; private set; }
        public ICommand Step2Command { get; private set; }
        public ICommand Step3Command { get; private set; }
        public ICommand Step4Command { get; private set; }
        #endregion

        public MacAddressViewModel NMac { get; private set; }

        /// <summary>
        /// Holds the wizard's status text. OnStep3 and ReadCalibrationFromDevice set the waiting
        /// text, and the SystemInfo handler sets the result.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        /// <summary>
        /// Takes the smaller margin of the two fans, divides by 4 and clamps it to 0 to 100.
        /// Example: init Ex 1000 and weekly Ex 1100 give a = 300; init Supl 900 and weekly Supl 900
        /// give b = 400; min 300 / 4 = 75. A weekly value 400 or more above its initial value gives
        /// 0.
        /// </summary>
        public UInt32 RemainingRPMPercent
        {
            get
            {
                // Casting to Int32 lets the difference go negative instead of wrapping as UInt32,
                // so the clamp below can bring it to 0.
                Int32 a = ((Int32)this._initCalibrationFlowEx + 400) - (Int32)this._weeklyCalibrationFlowEx;
                Int32 b = ((Int32)this._initCalibrationFlowSupl + 400) - (Int32)this._weeklyCalibrationFlowSupl;
                Int32 value = a > b ? b : a;
                // Integer division truncates. For example, 299 / 4 gives 74.
                value = value / 4;
                value = value > 100 ? 100 : value;
                value = value < 0 ? 0 : value;
                return (UInt32)value;
            }
            private set { }
        }

        public Boolean DemoMode { get; set; }
        /// <summary>
        /// UInt32.MaxValue acts as a marker no ordinary report is expected to match, so the next
        /// SystemInfo notification is processed in full.
        /// </summary>
        public void ResetSystemType() { _oldSystemInfoRawValue = UInt32.MaxValue; }
        public void UpdateProgramm11BySocial(HousingKind hk) { WeekProgramEditorViewModel.UpdateBySocial(hk); }

        /// <summary>
        /// Fan speed cap the NominalRpmSetMax handler enforces on older firmware for two board
        /// types.
        /// </summary>
        private static readonly UInt32 MaxSpeed = 2700;
        #region Public Event

        public ICommand DateTimeCommand { get; private set; }
        public ICommand ResetExploitationDateCommand { get; private set; }
        public SplButtonViewModel SystemModeViewModel { get; private set; }
        /// <summary>
        /// Changes the board should store leave through these events: mode, date, speed cap, fan
        /// setting, bypass temperatures, week program, board type and exploitation date reset. A
        /// host subscribes to them and performs the writes.
        /// </summary>
        public event Action<BoardBusinessLogicStates> ModeChanged;
        public event Action<UInt32> DateTimeChanged;
        public event Action<UInt32> MaxSpeedChanged;
        public event Action<FanStepViewModel> FanSpeedMaxInDemandTempChanged;
        public event Action<Single> BypassTMaxChanged;
        public event Action<Single> BypassSummerTMaxChanged;
        public event Action<WeekProgramNumbers> WeekProgramChanged;
        public event Action<BoardSystem> BoardTypeChanged;
        public event Action ExploitationDateTimeReset;

        #endregion

        #region Properties

        /// <summary>
        /// Each assignment raises BoardTypeChanged, including one that sets the same board again.
        /// The SystemInfo handler assigns it whenever the raw value changes.
        /// </summary>
        public BoardSystem CurrentBoard
        {
            get { return _currentBoard; }
            set
            {
                _currentBoard = value;
                RaisePropertyChanged("CurrentBoard");
                RaiseBoardTypeChanged(_currentBoard);
            }
        }

        public IEnumerable<BoardComponentViewModel> BoardComponents { get; private set; }

        public IEnumerable<IComponentViewModel> Components { get; private set; }

        /// <summary>
        /// Finds the longest name among the switch and board components in Components and returns
        /// its pixel width in Segoe UI 16, measured with the WinForms TextRenderer. It is
        /// recomputed on every read.
        /// </summary>
        public int ComponentsWitdh
        {
            get
            {
                String param = "";

                // The strict comparison keeps the first of several equally long names.
                foreach (SwitchComponentViewModel item in Components.OfType<SwitchComponentViewModel>())
                {
                    if (item.Name.Length > param.Length)
                        param = item.Name;
                }

                foreach (var item in Components.OfType<BoardComponentViewModel>())
                {
                    if (item.Name.Length > param.Length)
                        param = item.Name;
                }

                System.Drawing.Font drawFont = new System.Drawing.Font("Segoe UI", 16);
                System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(param, drawFont);

                return textSize.Width;
            }
        }

        public IEnumerable<IComponentViewModel> Hac1Components { get; private set; }

        public IComponentViewModel ServoflowBoardComponent { get { return this._servoflowBrdComponent; } }

        public IComponentViewModel PreheaterBoardComponent { get { return this._preheaterBrdComponent; } }

        public IComponentViewModel Hac1 { get { return this._hac1BrdComponent; } }

        public IEnumerable<BoardSystem> Boards { get { return _brds; } }

        /// <summary>
        /// The setter also recomputes IsDataTimeSync. For example, a board showing 10:03 against a
        /// PC time of 10:00 is in sync, while 10:06 is not.
        /// </summary>
        public DateTime BoardDateTime
        {
            get { return _boardDateTime; }
            private set
            {
                _boardDateTime = value;
                RaisePropertyChanged("BoardDateTime");
                // Duration makes the gap absolute, so a board that is ahead or behind is treated
                // the same way.
                Boolean isNewSync = (_boardDateTime - DateTime.Now).Duration() < _fiveMinetsTimeSpan.Duration();
                this.IsDataTimeSync = isNewSync;
                RaisePropertyChanged("IsWeekProgramEnable");
            }
        }

        /// <summary>
        /// Reads the system time zone list on every access.
        /// </summary>
        public ReadOnlyCollection<TimeZoneInfo> TimeZones { get { return TimeZoneInfo.GetSystemTimeZones(); } }

        public TimeSpan BoardWorkTime
        {
            get { return _boardWorkTime; }
            private set
            {
                _boardWorkTime = value;
                RaisePropertyChanged("BoardWorkTime");
            }
        }

        public Boolean IsDataTimeSync
        {
            get { return _isDataTimeSync; }
            set
            {
                if (_isDataTimeSync != value)
                {
                    _isDataTimeSync = value;
                    RaisePropertyChanged("IsDataTimeSync");
                }
            }
        }

        public string BoardName
        {
            get { return _boardName; }
            set
            {
                _boardName = value;
                RaisePropertyChanged("BoardName");
            }
        }

        public TimeZoneInfo CurrentTimeZone
        {
            get { return _currentTimeZone; }
            set
            {
                _currentTimeZone = value;
                RaisePropertyChanged("CurrentTimeZone");
            }
        }


        /// <summary>
        /// Accepts a value only when SystemNumberRtdbDataHandler.ConvertToLong parses it, and sets
        /// IsCanOkChange to match. On failure it shows an error box and stores a fixed fallback
        /// without a change notification.
        /// </summary>
        public string BoardSerialNumber
        {
            get
            {
                return _boardSerialNumber;
            }
            set
            {
                try
                {
                    // The parsed number is discarded here. Only whether the call throws matters;
                    // GetRtdbData parses again when building the write.
                    SystemNumberRtdbDataHandler.ConvertToLong(value);
                    _boardSerialNumber = value;
                    RaisePropertyChanged("BoardSerialNumber");
                    this.IsCanOkChange = true;
                }
                catch
                {
                    IsCanOkChange = false;
                    CustomMessageBox.Show("Incorrect format of serial number", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    _boardSerialNumber = "0000000000000001";
                }
            }
        }

        /// <summary>
        /// Reference comparison means choosing the same view model again raises nothing. A new
        /// choice raises WeekProgramChanged with its program number.
        /// </summary>
        public BaseWeekProgramViewModel CurrentProgram
        {
            get { return _currentProgram; }
            set
            {
                if (ReferenceEquals(_currentProgram, value) == false)
                {
                    _currentProgram = value;
                    RaisePropertyChanged("CurrentProgram");
                    OnWeekProgramChanged();
                }
            }
        }

        public IEnumerable<BaseWeekProgramViewModel> Programs { get { return _programs; } }

        /// <summary>
        /// Follows the board's business logic state. It is true only while the board reports
        /// WeekProgram.
        /// </summary>
        public Boolean IsWeekProgramState
        {
            get { return _isWeekProgramState; }
            private set
            {
                if (_isWeekProgramState != value)
                {
                    _isWeekProgramState = value;
                    RaisePropertyChanged("IsWeekProgramState");
                }
            }
        }

        /// <summary>
        /// A factory reset sets the filter period to 12 months, so 360 days are written on save.
        /// Other reset types use the customer default, taken in the same month units as
        /// FilterPeriod.
        /// </summary>
        public void OnResetSettings()
        {
            if (_systemSettings.CustomerSettings.TypeReset == ResetType.Factory)
            {
                FilterPeriod = 12;
                return;
            }
            FilterPeriod = _systemSettings.CustomerSettings.prmFilterDefaulTime;
        }


        /// <summary>
        /// Only a customer reset restores the configured name. Other reset types leave BoardName
        /// unchanged.
        /// </summary>
        public void OnResetBoardName()
        {
            if (_systemSettings.CustomerSettings.TypeReset == ResetType.Customer)
            {
                BoardName = _systemSettings.CustomerSettings.prmSystemName;
            }
        }

        /// <summary>
        /// Only a customer reset restores the configured daylight saving flag.
        /// </summary>
        public void OnResetDayLightSaving()
        {
            if (_systemSettings.CustomerSettings.TypeReset == ResetType.Customer)
            {
                IsDayLightSavingTimeEnabled =
                    _systemSettings.CustomerSettings.prmDayLightSavingTimeEnabled;
            }
        }

        public WeekProgramEditorViewModel WeekProgramEditorViewModel { get; private set; }

        public NetworkSettingsViewModel NetworkSettingsViewModel { get; private set; }

        /// <summary>
        /// Holds the board's remaining filter time as reported, without the month conversion
        /// FilterPeriod gets.
        /// </summary>
        public Int32 FilterTime
        {
            get { return _filterTime; }
            set
            {
                _filterTime = value;
                RaisePropertyChanged("FilterTime");
            }
        }

        /// <summary>
        /// Holds the period in months, possibly fractional. GetRtdbData multiplies it by 30 and
        /// truncates it when writing.
        /// </summary>
        public Double FilterPeriod
        {
            get { return _filterPeriod; }
            set
            {
                _filterPeriod = value;
                RaisePropertyChanged("FilterPeriod");
            }
        }
        #endregion

        #region Commands

        public ICommand ResetFilterTimeCommand { get; private set; }
        #endregion

        #region Events

        public event Action ResetFilterTime;
        #endregion

        #region IRtdbDependent Implementation

        /// <summary>
        /// Passes the data manager's handlers to AttachHandlers by position, so this argument list
        /// must keep the same order as that method's parameters. Each call adds another set of
        /// subscriptions.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHandlers(dataManager.SystemID, dataManager.BrdDateTime, dataManager.BoardName,
                            dataManager.BoardSerNum, dataManager.CurrentBLState, dataManager.NumOfWeekProgram,
                            dataManager.FilterDefaultTime, dataManager.SwitchAB, dataManager.Components,
                            dataManager.Hac1Components, dataManager.HygrostatSignal, dataManager.FilterRemainingTime,
                            dataManager.BrdWorkTime, dataManager.BypassTmax, dataManager.StartExploitationDateStamp,
                            dataManager.DayLightSavingTimeEnabled, dataManager.InitCalibrationFlowEx,
                            dataManager.WeeklyCalibrationFlowEx, dataManager.InitCalibrationFlowSupl,
                            dataManager.WeeklyCalibrationFlowSupl, dataManager.NominalRpmSetMax, dataManager.RpmSetMax,
                            dataManager.FirmwareVer, dataManager.BypassTmaxSummer, dataManager.MacAddress,
                            dataManager.DemandTempControllerEnable, dataManager.FanSpeedMinInDemand,
                            dataManager.BrdWorkTimeUnsafe);
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            return _depends;
        }

        #endregion

        #region IRtdbUpdates Implementation

        /// <summary>
        /// Builds the main settings write. The SystemInfo word has the selected component flags in
        /// its low bits and the board id in the top byte. Name, serial number, filter period and
        /// daylight saving flag follow.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            Int32 prmConfig = 0;
            Models.BoardComponents selectedComponents = 0;
            foreach (var boardComponentViewModel in BoardComponents)
            {
                if (boardComponentViewModel.IsSelected)
                {
                    selectedComponents |= boardComponentViewModel.BoardComponent;
                }
            }

            prmConfig |= (Int32)selectedComponents;
            // Needs CurrentBoard set. Example: board id 3 with selected flags combining to 0x05
            // gives 0x03000005.
            prmConfig |= CurrentBoard.BoardId << 24;

            // The name is packed into eight 32-bit words and zero-padded. Any words past the
            // eighth are not sent.
            var srtgname = RtdbDataConverter.Utf8StringToRaw(BoardName);
            uint[] boardName = new uint[8];
            for (int i = 0; i < boardName.Length; i++)
            {
                boardName[i] = (i < srtgname.Length) ? srtgname[i] : 0x00000000;
            }

            // Splits the 64-bit serial into halves: Left gets the low 32 bits and Right the high
            // 32. For example, 0x0000000100000002 gives Left 2 and Right 1.
            var val = SystemNumberRtdbDataHandler.ConvertToLong(this._boardSerialNumber);
            int serialNumberLeft = (int)val;
            int serialNumberRight = (int)(val >> 32);

            var _daylightsavingTimeEnabled = 0;
            if (IsDayLightSavingTimeEnabled == true)
            {
                _daylightsavingTimeEnabled = 1;
            }

            return new[]
                       {
                           new ParameterRawData(ParameterNames.SystemInfo, RtdbDataConverter.ToRaw(prmConfig)),
                           new ParameterRawData(ParameterNames.BoardFilterDefaultTime, RtdbDataConverter.ToRaw((Int32)(FilterPeriod * FilterNumberOfDaysInMonth))),
                           new ParameterRawData(ParameterNames.BoardName1, RtdbDataConverter.ToRaw(boardName[0])),
                           new ParameterRawData(ParameterNames.BoardName2, RtdbDataConverter.ToRaw(boardName[1])),
                           new ParameterRawData(ParameterNames.BoardName3, RtdbDataConverter.ToRaw(boardName[2])),
                           new ParameterRawData(ParameterNames.BoardName4, RtdbDataConverter.ToRaw(boardName[3])),
                           new ParameterRawData(ParameterNames.BoardName5, RtdbDataConverter.ToRaw(boardName[4])),
                           new ParameterRawData(ParameterNames.BoardName6, RtdbDataConverter.ToRaw(boardName[5])),
                           new ParameterRawData(ParameterNames.BoardName7, RtdbDataConverter.ToRaw(boardName[6])),
                           new ParameterRawData(ParameterNames.BoardName8, RtdbDataConverter.ToRaw(boardName[7])),
                           new ParameterRawData(ParameterNames.BoardSerialNumberLeft,RtdbDataConverter.ToRaw(serialNumberLeft)),
                           new ParameterRawData(ParameterNames.BoardSerialNumberRight,RtdbDataConverter.ToRaw(serialNumberRight)),
                           new ParameterRawData(ParameterNames.DayLightSavingTimeEnabled,RtdbDataConverter.ToRaw(_daylightsavingTimeEnabled))
                       };
        }

        /// <summary>
        /// Always returns the name and serial words. When the selected board differs from the last
        /// one read and the user confirms, it returns the unit's defaults, then a firmware version
        /// word, then name and serial, then the MAC if it is valid, and then the current timestamp.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbDataForUnitTypeTab()
        {
            var srtgname = RtdbDataConverter.Utf8StringToRaw(BoardName);
            UInt32[] boardName = new UInt32[8];
            for (int i = 0; i < boardName.Length; i++)
            {
                boardName[i] = (i < srtgname.Length) ? srtgname[i] : (UInt32)0x00000000;
            }

            var val = SystemNumberRtdbDataHandler.ConvertToLong(this._boardSerialNumber);
            Int32 serialNumberLeft = (Int32)val;
            Int32 serialNumberRight = (Int32)(val >> 32);

            var frst = new[]
                           {
                              new ParameterRawData(ParameterNames.BoardName1, RtdbDataConverter.ToRaw(boardName[0])),
                               new ParameterRawData(ParameterNames.BoardName2, RtdbDataConverter.ToRaw(boardName[1])),
                               new ParameterRawData(ParameterNames.BoardName3, RtdbDataConverter.ToRaw(boardName[2])),
                               new ParameterRawData(ParameterNames.BoardName4, RtdbDataConverter.ToRaw(boardName[3])),
                               new ParameterRawData(ParameterNames.BoardName5, RtdbDataConverter.ToRaw(boardName[4])),
                               new ParameterRawData(ParameterNames.BoardName6, RtdbDataConverter.ToRaw(boardName[5])),
                               new ParameterRawData(ParameterNames.BoardName7, RtdbDataConverter.ToRaw(boardName[6])),
                               new ParameterRawData(ParameterNames.BoardName8, RtdbDataConverter.ToRaw(boardName[7])),
                              new ParameterRawData(ParameterNames.BoardSerialNumberLeft, RtdbDataConverter.ToRaw(serialNumberLeft)),
                              new ParameterRawData(ParameterNames.BoardSerialNumberRight, RtdbDataConverter.ToRaw(serialNumberRight))
                           };

            // After a failed reset, _oldBoardId is Int32.MaxValue, so any selected board counts as
            // a change here.
            if (CurrentBoard.BoardId != _oldBoardId)
            {
                // Cancelling keeps the unit type unchanged and sends only the name and serial
                // words.
                if (CustomMessageBox.Show(ResourcesUniq.BoardInfo_WarningUnitChangedMessage, Resources.Splash_WarningMessageWindowTitle,
                                       MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                {
                    return frst;
                }
                UnitSettings unit = _systemSettings.GetUnitSettings(CurrentBoard.BoardId);
                Row flowTable = unit.ConfigarationFlowTable;
                ParameterRawData[] flowCfg =
                                                   {
                              new ParameterRawData(ParameterNames.FirmwareFlowParam, RtdbDataConverter.ToRaw(flowTable.Max)),
                              new ParameterRawData(ParameterNames.FirmwareFlowParam + 1, RtdbDataConverter.ToRaw(flowTable.Min)),
                              new ParameterRawData(ParameterNames.DKFlowHigh, RtdbDataConverter.ToRaw(unit.CalibFlowHigh)),
                              new ParameterRawData(ParameterNames.DKFlowLow, RtdbDataConverter.ToRaw(unit.CalibFlowLow))
                                               };

                uint firmwaveVer = 29;
                ParameterRawData[] firmwareVer =
                                                     {
                               new ParameterRawData(ParameterNames.FirmwareVer, RtdbDataConverter.ToRaw(firmwaveVer))
                                                 };

                // Defaults are read from the unit's default settings and kept in defaultRtdb.
                defaultRtdb = _systemSettings.GetParameterRawData(_systemSettings.OpenUnitDefaultSettings(unit));
                var result = defaultRtdb.Concat(firmwareVer).Concat(frst);
                if (NMac.IsValid)
                {
                    Pair<UInt32, UInt32> mac = NMac.GetValue();
                    ParameterRawData[] nMac =
                                                {
                                   new ParameterRawData(ParameterNames.MacAddressLeft, RtdbDataConverter.ToRaw(mac.First)),
                                   new ParameterRawData(ParameterNames.MacAddressRight, RtdbDataConverter.ToRaw(mac.Second))
                                            };
                    result = result.Concat(nMac);
                }
                // In demo mode, four more DayHourTemperature parameters get fixed raw words after
                // the timestamp.
                if (DemoMode)
                {
                    // Uses the PC's DateTime.Now directly, without the CurrentTimeZone conversion
                    // OnSetNewDateTimeValue applies.
                    uint dt = (uint)DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);

                    ParameterRawData[] dayli =
                                                         {
                                   new ParameterRawData(ParameterNames.DayHourTemperatureLeft, RtdbDataConverter.ToRaw(dt)),
                                   new ParameterRawData(ParameterNames.DayHourTemperatureLeft1, new RawData(0x41600000)),
                                   new ParameterRawData(ParameterNames.DayHourTemperatureLeft2, new RawData(0x41B00000)),
                                   new ParameterRawData(ParameterNames.DayHourTemperatureRight, new RawData(0x41B80000)),
                                   new ParameterRawData(ParameterNames.DayHourTemperatureRight1, new RawData(0x41700000))
                                                     };
                    result = result.Concat(dayli);
                }
                else
                {
                    uint dt = (uint)DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);

                    ParameterRawData[] dayli =
                                                         {
                                   new ParameterRawData(ParameterNames.DayHourTemperatureLeft, RtdbDataConverter.ToRaw(dt))
                                                     };
                    result = result.Concat(dayli);
                }
                // Materialised so the lazy Concat chain is not evaluated again by each consumer.
                return result.ToArray();
            }
            return frst;
        }

        public event Action<IEnumerable<ParameterRawData>> SaveRequest;

        public event Action<IEnumerable<ParameterNames>> LoadRequest;

        /// <summary>
        /// A closed transport turns off step 4. The open and opening states change nothing here,
        /// and any other value throws.
        /// </summary>
        public void UpdateTransportState(HardwarePeripheryState transportState)
        {
            switch (transportState)
            {
                case HardwarePeripheryState.Opened:
                    // A port open arms no factory-reset completion check; only the wizard's save
                    // (OnSave) does.
                    break;
                case HardwarePeripheryState.Opening:
                    break;
                case HardwarePeripheryState.Closed:
                    Step4Enable = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("transportState");
            }
        }

        public bool ShowMessage { get; set; }

        #endregion

        public IEnumerable<IInformedObject> InformedObjects { get; private set; }

        private void LoadFinishedInformed(object sender, InformedEventArgs args)
        {
        }

        public event Action<Boolean> UpdateChanged;

        /// <summary>
        /// Updates the editor's raw program and refreshes the program 11 entry in the list, which
        /// is found by number. Nothing is refreshed if that entry is not a WeekProgram11ViewModel.
        /// </summary>
        public void UpdateWeekProgramEditorDataFromBoard(DayProgramCollection wp11)
        {
            WeekProgramEditorViewModel.SetCurrentRawProgramFromBoard(wp11);
            var wp11View = _programs.FirstOrDefault(p => p.Number == WeekProgramNumbers.P11) as WeekProgram11ViewModel;
            if (wp11View != null)
            {
                wp11View.Update(wp11);
            }
        }

        /// <summary>
        /// An equal value returns early, so a repeated report raises no change.
        /// </summary>
        public DateTime StartExploitationDate
        {
            get { return _explDate; }
            private set
            {
                if (_explDate == value)
                {
                    return;
                }
                _explDate = value;
                RaisePropertyChanged("StartExploitationDate");
            }
        }

        /// <summary>
        /// Builds the wizard's reset write with no confirmation: unit defaults, firmware version,
        /// serial halves with the customer id, the MAC if it is valid, and the current timestamp.
        /// It also records OldBoardID, which the SystemInfo handler compares after the re-read.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbDataFactoryReset()
        {
            var srtgname = RtdbDataConverter.Utf8StringToRaw(BoardName);


            UInt32[] boardName = new UInt32[8];
            for (int i = 0; i < boardName.Length; i++)
            {
                boardName[i] = (i < srtgname.Length) ? srtgname[i] : (UInt32)0x00000000;
            }

            var val = SystemNumberRtdbDataHandler.ConvertToLong(this._boardSerialNumber);
            Int32 serialNumberLeft = (Int32)val;
            Int32 serialNumberRight = (Int32)(val >> 32);


            var frst = new[]
                           {
                              new ParameterRawData(ParameterNames.BoardSerialNumberLeft, RtdbDataConverter.ToRaw(serialNumberLeft)),
                              new ParameterRawData(ParameterNames.BoardSerialNumberRight, RtdbDataConverter.ToRaw(serialNumberRight)),
                               new ParameterRawData(ParameterNames.CustomerID,RtdbDataConverter.ToRaw(this._systemSettings.CustomerSettings.CustomerId))
                           };

            // Needs CurrentBoard set. The recorded id is what a successful reset must report back.
            this.OldBoardID = CurrentBoard.BoardId;
            var unit = _systemSettings.GetUnitSettings(CurrentBoard.BoardId);

            uint firmwaveVer = 29;
            var firmwareVer = new[]
                                  {
                            new ParameterRawData(ParameterNames.FirmwareVer, RtdbDataConverter.ToRaw(firmwaveVer))
                              };

            defaultRtdb = _systemSettings.GetParameterRawData(_systemSettings.OpenUnitDefaultSettings(unit));

            var result = defaultRtdb.Concat(firmwareVer).Concat(frst);

            if (NMac.IsValid)
            {
                Pair<UInt32, UInt32> mac = NMac.GetValue();
                ParameterRawData[] nMac =
                                            {
                                   new ParameterRawData(ParameterNames.MacAddressLeft, RtdbDataConverter.ToRaw(mac.First)),
                                   new ParameterRawData(ParameterNames.MacAddressRight, RtdbDataConverter.ToRaw(mac.Second))
                                        };
                result = result.Concat(nMac);
            }

            uint dt = (uint)DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
            ParameterRawData[] dayli =
                                                 {
                                   new ParameterRawData(ParameterNames.DayHourTemperatureLeft, RtdbDataConverter.ToRaw(dt))
                                                 };

            result = result.Concat(dayli);


            return result.ToArray();
        }

        public Boolean DemandTempControllerEnable
        {
            get { return _demandTempControllerEnable; }
            set
            {
                if (_demandTempControllerEnable != value)
                {
                    _demandTempControllerEnable = value;
                    RaisePropertyChanged("DemandTempControllerEnable");
                    // The default minimum fan speed is loaded only when the controller is switched
                    // on. The fan setting event is raised on both on and off transitions, but not
                    // when the value is unchanged, nor when the unit has no default. A value read
                    // from the board does not come through here.
                    if (_demandTempControllerEnable)
                    {
                        // The default comes from the unit selected by systemBoardId.
                        // UInt32.MaxValue means the lookup failed, so the fan setting is left
                        // unchanged and no event is raised.
                        RawData rd = GetParameterRawData(ParameterNames.FanSpeedMinInDemand);
                        if (rd.RawValue == UInt32.MaxValue)
                        {
                            return;
                        }
                        _fanDemandSetting.UpdateValue(rd.RawValue);
                    }
                    OnFanSpeedMaxInDemandTempValue(_fanDemandSetting);
                }
            }
        }

        /// <summary>
        /// Looks up the first entry with the given name in the default settings of the unit for
        /// systemBoardId. Any exception, such as an unknown unit or a missing parameter, returns
        /// UInt32.MaxValue instead.
        /// </summary>
        private RawData GetParameterRawData(ParameterNames name)
        {
            try
            {
                var sysset = _systemSettings.OpenUnitDefaultSettings(_systemSettings.GetUnitSettings(systemBoardId));
                ParameterRawData struc = sysset.ToList().First(x => x.ParameterRawData.Name == name).ParameterRawData;
                return struc.Data;
            }
            catch (Exception)
            {
                RawData exeption = new RawData(UInt32.MaxValue);
                return exeption;
            }
        }

        /// <summary>
        /// Switching off sends 0 for both bypass temperatures. Switching on sends the unit
        /// defaults, or the customer setting for any default that is missing or zero. An exception
        /// while building these values sends nothing.
        /// </summary>
        public Boolean IsBypassEnabled
        {
            get { return _isBpEnabled; }
            set
            {
                if (_isBpEnabled != value)
                {
                    _isBpEnabled = value;
                    RaisePropertyChanged("IsBypassEnabled");
                    if (_isBpEnabled == false)
                    {
                        OnBypassTMaxSet(0, 0);
                    }
                    else
                    {
                        CustomerSettings cSettings = _systemSettings.CustomerSettings;
                        try
                        {
                            RawData defaultbp = GetParameterRawData(ParameterNames.BypassTmax);
                            RawData defaultbpsummer = GetParameterRawData(ParameterNames.BypassTmaxSummer);
                            // Example: a unit default lookup that fails returns UInt32.MaxValue,
                            // and a stored 0 is treated the same way, so the customer's
                            // prmBypassTmaxval is used instead.
                            if ((defaultbp.RawValue == UInt32.MaxValue) || (defaultbp.RawValue == 0))
                            {
                                defaultbp = new RawData(RtdbDataConverter.ToRaw(cSettings.prmBypassTmaxval).RawValue);
                            }
                            if ((defaultbpsummer.RawValue == UInt32.MaxValue) || (defaultbpsummer.RawValue == 0))
                            {
                                defaultbpsummer = new RawData(RtdbDataConverter.ToRaw(cSettings.prmBypassTmaxvalSummer).RawValue);
                            }

                            OnBypassTMaxSet(RtdbDataConverter.ToFloat(defaultbp), RtdbDataConverter.ToFloat(defaultbpsummer));
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
            }
        }

        #region Private Members

        /// <summary>
        /// Every subscription reads or writes fields shared with other handlers. For example, the
        /// NominalRpmSetMax handler reads the current firmware, SystemInfo and RpmSetMax values,
        /// and CheckBypass reads IsSummerWinterBypass from the firmware handler, so results depend
        /// on what the board has already reported.
        /// </summary>
        private void AttachHandlers(SystemIdRtdbDataHandler systemInfo, UIntRtdbDataHandler dateTime,
                                    StringRtdbDataHandler gBoardName, SystemNumberRtdbDataHandler gBoardSerNum,
                                    BusinessLogicStateRtdbDataHandler boardBlState, UIntRtdbDataHandler numOfWeekProgram,
                                    UIntRtdbDataHandler filterDefaultTime, SwitchAorBRtdbDataHandler switchAb,
                                    SystemComponentsRtdbDataHandler componets,
                                    ActiveComponetsRtdbDataHandler hac1ComponetsHandler,
                                    BoolRtdbDataHandler hygrostatSignal, UIntRtdbDataHandler filterRemTime,
                                    UIntRtdbDataHandler brdWorkTime, FloatRtdbDataHandler bypassTmax,
                                    UIntRtdbDataHandler explorationDateStapm,
                                    UIntRtdbDataHandler dayLightSavingTimeEnabled, UIntRtdbDataHandler initCalibrationFlowEx,
                                    UIntRtdbDataHandler weeklyCalibrationFlowEx, UIntRtdbDataHandler initCalibrationFlowSupl,
                                    UIntRtdbDataHandler weeklyCalibrationFlowSupl,
                                    UIntRtdbDataHandler NominalRpmSetMax,
                                    UIntRtdbDataHandler rpmSetMax, UIntRtdbDataHandler firmwareVer,
                                    FloatRtdbDataHandler bypassTmaxSummer, MacAddressRtdbDataHandler macAddress,
                                    BoolRtdbDataHandler demandTempControllerEnable, UIntRtdbDataHandler fanDemandSetting,
                                    UIntRtdbDataHandler brdWorkTimeUnsafe)
        {
            // A value read from the board is only shown: the setter would write the fan setting
            // back to the board.
            demandTempControllerEnable.Changed += () =>
            {
                _demandTempControllerEnable = demandTempControllerEnable.Value;
                RaisePropertyChanged("DemandTempControllerEnable");
            };
            // Board values only refresh the fan view model. No fan setting event is raised from
            // here.
            fanDemandSetting.Changed += () => { _fanDemandSetting.UpdateValue(fanDemandSetting.Value); };

            macAddress.Changed += () =>
            {
                // A reported MAC fills the editor and enables editing.
                NMac.SetValue(macAddress.Value);
                IsMACAdreesEditEnable = true;
            };

            systemInfo.Changed += () =>
            {
                // Component selections and the board choice are refreshed only when the raw word
                // changes. Everything after this block runs on every notification.
                if (_oldSystemInfoRawValue != systemInfo.Value)
                {
                    _oldSystemInfoRawValue = systemInfo.Value;
                    foreach (var boardComponentViewModel in BoardComponents)
                    {
                        // Servoflow is deselected in demo mode and for board id 4. Other entries
                        // take their bit from the SystemInfo word.
                        if ((DemoMode && boardComponentViewModel.BoardComponent == Models.BoardComponents.Servoflow) || (systemInfo.BoardSystems == 4 && boardComponentViewModel.BoardComponent == Models.BoardComponents.Servoflow))
                        {
                            boardComponentViewModel.IsSelected = false;
                            if (systemInfo.BoardSystems == 4)
                            {
                                _servoflowBrdComponent.ComponentVisibility = Visibility.Collapsed;
                            }
                            else
                            {
                                _servoflowBrdComponent.ComponentVisibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            boardComponentViewModel.IsSelected = systemInfo.CheckComponent(boardComponentViewModel.BoardComponent);
                        }
                    }

                    // Matching is by id. If several boards share an id, the last one wins, and
                    // each match also updates _oldBoardId.
                    foreach (var bs in _brds)
                    {
                        if (bs.BoardId == systemInfo.BoardSystems)
                        {
                            CurrentBoard = bs;
                            _oldBoardId = bs.BoardId;
                        }
                    }
                    // The fallback applies only while no board has been chosen. A report of 0xFF
                    // leaves CurrentBoard null, and the fallback does not touch _oldBoardId.
                    if (CurrentBoard == null && systemInfo.BoardSystems != 0xFF)
                    {
                        CurrentBoard = _brds[0];
                    }
                }
                systemBoardId = systemInfo.BoardSystems;

                // This branch runs only after the factory reset wizard's save armed _isFinish. The
                // reset counts as successful when the board id read back matches OldBoardID, which
                // was recorded when the factory reset data was built.
                if (_isFinish == true)
                {
                    Step4Enable = true;
                    _isFinish = false;
                    if (OldBoardID == CurrentBoard.BoardId)
                    {
                        Message = string.Format(Resources.UnitResetTo, CurrentBoard.BoardName);
                        // On success, the configured customer id is stored in the static
                        // CustomerID of SystemNumberRtdbDataHandler.
                        SystemNumberRtdbDataHandler.CustomerID = (UInt32)this._systemSettings.CustomerSettings.CustomerId;
                        FactoryResetIsSuccefuly = true;
                    }
                    else
                    {
                        Message = Resources.FailToReset;
                        FactoryResetIsSuccefuly = false;
                        // Forces the next unit type save to treat the selection as a board change
                        // and ask for confirmation.
                        this._oldBoardId = Int32.MaxValue;
                    }
                }
                if (systemInfo.BoardSystems == 0x4)
                {
                    _servoflowBrdComponent.ComponentVisibility = Visibility.Collapsed;
                }
                else
                {
                    _servoflowBrdComponent.ComponentVisibility = Visibility.Collapsed;
                }
            };

            dateTime.Changed += () =>
            {
                // Every board time report passes through the BoardDateTime setter, which
                // recomputes IsDataTimeSync before the check below.
                BoardDateTime = DateTimeConverter.UnixTimeStampToDateTime(dateTime.Value);

                //date time on pult and unit are not synclonized and modal windows have not been shown
                if (IsDataTimeSync == false)
                {
                    // Out-of-sync boards get the PC time pushed through DateTimeChanged on every
                    // such report. The message box appears only for the first one and never in
                    // demo mode.
                    OnSetNewDateTimeValue(DateTime.Now);
                    if (ShowMessage)
                    {
                        ShowMessage = false;
                        if (!DemoMode)
                        {
                            CustomMessageBox.Show(ResourcesUniq.Message_SynchronizationOfTheCurrentTimeInformation,
                                                  Resources.Main_RestartApplicationMessageTitle,
                                                  MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }

                if (_currentProgram != null)
                {
                    // Highlights the current program's slot for the board's weekday and hour.
                    _currentProgram.UpdateCurrentSelectionByTime(BoardDateTime.DayOfWeek,
                                                                 (Hours)(Byte)BoardDateTime.Hour);
                }
            };

            NominalRpmSetMax.Changed += () =>
                {
                    // Applies only below the firmware threshold and for board ids 9 and 10. If
                    // either speed value exceeds 2700, MaxSpeedChanged carries 2700 and an
                    // information box is shown.
                    if (firmwareVer.Value < 0x25F)
                    {
                        if (systemInfo.BoardSystems == 10 || systemInfo.BoardSystems == 9)
                        {
                            if (NominalRpmSetMax.Value > MaxSpeed || rpmSetMax.Value > MaxSpeed)
                            {
                                OnMaxSpeedChanged(MaxSpeed);
                                CustomMessageBox.Show(Resources.Message_Maximum_fan_speed,
                                                  Resources.Main_RestartApplicationMessageTitle,
                                                  MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                };

            gBoardName.Changed += () =>
                {
                    BoardName = gBoardName.Value;
                };

            // The mode view model gets the same state handler, while this lambda only tracks
            // whether the state is WeekProgram.
            SystemModeViewModel.SetDependency(boardBlState);
            boardBlState.Changed +=
                () => { IsWeekProgramState = boardBlState.Value == BoardBusinessLogicStates.WeekProgram; };

            numOfWeekProgram.Changed +=
                () =>
                {
                    // An unknown program number falls back to the first program. The field is
                    // assigned directly, so no WeekProgramChanged event is raised for a value read
                    // from the board.
                    _currentProgram = _programs.FirstOrDefault(p => (UInt32)p.Number == numOfWeekProgram.Value) ??
                                      _programs[0];
                    RaisePropertyChanged("CurrentProgram");
                };

            filterRemTime.Changed += () => { FilterTime = (Int32)filterRemTime.Value; };

            // Example: 180 days read from the board become a FilterPeriod of 6.0.
            filterDefaultTime.Changed += () => { FilterPeriod = filterDefaultTime.Value / (Double)FilterNumberOfDaysInMonth; };

            // Switch A follows the handler's Right bit and switch B its Left bit.
            switchAb.Changed += () =>
                {
                    foreach (var item in Components.OfType<SwitchComponentViewModel>())
                    {
                        if (item.Id == SwitchComponentViewModel.SwitchId.A)
                        {
                            item.IsSelected = switchAb.Right;
                        }
                        if (item.Id == SwitchComponentViewModel.SwitchId.B)
                        {
                            item.IsSelected = switchAb.Left;
                        }
                    }
                };

            componets.Changed += () =>
                {
                    foreach (var item in Components.OfType<BoardComponentViewModel>())
                    {
                        // Bypass and preheater selections come from the SystemInfo handler and the
                        // bypass temperatures, so this loop skips them.
                        if ((item.BoardComponent != Models.BoardComponents.Bypass) && (item.BoardComponent != Models.BoardComponents.IntPreheater))
                        {
                            if ((DemoMode && item.BoardComponent == Models.BoardComponents.Servoflow) || (systemInfo.BoardSystems == 4 && item.BoardComponent == Models.BoardComponents.Servoflow))
                            {
                                if (systemInfo.BoardSystems == 4)
                                {
                                    _servoflowBrdComponent.ComponentVisibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    _servoflowBrdComponent.ComponentVisibility = Visibility.Collapsed;
                                }
                                item.IsSelected = false;
                            }
                            else
                            {
                                item.IsSelected = componets.CheckComponent(item.BoardComponent);
                            }
                        }
                    }
                    // Hac1 takes its bit from this handler, outside the Components list.
                    _hac1BrdComponent.IsSelected = componets.CheckComponent(_hac1BrdComponent.BoardComponent);

                    // In demo mode or on board 4, IsServoflowComponentEnabled keeps its last
                    // value.
                    if (!DemoMode && systemInfo.BoardSystems != 0x4)
                    {
                        IsServoflowComponentEnabled = componets.CheckComponent(Models.BoardComponents.Servoflow);
                    }
                };

            hac1ComponetsHandler.Changed += () =>
                {
                    foreach (var item in Hac1Components.OfType<Hac1ComponentsViewModel>())
                    {
                        // The hygrostat entry is skipped here because the hygrostat signal handler
                        // below sets it.
                        if (item.Id != Models.Components.Hygrostat)
                        {
                            item.IsSelected = hac1ComponetsHandler.CheckComponent(item.Id);
                        }
                    }
                };

            hygrostatSignal.Changed += () =>
                {
                    foreach (var item in Hac1Components.OfType<Hac1ComponentsViewModel>())
                    {
                        if (item.Id == Models.Components.Hygrostat)
                        {
                            item.IsSelected = hygrostatSignal.Value;
                        }
                    }
                };

            // The board reports work time in hours.
            brdWorkTime.Changed += () => { BoardWorkTime = TimeSpan.FromHours(brdWorkTime.Value); };

            bypassTmax.Changed += () =>
            {
                this.CheckBypass(bypassTmax);
            };

            bypassTmaxSummer.Changed += () =>
            {
                this.CheckBypassSummer(bypassTmaxSummer);
            };

            // Goes through the BoardSerialNumber setter, so a malformed board value shows the same
            // error box as user input.
            gBoardSerNum.Changed += () => { BoardSerialNumber = gBoardSerNum.FormatedValue; };

            explorationDateStapm.Changed += () =>
                {
                    StartExploitationDate = DateTimeConverter.UnixTimeStampToDateTime(explorationDateStapm.Value);
                    // A timestamp of 0 marks the exploitation date as not set.
                    IsNotSetExploitationDate = (explorationDateStapm.Value == 0);
                    RaisePropertyChanged("IsNotSetExploitationDate");
                };

            dayLightSavingTimeEnabled.Changed += () =>
                {
                    // Only the value 1 enables daylight saving. Any other value disables it.
                    if (dayLightSavingTimeEnabled.Value == 1)
                    {
                        IsDayLightSavingTimeEnabled = true;
                        return;
                    }
                    IsDayLightSavingTimeEnabled = false;
                };

            initCalibrationFlowEx.Changed += () =>
                {
                    // Each calibration update raises RemainingRPMPercent, so the percentage is
                    // recomputed as counters arrive one by one.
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
            firmwareVer.Changed += () =>
                {
                    // Firmware at or above this version has separate summer and winter bypass
                    // temperatures, and CheckBypass then waits for both.
                    IsSummerWinterBypass = (firmwareVer.Value >= 0x260);
                };
        }

        /// <summary>
        /// These latches stay true once set, so after both temperatures have arrived, every later
        /// report recomputes the bypass state at once.
        /// </summary>
        private Boolean _bypassSummerUpdate;
        private Boolean _bypassUpdate;

        /// <summary>
        /// Marks the summer temperature as reported and recomputes the bypass state once the winter
        /// temperature has also arrived.
        /// </summary>
        private Boolean CheckBypassSummer(FloatRtdbDataHandler bypassTmaxSummer)
        {
            // Treats anything within 0.001 of zero as off. For example, 0.0005 is off and 0.01 is
            // on.
            this._isbypasssummerselect = Math.Abs(bypassTmaxSummer.Value - 0f) > 0.001;
            this._bypassSummerUpdate = true;
            if (this._bypassSummerUpdate && this._bypassUpdate)
            {
                this._bypassVm.IsSelected = this._isbypassselect & this._isbypasssummerselect;
                // The state read from the board is stored without the IsBypassEnabled setter, whose
                // bypass temperature events would write 0 or the defaults back to the board.
                this._isBpEnabled = this._isbypassselect & this._isbypasssummerselect;
                RaisePropertyChanged("IsBypassEnabled");
            }
            return this.IsBypassEnabled;
        }

        /// <summary>
        /// On firmware without a summer temperature, the summer side is forced to selected, so only
        /// the winter value decides. For example, Tmax 22 enables the bypass and 0 disables it.
        /// </summary>
        private Boolean CheckBypass(FloatRtdbDataHandler bypassTmax)
        {
            this._isbypassselect = Math.Abs(bypassTmax.Value - 0f) > 0.001;
            this._bypassUpdate = true;
            if (!this.IsSummerWinterBypass)
            {
                this._bypassSummerUpdate = true;
                this._isbypasssummerselect = true;
            }
            if (this._bypassSummerUpdate && this._bypassUpdate)
            {
                this._bypassVm.IsSelected = this._isbypassselect & this._isbypasssummerselect;
                this._isBpEnabled = this._isbypassselect & this._isbypasssummerselect;
                RaisePropertyChanged("IsBypassEnabled");
            }
            return this.IsBypassEnabled;
        }
        #endregion

        #region Event Invoker

        /// <summary>
        /// Each invoker copies the event to a local before the null check, so a handler removed in
        /// between is not called through a null reference.
        /// </summary>
        private void OnDateTimeChanged(UInt32 unixtime)
        {
            Action<UInt32> handler = DateTimeChanged;
            if (handler != null)
            {
                handler(unixtime);
            }
        }

        private void OnFanSpeedMaxInDemandTempChanged(FanStepViewModel value)
        {
            Action<FanStepViewModel> handler = FanSpeedMaxInDemandTempChanged;
            if (handler != null)
            {
                handler(value);
            }
        }

        /// <summary>
        /// Raises the winter temperature event first, then the summer one.
        /// </summary>
        private void OnBypassTMaxChanged(Single value, Single valueSummer)
        {
            Action<Single> handler = BypassTMaxChanged;
            if (handler != null)
            {
                handler(value);
            }
            Action<Single> handler1 = BypassSummerTMaxChanged;
            if (handler1 != null)
            {
                handler1(valueSummer);
            }
        }

        /// <summary>
        /// Clears the cached SystemInfo value and asks for every ParameterNames value, so the whole
        /// board state is read again.
        /// </summary>
        private void OnLoad()
        {
            ResetSystemType();
            var parameterNamesForReadDataFromRtdb = (ParameterNames[])Enum.GetValues(typeof(ParameterNames));
            RaiseLoadRequest(parameterNamesForReadDataFromRtdb);
        }

        private void OnMaxSpeedChanged(UInt32 maxspeed)
        {
            Action<UInt32> handler = MaxSpeedChanged;
            if (handler != null)
            {
                handler(maxspeed);
            }
        }

        private void OnModeChanged(BoardBusinessLogicStates newMode)
        {
            Action<BoardBusinessLogicStates> handler = ModeChanged;
            if (handler != null)
            {
                handler(newMode);
            }
        }

        private void OnResetFilterTimeCommand()
        {
            Action handler = ResetFilterTime;
            if (handler != null)
            {
                handler();
            }
        }

        private void OnRestartApp()
        {
            // Ends the WPF application through the current Application instance.
            Application.Current.Shutdown();

        }

        /// <summary>
        /// The order matters. The reset data is sent first, then every parameter is requested
        /// again, and then step 3 shows the wait message. OnLoad clears the cached SystemInfo value
        /// so the read-back is processed even if the raw value is unchanged. Only this save arms
        /// the completion check.
        /// </summary>
        private void OnSave()
        {
            var d = GetRtdbDataFactoryReset();
            if (d != null)
            {
                OnSaveRequest(d);
            }
            OnLoad();
            OnStep3();
            TimerCallback tc = ReadCalibrationFromDevice;
            // The first tick comes after 50 ms on a thread pool thread. The 2000 ms period is not
            // reached, because the callback disposes the timer.
            _timer = new Timer(tc, null, 50, 2000);
        }

        private void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            Action<IEnumerable<ParameterRawData>> handler = SaveRequest;
            if (handler != null)
            {
                handler(prmRawData);
            }
        }

        /// <summary>
        /// Converts PC local time into the selected zone before taking the Unix timestamp. For
        /// example, 12:00 at UTC+1 with a UTC+3 zone selected is sent as 14:00.
        /// </summary>
        private void OnSetNewDateTimeValue(DateTime dt)
        {
            DateTime localtime = TimeZoneInfo.ConvertTime(dt, TimeZoneInfo.Local, _currentTimeZone);
            OnDateTimeChanged((UInt32)DateTimeConverter.ConvertToUnixTimestamp(localtime));
        }

        private void OnFanSpeedMaxInDemandTempValue(FanStepViewModel value)
        {
            OnFanSpeedMaxInDemandTempChanged(value);
        }

        private void OnBypassTMaxSet(Single value, Single valueSummer)
        {
            OnBypassTMaxChanged(value, valueSummer);
        }

        private void OnStep2()
        {
            // Moves the wizard from its first page to the second. Step 4 is left unchanged.
            IsStep1 = false;
            IsStep2 = true;
            IsStep3 = false;
        }

        private void OnStep3()
        {
            // Shows the waiting text and disables step 4 until the SystemInfo handler reports the
            // reset result.
            Message = "Please wait";
            Step4Enable = false;
            IsStep1 = false;
            IsStep2 = false;
            IsStep3 = true;
        }

        private void OnStep4()
        {
            // Raises UpdateChanged with true when the user continues from the wizard's last step.
            UpdateChanged(true);
        }

        private void OnWeekProgramChanged()
        {
            Action<WeekProgramNumbers> handler = WeekProgramChanged;
            if (handler != null)
            {
                // Sends only the program number. Listeners get no reference to the view model.
                handler(_currentProgram.Number);
            }
        }

        private void RaiseBoardTypeChanged(BoardSystem bs)
        {
            Action<BoardSystem> handler = BoardTypeChanged;
            if (handler != null)
            {
                handler(bs);
            }
        }

        private void RaiseExploitationDateTimeReset()
        {
            Action handler = ExploitationDateTimeReset;
            if (handler != null)
            {
                handler();
            }
        }

        private void RaiseLoadRequest(IEnumerable<ParameterNames> parameterNamesForReadDataFromRtdb)
        {
            Action<IEnumerable<ParameterNames>> handler = LoadRequest;
            if (handler != null)
            {
                handler(parameterNamesForReadDataFromRtdb);
            }
        }

        private void ReadCalibrationFromDevice(object data)
        {
            // The timer is disposed on its first tick so this runs once per wizard save. _isFinish
            // makes the next SystemInfo notification finish the guided reset.
            _timer.Dispose();
            Message = "Please wait";
            _isFinish = true;
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Lets the policeman turn exploitation date reset editing on and off. IsFree reads and
        /// writes IsResetDateTimeExpEnable, Arrest clears it and Release sets it, while IsBusy is a
        /// plain flag.
        /// </summary>
        private sealed class ResetDateTimeExplosionFunctionCitizen : ICitizen
        {
            private readonly BoardInfoViewModal _target;
            internal ResetDateTimeExplosionFunctionCitizen(BoardInfoViewModal target)
            {
                _target = target;
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }
            public void Arrest() { IsFree = false; }
            public void Release() { IsFree = true; }
            public bool IsFree
            {
                get { return _target.IsResetDateTimeExpEnable; }
                private set { _target.IsResetDateTimeExpEnable = value; }
            }
            public bool IsBusy { get; set; }
            public CitizenId Id
            {
                get { return CitizenId.ResetDateTimeExpFunction; }
            }
        }

        /// <summary>
        /// Works the same way for serial number editing through IsSerialNumberEditEnable.
        /// </summary>
        private sealed class SerialNumberFunctionCitizen : ICitizen
        {
            private readonly BoardInfoViewModal _target;
            internal SerialNumberFunctionCitizen(BoardInfoViewModal target)
            {
                _target = target;
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }
            public void Arrest() { IsFree = false; }
            public void Release() { IsFree = true; }
            public bool IsFree
            {
                get { return _target.IsSerialNumberEditEnable; }
                private set { _target.IsSerialNumberEditEnable = value; }
            }
            public bool IsBusy { get; set; }
            public CitizenId Id
            {
                get { return CitizenId.EditSerialNumberFunction; }
            }
        }

        #endregion

        /// <summary>
        /// Sends the current PC time in the selected zone, the same as DateTimeCommand.
        /// </summary>
        private void gv() { this.OnSetNewDateTimeValue(DateTime.Now); }
    }
}
