/*
 * Checks that values the board changes reach the view models that watch DataManager: the main
 * tab's mode, the fire damper test's button, the preheater limit, the manual calibration warning
 * and live monitoring's T1. Each test joins its view model to the session's DataManager and then
 * calls Start. Values set on the board after Start arrive only through the poll.
 */
namespace Configurator.Tests.Model
{
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Unity;
using Valbetra.Dornezo.Configurator;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  // Values the board changes after the session's first full read, through the communicator and
  // DataManager as GeneralController joins them.
  public class LiveValuesTests : IDisposable
  {
    readonly BoardSession _session = new BoardSession();

    public LiveValuesTests()
    {
      // Registers an IPoliceman only when the shared container has none yet, so repeated test
      // instances share one.
      if (!InstanceManager.Container.IsRegistered<IPoliceman>())
      {
        InstanceManager.Container.RegisterInstance<IPoliceman>(new Policeman());
      }
      // The board holds every parameter.
      foreach (ParameterNames name in Enum.GetValues(typeof(ParameterNames)))
      {
        // With every parameter at 0, each item of the full read in Start succeeds, and tests set
        // only the values they check.
        _session.Set(name, 0u.ToRaw());
      }
    }

    public void Dispose()
    {
      _session.Dispose();
    }

    // As GeneralController.Init ends: its own poll list (SubscribeToPoll, private; it uses only the
    // communicator, so the controller is taken without its constructor), a full read, DoWork.
    // Returns once the full read has reached the database.
    void Start()
    {
      // The controller is made without a constructor and given only the session's communicator in
      // _boardCmn before SubscribeToPoll runs. A renamed field or method breaks this reflection
      // only at run time.
      var controller = FormatterServices.GetUninitializedObject(typeof(GeneralController));
      typeof(GeneralController).GetField("_boardCmn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, _session.Communicator);
      typeof(GeneralController).GetMethod("SubscribeToPoll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);
      var all = (ParameterNames[])Enum.GetValues(typeof(ParameterNames));
      var fullRead = false;
      // A full read is recognised by an array as long as the parameter list. Shorter poll arrays
      // leave the flag as it is, and |= keeps it true once set.
      _session.Communicator.ParamsDataReaded += data => fullRead |= data.Length == all.Length;
      _session.Communicator.ParamsOnceRead(all);
      _session.Communicator.DoWork();
      BoardSession.WaitFor(() => fullRead);
    }

    [Fact]
    public void TheMainTabShowsAModeTheBoardTakesLater()
    {
      var diagram = new DiagramViewModel();
      diagram.SetDepending(_session.DataManager);
      _session.Set(ParameterNames.UnitMode, ((uint)UnitModes.Manual).ToRaw());
      // UnitMode is Manual before Start, so the full read alone must show manual.
      Start();
      Assert.True(diagram.IsProgramManual);

      // Changed after Start, Auto reaches the diagram only through the poll, and the wait needs
      // both flags to change.
      _session.Set(ParameterNames.UnitMode, ((uint)UnitModes.Auto).ToRaw());

      BoardSession.WaitFor(() => diagram.IsProgramAuto && !diagram.IsProgramManual);
    }

    [Fact]
    public void ASecondPressOfTheFireDamperTestStopsTheTestTheBoardRuns()
    {
      var test = new FireDamperTestViewModel();
      test.SetDepending(_session.DataManager);
      ParameterRawData sent = null;
      // Keeps the single item the view model sends when it sets a test type.
      test.SetTestType += prd => sent = prd.Single();
      Start();

      // Once the board's test type 1 shows in StateFPCTest, the press is expected to send 0 rather
      // than start another test.
      _session.Set(ParameterNames.FpcTestType, 1u.ToRaw());
      BoardSession.WaitFor(() => test.StateFPCTest == 1);
      test.StartTestCommand.Execute(null);

      Assert.Equal(0u, sent.Data.RawValue);
    }

    [Fact]
    public void PreheaterTestIsDisabledWithAWarningWhenT1IsAboveTheUnitsLimit()
    {
      // Settings with a unit limit of 25. With T1 at 30 the test must be disabled, and the warning
      // must name the limit.
      InstanceManager.Container.RegisterInstance<ISystemSettings>(new ViewModels.SettingsPagesTests.Settings { Unit = new UnitSettings { PreheaterLimit = 25 } });
      var test = new PreheatTestViewModel();
      test.SetDepending(_session.DataManager);
      _session.Set(ParameterNames.RamIdxT1, 30f.ToRaw());
      Start();

      Assert.False(test.EnablePreheaterTest);
      Assert.Equal("The test is disabled above 25 °C.", test.WarningMessagePreheaterTest);
    }

    [Fact]
    public void ManualCalibrationWarnsWhenTheBoardsSystemHasNoUnitSettings()
    {
      InstanceManager.Container.RegisterInstance<ISystemSettings>(new ViewModels.SettingsPagesTests.Settings { Unit = null });
      var calibration = new ManualCalibrationViewModel();
      calibration.SetDepending(_session.DataManager);
      // SystemID is 7u << 24, which puts 7 in its top byte. With Unit null there are no unit
      // settings for it, and the warning is expected after the full read.
      _session.Set(ParameterNames.SystemID, (7u << 24).ToRaw());
      Start();

      BoardSession.WaitFor(() => calibration.InformationMessage == Resources.ManualCalib_WarningMessage);
    }

    [Fact]
    public void LiveMonitoringCarriesTheBoardsT1()
    {
      _session.Set(ParameterNames.RamIdxT1, 21.5f.ToRaw());
      HistoryLogEntry entry = null;
      _session.Communicator.SealReaded += e => entry = e;

      // Monitoring is started before DoWork, and its first record must carry the T1 set on the
      // board.
      _session.Communicator.StartMonitoring();
      _session.Communicator.DoWork();

      BoardSession.WaitFor(() => entry != null);
      Assert.Equal(21.5f, entry.RamIdxT1.Value);
    }
  }
}
