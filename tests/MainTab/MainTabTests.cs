namespace Configurator.Tests.MainTab
{
using System;
using System.Linq;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Xunit;

  public class MainTabTests
  {
    [Fact]
    public void FanClickInManualModeStepsUpFromTheShownSpeed()
    {
      // Registers an IPoliceman in the shared container only when none is there yet, so every test
      // in the run shares one.
      if (!InstanceManager.Container.IsRegistered<IPoliceman>())
      {
        InstanceManager.Container.RegisterInstance<IPoliceman>(new Policeman());
      }
      using (var session = new BoardSession())
      {
        // Joined as GeneralController.Init joins the diagram before the first read.
        var diagram = new DiagramViewModel();
        diagram.SetDepending(session.DataManager);
        diagram.SaveRequest += prd => session.Communicator.ParamsWrite(prd);
        // The board starts at fan speed 3 in manual mode with ProgramCaller 0, so a later 4 can
        // only come from the click.
        session.Set(ParameterNames.FanSpeed, 3u.ToRaw());
        session.Set(ParameterNames.IDxUnitMode, ((uint)UnitModes.Manual).ToRaw());
        session.Set(ParameterNames.ProgramCaller, 0u.ToRaw());
        // The wait below holds until both values have passed through the database into the
        // diagram.
        session.Communicator.ParamsOnceRead(ParameterNames.FanSpeed, ParameterNames.IDxUnitMode);
        session.Communicator.DoWork();
        BoardSession.WaitFor(() => diagram.FanValue == 3 && diagram.IsProgramManual);

        diagram.UpFanValue();

        // One step up from the shown 3 must write 4 into ProgramCaller, through SaveRequest and
        // ParamsWrite.
        BoardSession.WaitFor(() => session.Get(ParameterNames.ProgramCaller) == 4);
      }
    }

    [Fact]
    public void TheCurrentHourOfTheWeekProgramStaysMarkedWhenTheBoardsTimeIsReadAgain()
    {
      // BoardInfoViewModal marks the board's hour on every read of its date and time.
      var program = DayProgramCollection.CreateEmpty();
      var week = new WeekProgramViewModel(WeekProgramNumbers.P1, "P1");
      week.Update(program[DayOfWeek.Monday], program[DayOfWeek.Saturday]);

      // Called twice with the same day and hour, as two reads of the board's time would. H7 must
      // still be marked after the second call.
      week.UpdateCurrentSelectionByTime(DayOfWeek.Monday, Hours.H7);
      week.UpdateCurrentSelectionByTime(DayOfWeek.Monday, Hours.H7);

      Assert.True(week.Workday.HourProgram.Single(h => h.HourKind == Hours.H7).IsCurrent);
    }
  }
}
