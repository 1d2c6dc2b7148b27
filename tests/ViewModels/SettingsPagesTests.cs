/*
 * Tests settings pages against a database they fill by hand, with no board. The constructor puts a
 * settings stub and a policeman into the program's shared container, where the pages look them up.
 * Each test builds a RealTimeDataBase over RtdbConstStorage, wraps it in an initialised
 * DataManager and hands that to a page through SetDepending. It then writes values with SetNewData
 * and checks what the page shows or what its GetRtdbData would send.
 */
namespace Configurator.Tests.ViewModels
{
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  public class SettingsPagesTests
  {
    // What the pages resolve from the container: the customer settings and the policeman.
    internal class Settings : ISystemSettings
    {
      /// <summary>
      /// GetUnitSettings returns this field whatever the id; the other lookups return null and
      /// ReinitUnitsSettings does nothing.
      /// </summary>
      public UnitSettings Unit;
      public bool IsDemoSettings { get; set; }
      public CustomerSettings CustomerSettings { get; set; }
      public IEnumerable<UnitSettings> UnitsSettings { get; set; }
      public int CurrentUnit { get; set; }
      public ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges) { return null; }
      public UnitSettings GetUnitSettings(int id) { return Unit; }
      public IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(UnitSettings unit) { return null; }
      public void ReinitUnitsSettings() { }
    }

