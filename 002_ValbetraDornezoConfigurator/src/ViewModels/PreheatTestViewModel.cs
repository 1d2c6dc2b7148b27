/*
 * Runs the preheater test tab by turning device parameter changes into display state and turning
 * button commands into parameter writes. SetDepending attaches handlers to DataManager values, and
 * nothing updates until it has been called. The handlers format the duty cycle and supply
 * temperature, track the lowest and highest T2 seen while a test runs, and turn the remaining test
 * time into a progress value. The Zero, Max and End commands build raw parameter lists and raise
 * SetTestType; whoever subscribes to that event does the actual write. The testpreheatstarted flag
 * records whether this view holds the busy lock from IPoliceman. Both the commands and the timeout
 * handler read and change that flag, and they take or release the lock accordingly.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Input;
  using Core;
  using GalaSoft.MvvmLight.Command;
  using Unity;
  using Models;
  using Policy;
  using Rtdb;
  using Rtdb.Models;

  /// <summary>
  /// Through GetDependending, this view declares prmPreheaterTestType as the parameter it depends
  /// on. GetRtdbData contributes no data of its own.
  /// </summary>
  public class PreheatTestViewModel : TestPartViewModel, 
    IRtdbDependent,
    IRtdbUpdates
  {
    /// <summary>
    /// In .NET custom numeric formats, "0" rounds to a whole number. In PercentFormat, the "%"
    /// multiplies the value by 100 and appends the culture's percent sign. For example, a duty
    /// cycle of 57 is divided by 100.0 to give 0.57, which is then shown as "57 %".
    /// </summary>
    private const string DegreeFormat = "0° C";
    private const string PercentFormat = "0 %";
    private bool _isEndTestEnable;
    private bool _isMaxPower;
    private bool _isMinPower;
    private bool _isPreheaterEnable;
    private bool _isTestPreparing;
    private string _preheaterState;
    private string _preheaterSupply;
    private string _preheaterMaxSupply;
    private string _preheaterMinSupply;
    private uint _preheaterTestProgress;
    private uint _preheaterTestProgressMax;
    private Roles _roles;
    private ISystemSettings systemSettings;

    /// <summary>
    /// These start at the opposite extremes so that the first T2 sample of a test replaces both the
    /// minimum and the maximum.
    /// </summary>
    private float _fpreheaterMaxSupply = float.MinValue;
    private float _fpreheaterMinSupply = float.MaxValue;
    /// <summary>
    /// Compared with the raw FirmwareVer value in the firmware handler of SetDepending.
    /// </summary>
    public readonly uint Version321 = 789; // 3.2.1

    /// <summary>
    /// Setting the role raises a DisableTest notification but does not recompute DisableTest. Its
    /// value is only recalculated when FirmwareVer changes.
    /// </summary>
    public Roles Role
    {
      get => _roles;
      set
      {
        _roles = value;
        RaisePropertyChanged(nameof(Role));
        RaisePropertyChanged(nameof(DisableTest));
      }
    }

    private bool _disableTest;

    /// <summary>
    /// Notifies bindings only when the value actually changes.
    /// </summary>
    public bool DisableTest
    {
      get => _disableTest;
      set
      {
        if (_disableTest != value)
        {
          _disableTest = value;
          RaisePropertyChanged(nameof(DisableTest));
        }
      }
    }

    /// <summary>
    /// Each call adds another set of handlers, and every handler keeps a reference to the
    /// dataManager it was given. Call it once per DataManager.
    /// </summary>
    public void SetDepending(DataManager dataManager)
    {
      // Goes through the Termo1 setter, which re-runs the preheater limit check.
      dataManager.T1.Changed += () =>
                                {
                                  Termo1 = dataManager.T1.Value;
                                };
      // Turns the remaining test time into progress. PreheaterProgressMax is held at 300, and
      // progress is 300 minus the remaining value. For example, 120 remaining gives a progress of
      // 180. A remaining value of 0 gives a progress of 0.
      dataManager.PreheaterTestTimeout.Changed += () =>
                                                  {

                                                    // This branch is taken when the maximum is still
                                                    // below the remaining time, as with the initial 0,
                                                    // or when it holds the uint.MaxValue marker left by
                                                    // a finished cycle. It restores 300 but leaves the
                                                    // progress unchanged.
                                                    if (PreheaterProgressMax < dataManager.PreheaterTestTimeout.Value
                                                        || PreheaterProgressMax == uint.MaxValue)
                                                    {
                                                      PreheaterProgressMax = 300; // 5 min

                                                    }
                                                    else if (dataManager.PreheaterTestTimeout.Value < 300) // 5 min
                                                    {
                                                      // The countdown has reached 0 during a test this
                                                      // view started, so the view releases the busy lock.
                                                      if (dataManager.PreheaterTestTimeout.Value == 0
                                                          && PreheaterTestProgress != 0
                                                          && testpreheatstarted)
                                                      {
                                                        var poliseman = InstanceManager.Container.Resolve<IPoliceman>();
                                                        poliseman.SetBusy(true, null);
                                                        testpreheatstarted = false;
                                                      }
                                                      // A remaining value of 0 maps to a progress of 0
                                                      // rather than 300, so the End Test button is
                                                      // disabled again.
                                                      PreheaterTestProgress = dataManager.PreheaterTestTimeout.Value == 0
                                                                                ? 0
                                                                                : PreheaterProgressMax -
                                                                                  dataManager.PreheaterTestTimeout
                                                                                    .Value;
                                                    }
                                                    else
                                                    {
                                                      // Reached when the remaining value is 300 or more
                                                      // but not above the maximum.
                                                      PreheaterTestProgress = 0;
                                                    }

                                                    // Progress equals the maximum, for example 0 and 0
                                                    // before the first real countdown. Progress is then
                                                    // cleared and the maximum is set to uint.MaxValue,
                                                    // so the next update takes the first branch and
                                                    // restores 300.
                                                    if (PreheaterTestProgress == PreheaterProgressMax)
                                                    {
                                                      PreheaterTestProgress = 0;
                                                      PreheaterProgressMax = uint.MaxValue;
                                                      if (testpreheatstarted)
                                                      {
                                                        var poliseman = InstanceManager.Container.Resolve<IPoliceman>();
                                                        poliseman.SetBusy(true, null);
                                                        testpreheatstarted = false;
                                                      }
                                                    }
                                                    // The End Test button is enabled only while progress
                                                    // is nonzero.
                                                    IsEndTestEnable = PreheaterTestProgress != 0;

                                                    // A running countdown that this view has not marked
                                                    // as started takes the same busy lock as the Zero
                                                    // and Max commands, and marks the test as started.
                                                    if (IsEndTestEnable && !testpreheatstarted)
                                                    {
                                                      var poliseman = InstanceManager.Container.Resolve<IPoliceman>();
                                                      poliseman.SetBusy(false, CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestPreheat, CitizenId.TabDataBase);
                                                      testpreheatstarted = true;
                                                    }
                                                    // Preparation is shown only while the remaining
                                                    // value is above 300 and SwitchAB is in PositionB.
                                                    IsTestPreparing = (dataManager.PreheaterTestTimeout.Value > 300
                                                                   && dataManager.SwitchAB.Value == SwicthAorBState.PositionB);
                                                  };
      // Duty cycle 0 selects the minimum-power indication and 100 selects the maximum-power
      // indication. Any value in between leaves both flags as they were.
      dataManager.PreheaterDutyCycle.Changed += () =>
                                                {
                                                  PreheaterState = (dataManager.PreheaterDutyCycle.Value / 100.0).ToString(PercentFormat);
                                                  if (dataManager.PreheaterDutyCycle.Value == 0)
                                                  {
                                                    IsMaxPower = false;
                                                    IsMinPower = true;
                                                  }

                                                  if (dataManager.PreheaterDutyCycle.Value == 100)
                                                  {
                                                    IsMaxPower = true;
                                                    IsMinPower = false;
                                                  }
                                                };
      // The current T2 value is always displayed. The minimum and maximum are only updated while
      // startTest is set, that is, between a Zero or Max command and End.
      dataManager.T2.Changed += () =>
                                {
                                  PreheaterSupply = dataManager.T2.Value.ToString(DegreeFormat);
                                  if (startTest)
                                  {
                                    if (dataManager.T2.Value > _fpreheaterMaxSupply)
                                    {
                                      _fpreheaterMaxSupply = dataManager.T2.Value;
                                      PreheaterMaxSupply = _fpreheaterMaxSupply.ToString(DegreeFormat);
                                    }

                                    if (dataManager.T2.Value < _fpreheaterMinSupply)
                                    {
                                      _fpreheaterMinSupply = dataManager.T2.Value;
                                      PreheaterMinSupply = _fpreheaterMinSupply.ToString(DegreeFormat);
                                    }
                                  }
                                };

      // Only ZeroPower and MaxPower change the power flags. EndTest, and any raw value that
      // matches no member, leaves them as they are.
      dataManager.PreheaterTestType.Changed += () =>
                                               {
                                                 PreheaterTestType type =
                                                   (PreheaterTestType)((int)dataManager.PreheaterTestType
                                                     .Value);
                                                 switch (type)
                                                 {
                                                   case PreheaterTestType.ZeroPower:
                                                     IsMaxPower = false;
                                                     IsMinPower = true;
                                                     break;
                                                   case PreheaterTestType.MaxPower:
                                                     IsMaxPower = true;
                                                     IsMinPower = false;
                                                     break;
                                                 }
                                               };
      // The preheater controls are enabled only if the board reports the IntPreheater component.
      dataManager.Components.Changed += () =>
                                        {
                                          IsPreheaterEnable = dataManager.Components.CheckComponent(BoardComponents.IntPreheater);
                                        };

      // For Admin the value is always true. For other roles it is true when the firmware value is
      // at least Version321.
      dataManager.FirmwareVer.Changed += () =>
                                         {
                                           FirmwareVersion = dataManager.FirmwareVer.Value;
                                           DisableTest = Role == Roles.Admin ? true : (dataManager.FirmwareVer.Value >= Version321);
                                         };
    }

    /// <summary>
    /// Shows "-" until the next T2 sample. It restores the extreme starting values so that the
    /// first sample after a reset sets both the minimum and the maximum.
    /// </summary>
    private void ResetPreheaterMinMax()
    {
      PreheaterMaxSupply = "-";
      PreheaterMinSupply = "-";
      _fpreheaterMaxSupply = float.MinValue;
      _fpreheaterMinSupply = float.MaxValue;
    }

    /// <summary>
    /// Registers under TestPreheat with reset allowed. The commands are wired here. ISystemSettings
    /// must be resolved before any T1 change calls BlockPreheaterTest.
    /// </summary>
    public PreheatTestViewModel() : 
      base(
        CitizenId.TestPreheat, 
        ResetSettingsAvailable.Allowed)
    {
      ZeroPreheaterCommand = new RelayCommand(OnPreheaterZeroCommand);
      MaxPreheaterCommand = new RelayCommand(OnPreheaterMaxCommand);
      EndPreheaterTestCommand = new RelayCommand(OnPreheaterEndCommand);
      ResetPreheaterMinMax();

      systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
    }

    public ICommand EndPreheaterTestCommand { get; }

    /// <summary>
    /// This setter, like the other simple properties below, raises PropertyChanged on every
    /// assignment, even when the value is unchanged.
    /// </summary>
    public bool IsEndTestEnable
    {
      get => _isEndTestEnable;
      set
      {
        _isEndTestEnable = value;
        RaisePropertyChanged(nameof(IsEndTestEnable));
      }
    }

    public bool IsMaxPower
    {
      get => _isMaxPower;
      set
      {
        _isMaxPower = value;
        RaisePropertyChanged(nameof(IsMaxPower));
      }
    }

    public bool IsMinPower
    {
      get => _isMinPower;
      set
      {
        _isMinPower = value;
        RaisePropertyChanged(nameof(IsMinPower));
      }
    }

    public bool IsPreheaterEnable
    {
      get => _isPreheaterEnable;
      set
      {
        _isPreheaterEnable = value;
        RaisePropertyChanged(nameof(IsPreheaterEnable));
      }
    }

    public bool IsTestPreparing
    {
      get => _isTestPreparing;
      set
      {
        _isTestPreparing = value;
        RaisePropertyChanged(nameof(IsTestPreparing));
      }
    }

    public ICommand MaxPreheaterCommand { get; }

    public ICommand ZeroPreheaterCommand { get; }

    public string PreheaterState
    {
      get => _preheaterState;
      set
      {
        _preheaterState = value;
        RaisePropertyChanged(nameof(PreheaterState));
      }
    }

    public string PreheaterSupply
    {
      get => _preheaterSupply;
      set
      {
        _preheaterSupply = value;
        RaisePropertyChanged(nameof(PreheaterSupply));
      }
    }

    public string PreheaterMaxSupply
    {
      get => _preheaterMaxSupply;
      set
      {
        _preheaterMaxSupply = value;
        RaisePropertyChanged(nameof(PreheaterMaxSupply));
      }
    }

    public string PreheaterMinSupply
    {
      get => _preheaterMinSupply;
      set
      {
        _preheaterMinSupply = value;
        RaisePropertyChanged(nameof(PreheaterMinSupply));
      }
    }

    /// <summary>
    /// Holds 300 while a countdown runs and uint.MaxValue after a cycle completes. Its starting
    /// value is 0.
    /// </summary>
    public uint PreheaterProgressMax
    {
      get => _preheaterTestProgressMax;
      set
      {
        _preheaterTestProgressMax = value;
        RaisePropertyChanged(nameof(PreheaterProgressMax));
      }
    }

    public uint PreheaterTestProgress
    {
      get => _preheaterTestProgress;
      set
      {
        _preheaterTestProgress = value;
        RaisePropertyChanged(nameof(PreheaterTestProgress));
      }
    }

    private float _termo1;

    /// <summary>
    /// The limit check runs only when the temperature actually changes.
    /// </summary>
    public float Termo1
    {
      get
      {
        return _termo1;
      }
      private set
      {
        if (_termo1 != value)
        {
          _termo1 = value;
          BlockPreheaterTest();
        }
      }
    }

    /// <summary>
    /// Reads PreheaterLimit for the current unit on every call. A limit of -1 skips the check and
    /// leaves the enable flag and warning as they are. Otherwise the comparison is strict. With a
    /// limit of 5, a T1 of 6.2 disables the test and fills the warning with "5", while a T1of
    /// exactly 5 enables it and clears the warning.
    /// </summary>
    private void BlockPreheaterTest()
    {
      UnitSettings settings = systemSettings.GetUnitSettings(systemSettings.CurrentUnit);
      _preheaterLimit = settings.PreheaterLimit;
      if (_preheaterLimit != -1)
      {
        if (Termo1 > _preheaterLimit)
        {
          EnablePreheaterTest = false;
          WarningMessagePreheaterTest = String.Format(Properties.Resources.PreheaterTest_TestDisabled, this._preheaterLimit.ToString());
        }
        else
        {
          WarningMessagePreheaterTest = "";
          EnablePreheaterTest = true;
        }
      }

    }

    /// <summary>
    /// Starts at -1 and is overwritten from the unit settings on every check.
    /// </summary>
    private int _preheaterLimit = -1;

    private bool _enablePreheaterTest = true;
    public bool EnablePreheaterTest
    {
      get 
      {
        return _enablePreheaterTest;
      }
      set
      {
        _enablePreheaterTest = value;
        RaisePropertyChanged(nameof(EnablePreheaterTest));
      }
    }

    private string _warningMessagePreheaterTest = "";

    public string WarningMessagePreheaterTest 
    {
      get
      { 
        return _warningMessagePreheaterTest;
      }
      set 
      {
        _warningMessagePreheaterTest = value;
        RaisePropertyChanged(nameof(WarningMessagePreheaterTest));
      }
    }
    /// <summary>
    /// Declared again here, so it hides TestPartViewModel.FirmwareVersion. The firmware handler
    /// sets this property. Code that holds the object as a TestPartViewModel reads the base
    /// property instead.
    /// </summary>
    public uint FirmwareVersion { get; set; }
 
    public IEnumerable<ParameterNames> GetDependending()
    {
      return new List<ParameterNames> { ParameterNames.prmPreheaterTestType };
    }

    /// <summary>
    /// Returns null rather than an empty sequence, so callers must check for null.
    /// </summary>
    public IEnumerable<ParameterRawData> GetRtdbData()
    {
      return null;
    }

    /// <summary>
    /// These numeric values are what gets written to prmPreheaterTestType, after conversion to
    /// uint.
    /// </summary>
    private enum PreheaterTestType : int
    {
      EndTest = 0x0,
      ZeroPower = 1,
      MaxPower = 101
    }

    /// <summary>
    /// If no handler is attached, the commands still change local state and the busy lock but write
    /// nothing.
    /// </summary>
    public event Action<IEnumerable<ParameterRawData>> SetTestType;

    /// <summary>
    /// Writes EndTest and a manual duty cycle of 0, and releases the busy lock if this view took
    /// it. Clearing startTest stops the minimum and maximum tracking.
    /// </summary>
    private void OnPreheaterEndCommand()
    {
      IEnumerable<ParameterRawData> parameterRawDatas = new[]
                                                        {
                                                          new ParameterRawData(
                                                            ParameterNames.prmPreheaterTestType,
                                                            RtdbDataConverter.ToRaw((uint)PreheaterTestType.EndTest)),
                                                          new ParameterRawData(
                                                            ParameterNames.ramPreheaterDutyCycleManualControl,
                                                            RtdbDataConverter.ToRaw(0u))
                                                        };

      OnSetTestTypeRequest(parameterRawDatas);
      if (testpreheatstarted)
      {
        System.Threading.Tasks.Task.Delay(1000);
        var poliseman = InstanceManager.Container.Resolve<IPoliceman>();
        poliseman.SetBusy(true, null);
      }
      startTest = false;
    }

    /// <summary>
    /// testpreheatstarted means this view currently holds the busy lock. startTest means T2 minimum
    /// and maximum tracking is active.
    /// </summary>
    private bool testpreheatstarted;
    private bool startTest;

    /// <summary>
    /// Locks the other tabs before writing MaxPower. Unlike the Zero and End commands, it writes no
    /// manual duty cycle. The minimum and maximum are reset before tracking is switched on, so the
    /// first sample in the new test sets both.
    /// </summary>
    private void OnPreheaterMaxCommand()
    {
      var poliseman = InstanceManager.Container.Resolve<IPoliceman>();
      poliseman.SetBusy(false, CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestPreheat, CitizenId.TabDataBase);
      testpreheatstarted = true;
      IEnumerable<ParameterRawData> parameterRawDatas = new[]
                                                        {
                                                          new ParameterRawData(
                                                            ParameterNames.prmPreheaterTestType,
                                                            RtdbDataConverter.ToRaw((uint)PreheaterTestType.MaxPower))
                                                        };
      OnSetTestTypeRequest(parameterRawDatas);
      ResetPreheaterMinMax();
      startTest = true;
    }

    /// <summary>
    /// Does the same as the Max command, but writes ZeroPower together with a manual duty cycle of
    /// 0.
    /// </summary>
    private void OnPreheaterZeroCommand()
    {
      var poliseman = InstanceManager.Container.Resolve<IPoliceman>();
      poliseman.SetBusy(false, CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestPreheat, CitizenId.TabDataBase);
      testpreheatstarted = true;
      IEnumerable<ParameterRawData> parameterRawDatas = new[]
                                                        {
                                                          new ParameterRawData(
                                                            ParameterNames.prmPreheaterTestType,
                                                            RtdbDataConverter.ToRaw((uint)PreheaterTestType.ZeroPower)),
                                                          new ParameterRawData(
                                                            ParameterNames.ramPreheaterDutyCycleManualControl,
                                                            RtdbDataConverter.ToRaw(0u))
                                                        };
      OnSetTestTypeRequest(parameterRawDatas);
      ResetPreheaterMinMax();
      startTest = true;
    }

    private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
    {
      SetTestType?.Invoke(prmRawData);
    }
  }
}
