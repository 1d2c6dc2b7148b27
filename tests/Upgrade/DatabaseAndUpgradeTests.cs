namespace Configurator.Tests.Upgrade
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Configurator.Tests.Start;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  // The database tab and the firmware upgrade over the board stand-in, their write requests joined
  // to the communicator as GeneralController joins them.
  public class DatabaseAndUpgradeTests : IDisposable
  {
    // The unit's defaults, as OpenUnitDefaultSettings gives them for the current unit.
    class Settings : ISystemSettings
    {
      /// <summary>
      /// What OpenUnitDefaultSettings returns; a test sets it before running the restore.
      /// </summary>
      public ParameterRawData[] Defaults = new ParameterRawData[0];
      public bool IsDemoSettings { get; set; }
      public CustomerSettings CustomerSettings { get; set; }
      public IEnumerable<UnitSettings> UnitsSettings { get; set; }
      public int CurrentUnit { get; set; }
      /// <summary>
      /// Takes the raw data from each ranged parameter as given.
      /// </summary>
      public ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> list) { return list.Select(p => p.ParameterRawData).ToArray(); }
      public UnitSettings GetUnitSettings(int id) { return new UnitSettings(); }
      public IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(UnitSettings unit) { return Defaults.Select(p => new ParameterWithRange(p, null)); }
      public void ReinitUnitsSettings() { }
    }

    readonly BoardSession _session = new BoardSession();
    readonly RtdbConstStorage _storage = new RtdbConstStorage();
    readonly Settings _settings = new Settings();

    public DatabaseAndUpgradeTests()
    {
      var container = InstanceManager.Container;
      // The container lives for the whole process, so the policeman is only registered if no
      // earlier test has done so.
      if (!container.IsRegistered<IPoliceman>())
      {
        container.RegisterInstance<IPoliceman>(new Policeman());
      }
      // The session and settings are new for each test, and registering them again replaces the
      // earlier test's instances.
      container.RegisterInstance(_storage);
      container.RegisterInstance(_session.Rtdb);
      container.RegisterInstance<ISystemSettings>(_settings);
      container.RegisterInstance<IGeneralInformationViewModel>(new GeneralInformationViewModel());
      // BoardInfoViewModal needs WPF, which Mono lacks; the restore does not use it.
      container.RegisterInstance<IBoardInfoViewModal>(null);
      // The board holds every register of the schema.
      foreach (var entry in _storage.GetStorage())
      {
        // Every register gets a zero, so a read of any parameter has an answer.
        _session.Set(entry.Parameter, 0u.ToRaw());
      }
      // 55 is the marker that ReadAll waits for.
      _session.Set(ParameterNames.FANStep2Setting, 55u.ToRaw());
      _session.Communicator.DoWork();
    }

    public void Dispose()
    {
      _session.Dispose();
    }

    void ReadAll()
    {
      // Reads each parameter once, then waits for 55 to reach DataManager; if it were 0, the wait
      // could pass before the read lands.
      _session.Communicator.ParamsOnceRead((ParameterNames[])Enum.GetValues(typeof(ParameterNames)));
      BoardSession.WaitFor(() => _session.DataManager.FANStep2Setting.Value == 55);
    }

    [Fact]
    public void UpgradeSnapshotRestoresTheInstallersSettingsOverTheUnitDefaults()
    {
      // The unit defaults say 40 and the snapshot says 55. The test expects 55, so the snapshot is
      // written over the defaults.
      _settings.Defaults = new[] { new ParameterRawData(ParameterNames.FANStep2Setting, 40u.ToRaw()) };
      var page = new SoftwareUpgradeViewModel();
      page.WriteRequest += wps => _session.Communicator.ParamsWrite(wps);
      // The counter is 1000 when the snapshot is taken and 2000 afterwards. The board still reads
      // 2000 after the restore, so the snapshot's 1000 is not written back.
      _session.Set(ParameterNames.Supply_Filter_Timer, 1000u.ToRaw());
      ReadAll();

      // ExportInstallerFull(false) reads its list with WPF's Application.GetResourceStream, which
      // Mono lacks: the snapshot is taken here as it takes it and handed to the view model.
      var handler = new XmlRtdbHandler();
      // The installer-full list, cut down to parameters the schema marks writable.
      var list = handler.OnlyWritable(handler.Import(StartDataTests.Resource("Resource/rtdb/RTDBInstallerFull.xml")), _storage);
      var snapshot = _session.Rtdb.GetBuffer()
        .Where(row => row.Config.Access == ParameterAccess.Writable && list.Any(x => x.Name == row.Name))
        .Select(row => new ParameterRawData(row.Name, row.ToRaw())).ToList();
      // Puts the snapshot into the view model's private field that SetDefault restores from.
      typeof(SoftwareUpgradeViewModel).GetField("paramistallerfull", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, snapshot);
      // The board's counter runs on while the firmware is changed.
      _session.Set(ParameterNames.Supply_Filter_Timer, 2000u.ToRaw());
      page.SetDefault();

      // Waits for StatInstaller to reach 0x1D before checking the registers.
      BoardSession.WaitFor(() => _session.Get(ParameterNames.StatInstaller) == 0x1D);
      Assert.Equal(55u, _session.Get(ParameterNames.FANStep2Setting));
      Assert.Equal(2000u, _session.Get(ParameterNames.Supply_Filter_Timer));
    }

    [Fact]
    public void DatabaseImportLeavesTheBoardClockAlone()
    {
      // SaveRtdb's export, then Import's steps after its file dialog (which needs WPF).
      _session.Set(ParameterNames.CurrentDateTime, 1000u.ToRaw());
      // The export reads the clock as 1000; the board then moves to 2000 and the fan to 0.
      ReadAll();
      var handler = new XmlRtdbHandler();
      var file = handler.Export(_storage.DbGenerationId, _session.Rtdb.GetBuffer(), null);
      _session.Set(ParameterNames.CurrentDateTime, 2000u.ToRaw());
      _session.Set(ParameterNames.FANStep2Setting, 0u.ToRaw());

      // Only writable parameters go out. The fan returns to 55 while the clock stays at 2000, so
      // the import does not write the clock.
      _session.Communicator.ParamsWrite(handler.OnlyWritable(handler.Import(XDocument.Parse(file.ToString())), _storage));

      BoardSession.WaitFor(() => _session.Get(ParameterNames.FANStep2Setting) == 55);
      Assert.Equal(2000u, _session.Get(ParameterNames.CurrentDateTime));
    }

    [Fact]
    public void DatabaseTabSendsTheTypedFloatInADotCulture()
    {
      // Culture is per-thread state, so the test restores it in finally for the tests that run
      // later on this thread.
      var culture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      try
      {
        var page = new DatabaseViewModel();
        page.SetDepending(_session.DataManager);
        page.WriteRequest += wps => _session.Communicator.ParamsWrite(wps);
        var row = page.WritableParameters.Single(p => p.ParamName == ParameterNames.prmBypassTmin);
        // "22.5" with a dot as the decimal separator; the board must end up holding the raw float
        // bits of 22.5.
        row.Editor = "22.5";
        row.IsSelected = true;

        page.WriteCommand.Execute(null);

        BoardSession.WaitFor(() => _session.Get(ParameterNames.prmBypassTmin) == 22.5f.ToRaw().RawValue);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = culture;
      }
    }
  }
}
