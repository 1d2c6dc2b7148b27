namespace Configurator.Tests.ViewModels
{
using System;
using System.Collections.Generic;
using System.Linq;
using Valbetra.Dornezo;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  // Settings pages saved to the board stand-in and read back, as SettingsViewModel.OnSave and
  // OnLoad do: the page's GetRtdbData goes to ParamsWrite, then every parameter is read once.
  public class SettingsRoundTripTests : IDisposable
  {
    static readonly ParameterNames[] AllNames = (ParameterNames[])Enum.GetValues(typeof(ParameterNames));

    readonly BoardSession _session = new BoardSession();

    public SettingsRoundTripTests()
    {
      // What the pages resolve from the container, with its setpoint table (VOC Low 1500-1700,
      // High 500-700; CO2 High 600-800).
      new SettingsPagesTests();
      _session.Communicator.DoWork();
    }

    public void Dispose()
    {
      _session.Dispose();
    }

    // Runs a page's request and waits until the board's answer has reached the database.
    void Await(Action request)
    {
      var answered = false;
      Action<ParameterRawData[]> readed = data => answered = true;
      _session.Communicator.ParamsDataReaded += readed;
      request();
      BoardSession.WaitFor(() => answered);
      _session.Communicator.ParamsDataReaded -= readed;
    }

    void Save(IEnumerable<ParameterRawData> data)
    {
      Await(() => { _session.Communicator.ParamsWrite(data); _session.Communicator.ParamsOnceRead(AllNames); });
    }

    void Load()
    {
      Await(() => _session.Communicator.ParamsOnceRead(AllNames));
    }

    void Hold(uint raw, params ParameterNames[] names)
    {
      foreach (var name in names)
      {
        _session.Set(name, raw.ToRaw());
      }
    }

    NetworkSettingsViewModel NetworkPage()
    {
      var page = new NetworkSettingsViewModel();
      page.SetDepending(_session.DataManager);
      return page;
    }

    [Fact]
    public void NetworkStaticAddressSavedIsShownByTheNextLoad()
    {
      Hold(0, ParameterNames.InCscaniaddr, ParameterNames.InCscaniGW, ParameterNames.InCscanimask, ParameterNames.InCscanidhcp,
        ParameterNames.InnetMACMSB, ParameterNames.InnetMACLSB);
      var page = NetworkPage();
      Load();
      page.NIp.SetValue(0xC0A80132);

      Save(page.GetRtdbData());
      var next = NetworkPage();
      Load();

      Assert.Equal(0xC0A80132, next.NIp.GetValue());
    }

    [Fact]
    public void NetworkResetWithDhcpOffWritesTheAddressThePageShows()
    {
      // SettingsViewModel.OnReset hands the customer's reset set to the page; the user then edits
      // the shown address and saves.
      Hold(0, ParameterNames.InCscaniGW, ParameterNames.InCscanimask, ParameterNames.InCscanidhcp, ParameterNames.InnetMACMSB, ParameterNames.InnetMACLSB);
      Hold(0xC0A80164, ParameterNames.InCscaniaddr);
      var page = NetworkPage();
      Load();

      page.ResetNetworkSetting(false, "10.0.0.5", "255.255.255.0", "10.0.0.1");
      page.NIp.Data3 = 50;
      Save(page.GetRtdbData());

      Assert.Equal(0x0A000032u, _session.Get(ParameterNames.InCscaniaddr));
    }

    [Fact]
    public void PlotMaskSavedIsTheMaskTheTrendCheckboxesReadBack()
    {
      // PlotViewModel holds WPF colours, which Mono cannot load: the names are the ones its
      // GetRtdbData writes and its GetDependending reads back; its trend checkboxes (and the
      // history reader) follow DataManager.HistoryRecordMask.
      Hold(0, ParameterNames.HistoryLogFunctionMask, ParameterNames.HistoryRecordMask);
      Hold(1, ParameterNames.HistoryLogInterval);

      Await(() =>
      {
        _session.Communicator.ParamsWrite(new[] { new ParameterRawData(ParameterNames.HistoryLogFunctionMask, 0x20u.ToRaw()) });
        _session.Communicator.ParamsOnceRead(new[] { ParameterNames.HistoryLogFunctionMask, ParameterNames.HistoryLogInterval });
      });

      Assert.Equal(0x20u, _session.DataManager.HistoryRecordMask.Value);
    }

    [Fact]
    public void AutoSetpointVocLevelChosenInTheListReachesTheBoard()
    {
      // From firmware 0x260 the page takes the columns by level; the board holds the High column.
      Hold(0x261, ParameterNames.FirmwareVer);
      Hold(0, ParameterNames.RhSetpoint, ParameterNames.RHSetpointSummer, ParameterNames.prmDemandTempControllerEnable, ParameterNames.prmDemandTempControllerPBand);
      Hold(500, ParameterNames.prmPPM1Unit);
      Hold(600, ParameterNames.prmPPM2Unit, ParameterNames.prmPPM1External);
      Hold(700, ParameterNames.prmPPM3Unit, ParameterNames.prmPPM2External);
      Hold(800, ParameterNames.prmPPM3External);
      var page = new AutoSetpointSettingsViewModel();
      page.SetDepending(_session.DataManager);
      Load();

      // The list's Selected setter (the binding's path) also holds WPF message boxes, which Mono
      // cannot load; SetSelected raises the same Changed.
      page.Voc.SetSelected(VocSetPointKind.Low);
      Save(page.GetRtdbData());

      Assert.Equal(new[] { 1500u, 1600u, 1700u }, new[] { ParameterNames.prmPPM1Unit, ParameterNames.prmPPM2Unit, ParameterNames.prmPPM3Unit }.Select(_session.Get));
    }

    [Fact]
    public void AutoSetpointBoardCo2LevelIsShownAndSavedUnchanged()
    {
      // Firmware 0x260 and later: the board holds the VOC High and the CO2 Medium column.
      Hold(0x261, ParameterNames.FirmwareVer);
      Hold(0, ParameterNames.RhSetpoint, ParameterNames.RHSetpointSummer, ParameterNames.prmDemandTempControllerEnable, ParameterNames.prmDemandTempControllerPBand);
      Hold(500, ParameterNames.prmPPM1Unit);
      Hold(600, ParameterNames.prmPPM2Unit);
      Hold(700, ParameterNames.prmPPM3Unit);
      Hold(900, ParameterNames.prmPPM1External);
      Hold(1000, ParameterNames.prmPPM2External);
      Hold(1100, ParameterNames.prmPPM3External);
      var page = new AutoSetpointSettingsViewModel();
      page.SetDepending(_session.DataManager);
      Load();

      Save(page.GetRtdbData());

      Assert.Equal(VocSetPointKind.Medium, page.CO2.Selected.Value);
      Assert.Equal(new[] { 900u, 1000u, 1100u }, new[] { ParameterNames.prmPPM1External, ParameterNames.prmPPM2External, ParameterNames.prmPPM3External }.Select(_session.Get));
    }

    [Fact]
    public void FireDamperTestDayAndTimeTheBoardHoldsAreShownAndSavedUnchanged()
    {
      // Sunday 17 March 2024 10:00; the 17th of January 2004 is a Saturday.
      var sunday = new DateTime(2024, 3, 17, 10, 0, 0);
      Hold((uint)sunday.ConvertToUnixTimestamp(), ParameterNames.FPCMonthTime);
      Hold(0x01000001, ParameterNames.FPC);
      var page = new FireDumperViewModel();
      page.SetDepending(_session.DataManager);
      // Before the first load every damper is shown enabled, and a save sends them so.
      Assert.Equal(0x01010101u, page.GetRtdbData().First(p => p.Name == ParameterNames.FPC).Data.RawValue);
      Load();

      Save(page.GetRtdbData());

      var saved = DateTimeConverter.UnixTimeStampToDateTime(_session.Get(ParameterNames.FPCMonthTime));
      Assert.Equal((int)DayOfWeek.Sunday, page.DayOfTest);
      Assert.Equal(DayOfWeek.Sunday, saved.DayOfWeek);
      Assert.Equal(sunday.TimeOfDay, saved.TimeOfDay);
      Assert.Equal(0x01000001u, _session.Get(ParameterNames.FPC));
    }
  }
}
