namespace Configurator.Tests.Model
{
using System;
using System.Linq;
using Valbetra.Dornezo;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb.Logs;
using Xunit;

  public class HistoryLogTests
  {
    [Fact]
    public void HistoryLogRoundTripsThroughCsv()
    {
      // HistoryParser.ParseData itself can't run under Mono (its error path names a WPF type),
      // so the entry is built by the parser's record decoding; T1 is in tenths of a degree.
      var time = new DateTime(2024, 5, 6, 9, 0, 0);
      var entry = new HistoryParser().ParseEntry((int)time.ConvertToUnixTimestamp(), 1, 0, 0, 1, 190, 215, 0, 0, 0, 0, 0, 0, 0, 45, 0, 0, 0, 0);
      var storage = new HistoryStorage(new HistoryLogHeader(18, 1), new[] { entry });
      var converter = new HistoryLogCsvConverter();

      var csv = converter.Convert(storage).ToString();
      var row = converter.Parse(csv.Split(new[] { Environment.NewLine }, StringSplitOptions.None)).Single();

      Assert.Equal(time, row.TimeStamp);
      Assert.Equal(21.5, row.RamIdxT1, 3);
      Assert.Equal(19.0, row.RamIdxT5, 3);
      Assert.Equal(45, row.RamIdxRh3Corrected, 3);
      Assert.True(row.HALByp_F);
      Assert.True(row.HALDI2);
      Assert.False(row.HALDI1);

      // With the bypass relays inverted (state 0x01) the relay columns swap places, each under
      // its own title; an import, by another converter, puts each value back in its own field,
      // and a later export under state 0 titles the columns as it writes them again.
      try
      {
        SystemNumberRtdbDataHandler.BypassState = 0x01;
        var inverted = converter.Convert(storage).ToString();
        var imported = new HistoryLogCsvConverter().Parse(inverted.Split(new[] { Environment.NewLine }, StringSplitOptions.None)).Single();
        Assert.Equal(new[] { true, false }, new[] { imported.HALByp_F, imported.HALByp_R });
        SystemNumberRtdbDataHandler.BypassState = 0;
        Assert.Equal(csv, converter.Convert(storage).ToString());
      }
      finally
      {
        SystemNumberRtdbDataHandler.BypassState = 0;
      }
    }
  }
}
