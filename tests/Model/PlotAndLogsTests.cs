namespace Configurator.Tests.Model
{
using System;
using System.Linq;
using Valbetra.Dornezo;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb.Logs;
using Xunit;

  // The plot's Save passes ChartViewModel's taken trends to HistoryLogCsvConverter; ChartViewModel
  // can't load under Mono (its trends carry WPF colours), so these tests hand the converter the
  // trend ids the chart would pass.
  public class PlotAndLogsTests
  {
    static readonly DateTime Time = new DateTime(2024, 5, 6, 9, 0, 0);

    // One history record as the board logs it: relays off, DI1 on, DI2 off, T1 21.5, T2 22.0.
    static HistoryStorage Storage()
    {
      var entry = new HistoryParser().ParseEntry((int)Time.ConvertToUnixTimestamp(), 0, 0, 1, 0, 190, 215, 220, 0, 0, 0, 0, 0, 0, 45, 0, 0, 0, 0xFF);
      return new HistoryStorage(new HistoryLogHeader(18, 1), new[] { entry });
    }

    static string[] Lines(string csv)
    {
      return csv.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
    }

    [Fact]
    public void CsvSavedWithT1AndT2ImportsWithTheirTrendsShowable()
    {
      var csv = new HistoryLogCsvConverter().Convert(Storage(), new[] { CitizenId.TrandRamIdxT1, CitizenId.TrandRamIdxT2 }, SwicthAorBState.PositionA).ToString();

      // The import makes a new converter, parses, then hands HistoryMask to UpdateTrands, which
      // enables T1 from bit 5 and T2 from bit 6.
      var importer = new HistoryLogCsvConverter();
      importer.Parse(Lines(csv)).ToArray();

      Assert.Equal(0x60u, importer.HistoryMask);
    }

    [Fact]
    public void OldFirmwareCsvKeepsEachTitleOverItsValues()
    {
      // Below firmware 587 the chart's trend list has no bypass state, so DI1 and DI2 follow the
      // preheater directly.
      var csv = new HistoryLogCsvConverter().Convert(Storage(), new[] { CitizenId.TrandRamIdxT1, CitizenId.TrandHALDI1, CitizenId.TrandHALDI2 }, SwicthAorBState.PositionA).ToString();

      var row = new HistoryLogCsvConverter().Parse(Lines(csv)).Single();

      Assert.Equal(21.5, row.RamIdxT1, 3);
      Assert.True(row.HALDI1);
      Assert.False(row.HALDI2);
    }

    [Fact]
    public void CsvWithFansKeepsEachTitleOverItsValuesWhenTheSwitchIsNeitherAnorB()
    {
      var csv = new HistoryLogCsvConverter().Convert(Storage(), new[] { CitizenId.TrandHALTaho1, CitizenId.TrandHALTaho2, CitizenId.TrandRamIdxRh3Corrected }, SwicthAorBState.None).ToString();

      var row = new HistoryLogCsvConverter().Parse(Lines(csv)).Single();

      Assert.Equal(45, row.RamIdxRh3Corrected, 3);
    }

    [Fact]
    public void FullAlarmLogParsesAllHundredEntries()
    {
      // Register 8780 of log file 13: index 40 and count 100, then 100 five-byte entries.
      var stamp = (int)Time.ConvertToUnixTimestamp();
      var log = new byte[8 + 100 * 5];
      BitConverter.GetBytes(40).CopyTo(log, 0);
      BitConverter.GetBytes(100).CopyTo(log, 4);
      for (var k = 0; k < 100; k++)
      {
        BitConverter.GetBytes(stamp + k * 60).CopyTo(log, 8 + k * 5);
        log[12 + k * 5] = (byte)(k % 16);
      }
      var file = new ushort[9999];
      Buffer.BlockCopy(log, 0, file, 8780 * 2, log.Length);
      using (var session = new BoardSession())
      {
        session.Board.LoadFile(13, file);
        IAlarmStorage storage = null;
        session.Communicator.AlarmLogReaded += (s, e) => storage = e.Storage;

        session.Communicator.LoadLog(LogKind.Alarm);
        session.Communicator.DoWork();
        BoardSession.WaitFor(() => storage != null);

        Assert.Equal(100, storage.Entries.Count(entry => entry != null));
      }
    }

    [Fact]
    public void DemoHistoryGivesChartRowsWithValues()
    {
      // The demo board hands this storage to the plot, whose reload makes a chart row of each entry.
      var rows = new HistoryStorageMock().Entries.Select(entry => ChartDataFactory.CreateData(entry, 5000)).ToArray();

      Assert.Equal(5, rows.Length);
      Assert.All(rows, row => Assert.InRange(row.RamIdxT1, 15, 25));
    }

    [Fact]
    public void TheChartStaysOnThePageShownUntilANewLastPageAppears()
    {
      // ChartViewModel updates the scroll bar on every sample it adds, 20 samples a page.
      var scroll = new ChartScrollViewModel();
      scroll.Update(41);
      scroll.Value = 1;

      scroll.Update(42);
      Assert.Equal(1, scroll.Value);
      scroll.Value = 2;
      scroll.Update(61);

      Assert.Equal(3, scroll.Value);
    }
  }
}
