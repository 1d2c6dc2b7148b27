/*
 * Checks that the extension method's Unix time stamp matches HistoryParser's own conversion and
 * converts back to the same time, to the second.
 */
namespace Configurator.Tests.Core
{
using System;
using Valbetra.Dornezo;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Xunit;

  public class DateTimeConverterTests
  {
    [Fact]
    public void UnixTimeRoundTripsWithHistoryParsersConvention()
    {
      var time = new DateTime(2015, 1, 1, 13, 45, 7);

      long stamp = time.ConvertToUnixTimestamp();

      Assert.Equal((long)HistoryParser.DateTimeToUnixTimestamp(time), stamp);
      Assert.Equal(time, DateTimeConverter.UnixTimeStampToDateTime(stamp));
    }
  }
}
