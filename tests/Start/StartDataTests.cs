namespace Configurator.Tests.Start
{
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  // The data the start, login and demo jobs read: the WPF resources the pack URIs name (read here
  // from the assembly's EvdaNo.g.resources, where those URIs resolve) and the files shipped beside
  // the program.
  public class StartDataTests
  {
    internal static XDocument Resource(string path)
    {
      var assembly = typeof(XmlRtdbHandler).Assembly;
      using (var reader = new ResourceReader(assembly.GetManifestResourceStream("EvdaNo.g.resources")))
      {
        foreach (DictionaryEntry entry in reader)
        {
          if ((string)entry.Key == path.ToLowerInvariant())
          {
            return XDocument.Load((Stream)entry.Value);
          }
        }
      }
      throw new FileNotFoundException(path);
    }

    internal static XDocument Shipped(string name)
    {
      // SystemSettings reads CustomerSettings.xml from <exe>resource\systemSettings.
      return XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "systemSettings", name));
    }

    [Fact]
    public void DemoValuesLoadIntoTheDemoStorageAndReachTheDatabase()
    {
      // DemoBoradCommunicator.DoWork: Import, then DemoStorage.SetValue for every row; its timer
      // serves GetValue to GeneralController, which puts each value into the database.
      var config = new RtdbConstStorage();
      var import = new XmlRtdbHandler().Import(Resource("Resource/rtdb/RtdbDemo.xml"));
      var storageType = typeof(XmlRtdbHandler).Assembly.GetType("Valbetra.Dornezo.Configurator.Models.Boards.DemoStorage");
      dynamic storage = Activator.CreateInstance(storageType, config);
      foreach (var row in import.Data)
      {
        storageType.GetMethod("SetValue").Invoke(storage, new object[] { row });
      }
      var rtdb = new RealTimeDataBase(config);
      var dataManager = new DataManager(rtdb);
      dataManager.Init();
      foreach (var entry in config.GetStorage())
      {
        var raw = (RawData)storageType.GetMethod("GetValue").Invoke(storage, new object[] { entry.Parameter });
        rtdb.SetNewData(new ParameterRawData(entry.Parameter, new RawData(raw.RawValue)));
      }

      Assert.Equal(config.DbGenerationId, (uint)import.RtdbId);
      Assert.Equal(config.GetStorage().Count(), import.Data.Count());
      Assert.Equal(4, dataManager.SystemID.BoardSystems);
      Assert.Equal("2.7.7", dataManager.FirmwareVer.Value.GetFirmvareVersion());
      Assert.Equal(22f, dataManager.T3.Value);
      // The plot limits the demo history's fan speeds to the unit's maximum speed.
      var logged = new HistoryStorageMock().Entries.Last();
      Assert.Equal(logged.HALTaho1.Value, ChartDataFactory.CreateData(logged, dataManager.AbsolutMAXSpeed.Value).HALTaho1);
    }

    [Fact]
    public void ShippedCustomerAndDemoUnitLoad()
    {
      var handler = new XmlSettingsHandler();
      var customer = handler.OpenCustomerSystemSettings(Shipped("CustomerSettings.xml"));
      var unit = handler.OpenUnitSettings(Shipped("Unit_Custom_DEMO_A.xml"));

      Assert.Equal(1, customer.CustomerId);
      // Demo mode picks the unit with id 4; factory reset writes its embedded default database.
      Assert.Equal(4, unit.UnitId);
      var defaults = new XmlRtdbHandler().OnlyWritable(unit.rtdb, new RtdbConstStorage());
      Assert.Equal(unit.rtdb.Data.Count(), defaults.Length);
      Assert.Equal(4u << 24, defaults.Single(p => p.Name == ParameterNames.SystemID).Data.RawValue);
    }

    [Fact]
    public void ResourcesTheOtherJobsNameImportWithTheirRows()
    {
      var handler = new XmlRtdbHandler();
      var config = new RtdbConstStorage();
      foreach (var name in new[] { "RTDBInstaller", "RTDBInstallerFull", "RtdbDemandModeA1", "RtdbDemandModeA2", "RtdbDemandModeA3" })
      {
        var doc = Resource("Resource/rtdb/" + name + ".xml");
        Assert.Equal(doc.Root.Elements("row").Count(), handler.OnlyWritableForInstaller(handler.Import(doc), config).Length);
      }
      Assert.Equal(10, Resource("Resource/WeekPrograms.xml").Root.Elements("program").Count());
    }
  }
}
