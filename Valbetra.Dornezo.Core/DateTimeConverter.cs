// Not in Valbetra.Dornezo.Core: files that import both that namespace and System.ComponentModel
// would find two DateTimeConverter classes.
namespace Valbetra.Dornezo
{
  using System;

  /// <summary>
  /// Board time stamps: seconds since 1970-01-01 with the epoch shifted to local time, the same
  /// convention as HistoryParser.DateTimeToUnixTimestamp. In UTC+1, 2015-01-01 00:00 local gives
  /// 1420066800. The two methods are exact inverses for whole seconds.
  /// </summary>
  public static class DateTimeConverter
  {
    public static long ConvertToUnixTimestamp(this DateTime date)
    {
      // Whole ticks, not TotalSeconds: the double product can fall just below a whole second.
      return (date - Epoch()).Ticks / TimeSpan.TicksPerSecond;
    }

    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
      return Epoch().AddSeconds(unixTimeStamp);
    }

    private static DateTime Epoch()
    {
      return new DateTime(1970, 1, 1).ToLocalTime();
    }
  }
}