    /// <summary>
    /// Each part steps by 100 from its base: Low gives VOC 1500, 1600, 1700 and CO2 1200, 1300,
    /// 1400.
    /// </summary>
    static Table.Collumn Column(VocSetPointKind kind, uint voc, uint co2)
    {
      return new Table.Collumn
      {
        SetPointKind = kind,
        Voc = new Table.Part { Ppm1 = voc, Ppm2 = voc + 100, Ppm3 = voc + 200 },
        Co2 = new Table.Part { Ppm1 = co2, Ppm2 = co2 + 100, Ppm3 = co2 + 200 }
      };
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so every test registers a fresh stub. The
    /// policeman is registered only once and then kept, because the container is shared by the
    /// whole process.
    /// </summary>
    public SettingsPagesTests()
    {
      var container = InstanceManager.Container;
      if (!container.IsRegistered<IPoliceman>())
      {
        container.RegisterInstance<IPoliceman>(new Policeman());
      }
      container.RegisterInstance<ISystemSettings>(new Settings
      {
        CustomerSettings = new CustomerSettings
        {
          SetDemand = new RangeSettingViewModel(),
          SetDemandSummer = new RangeSettingViewModel(),
          SetpointsTable = new Table
          {
            Low = Column(VocSetPointKind.Low, 1500, 1200),
            Medium = Column(VocSetPointKind.Medium, 1000, 900),
            High = Column(VocSetPointKind.High, 500, 600)
          }
        }
      });
    }

    [Fact]
    public void AutoSetpointWritesBackTheSensorThresholdsUnderTheNamesTheyWereReadFrom()
    {
      // The board's External thresholds fill the CO2 column and its Unit thresholds the VOC
      // column; an unchanged save must send each back where it came from.
      var rtdb = new RealTimeDataBase(new RtdbConstStorage());
      var dataManager = new DataManager(rtdb);
      dataManager.Init();
      var page = new AutoSetpointSettingsViewModel();
      page.SetDepending(dataManager);
      // Both triples equal the Medium column built in the constructor: CO2 900, 1000, 1100 and VOC
      // 1000, 1100, 1200.
      var board = new Dictionary<ParameterNames, uint>
      {
        { ParameterNames.prmPPM1External, 900 }, { ParameterNames.prmPPM2External, 1000 }, { ParameterNames.prmPPM3External, 1100 },
        { ParameterNames.prmPPM1Unit, 1000 }, { ParameterNames.prmPPM2Unit, 1100 }, { ParameterNames.prmPPM3Unit, 1200 }
      };
      foreach (var pair in board)
      {
        rtdb.SetNewData(new ParameterRawData(pair.Key, pair.Value.ToRaw()));
      }

      // Only the six board names are kept, so any other parameters the page sends stay out of the
      // comparison.
      var written = page.GetRtdbData().Where(p => board.ContainsKey(p.Name)).ToDictionary(p => p.Name, p => p.Data.RawValue);

      Assert.Equal(board, written);
    }

    [Fact]
    public void AutoSetpointResetAfterABoardReadGivesTheCustomersRhSetpointsBack()
    {
      // The customer settings shipped beside the program: RH setpoints 55, reset type 0.
      var settings = (Settings)InstanceManager.Container.Resolve<ISystemSettings>();
      // The cast only works because the constructor registered a Settings. The shipped customer
      // settings replace the stub's table before the page is built.
      settings.CustomerSettings = new XmlSettingsHandler().OpenCustomerSystemSettings(Start.StartDataTests.Shipped("CustomerSettings.xml"));
      var rtdb = new RealTimeDataBase(new RtdbConstStorage());
      var dataManager = new DataManager(rtdb);
      dataManager.Init();
      var page = new AutoSetpointSettingsViewModel();
      page.SetDepending(dataManager);
      // The board holds 60 and 65, not 55, so the expected 55s can only come from the customer
      // settings.
      rtdb.SetNewData(new ParameterRawData(ParameterNames.RhSetpoint, 60u.ToRaw()));
      rtdb.SetNewData(new ParameterRawData(ParameterNames.RHSetpointSummer, 65u.ToRaw()));

      page.OnReset();

      Assert.Equal(new[] { 55.0, 55.0 }, new[] { page.Rh.Value, page.RhSummer.Value });
    }

    [Fact]
    public void InstallerExportHoldsTheCurrentValuesOfTheTemplatesWritableParametersAndImportsBack()
    {
      // Export: template -> writable list -> current values; import: file -> writable list.
      var storage = new RtdbConstStorage();
      var rtdb = new RealTimeDataBase(storage);
      rtdb.SetNewData(new ParameterRawData(ParameterNames.FANStep2Setting, 55u.ToRaw()));
      var handler = new XmlRtdbHandler();
      // RamIdxT1 is in the template, but the assertion expects it gone, so the installer filter
      // has to drop it. The template's raw 0 for FANStep2Setting has to give way to the 55 held in
      // the database.
      var template = XDocument.Parse("<rtdb rtdbId=\"1\"><row parameter=\"FANStep2Setting\" raw=\"0\"/><row parameter=\"RamIdxT1\" raw=\"0\"/></rtdb>");
      var list = handler.OnlyWritableForInstaller(handler.Import(template), storage);

      var file = handler.ExportforInstaller(storage.DbGenerationId, rtdb.GetBuffer(), list);
      var imported = handler.OnlyWritableForInstaller(handler.Import(XDocument.Parse(file.ToString())), storage);

      Assert.Equal(new[] { "FANStep2Setting=55" }, imported.Select(p => p.Name + "=" + p.Data.RawValue).ToArray());
    }

    [Fact]
    public void ExternalOverrideListsFollowASecondFirmwareVersion()
    {
      // Connecting to another unit: up to Version269 the lists hold 8 inputs, from Version300 all 12.
      var rtdb = new RealTimeDataBase(new RtdbConstStorage());
      var dataManager = new DataManager(rtdb);
      dataManager.Init();
      var page = new ExternalOverrideSettingsViewModel();
      page.SetDepending(dataManager);

      // The order matters: the lists first settle at 8 for Version269. The second write then
      // checks that they are rebuilt to 12, not built only once.
      rtdb.SetNewData(new ParameterRawData(ParameterNames.FirmwareVer, page.Version269.ToRaw()));
      Assert.Equal(8, page.DI1.CollectionItems.Count);
      rtdb.SetNewData(new ParameterRawData(ParameterNames.FirmwareVer, page.Version300.ToRaw()));

      Assert.Equal(12, page.DI1.CollectionItems.Count);
      Assert.Equal(12, page.DI2.CollectionItems.Count);
    }
  }
}
