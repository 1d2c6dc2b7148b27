/*
 * Covers the path from raw register words to DataManager's typed values, the raw conversions both
 * ways, and the XML export and import of the database. That includes filtering an import down to
 * parameters the schema marks writable.
 */
namespace Configurator.Tests.Rtdb
{
using System.Linq;
using System.Xml.Linq;
using Valbetra.Dornezo.Core.Exceptions;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  public class RtdbTests
  {
    /// <summary>
    /// The schema of parameters and their access. xUnit makes a new instance for each test, so each
    /// test gets its own.
    /// </summary>
    readonly RtdbConstStorage _storage = new RtdbConstStorage();

    [Fact]
    public void RawValuesSetIntoTheDatabaseReachTheTypedHandlers()
    {
      var rtdb = new RealTimeDataBase(_storage);
      var dataManager = new DataManager(rtdb);
      dataManager.Init();
      // The name becomes a run of raw words, written to consecutive parameters from BoardName1
      // upward.
      var name = RtdbDataConverter.Utf8StringToRaw("Kitchen unit");

      // A negative float and a negative int are stored as raw bits; the typed handlers below must
      // decode them back with their sign.
      rtdb.SetNewData(new ParameterRawData(ParameterNames.RamIdxT2, (-3.25f).ToRaw()));
      rtdb.SetNewData(new ParameterRawData(ParameterNames.prmRomIdxAfterHeaterT2SetPoint, (-12).ToRaw()));
      for (int i = 0; i < name.Length; i++)
      {
        rtdb.SetNewData(new ParameterRawData(ParameterNames.BoardName1 + i, name[i].ToRaw()));
      }

      // DataManager's values are only updated for data set after Init.
      Assert.Equal(-3.25f, dataManager.T2.Value);
      Assert.Equal(-12, dataManager.AfterHeaterT2Setpoint.Value);
      Assert.Equal("Kitchen unit", dataManager.BoardName.Value);
    }

    [Fact]
    public void ConversionsRoundTrip()
    {
      // -7 goes through the unsigned raw word and back to -7, as two's complement.
      Assert.Equal(-7, (int)(-7).ToRaw().RawValue);
      // Low keeps the lower 16 bits, so -1 gives 0xFFFF.
      Assert.Equal(0xFFFFu, (-1).ToRaw().Low);
      Assert.Equal(18.75f, RtdbDataConverter.ToFloat(18.75.ToRaw()));
      Assert.Equal(1700000000u, 1700000000L.ToRaw().RawValue);
      Assert.Equal("Øst 2", RtdbDataConverter.ToUtf8String(RtdbDataConverter.Utf8StringToRaw("Øst 2")));
      // GeneralController strips the dots and reads the digits back as a number.
      Assert.Equal("277", (0x024Du).GetFirmvareVersion().Replace(".", ""));
    }

    [Fact]
    public void ExportedDatabaseImportsBackAndOnlyWritableParametersSurvive()
    {
      var rtdb = new RealTimeDataBase(_storage);
      // FANStep3Setting is writable and RamIdxT1 is not; the asserts at the end depend on this
      // split.
      rtdb.SetNewData(new ParameterRawData(ParameterNames.FANStep3Setting, 77u.ToRaw()));
      rtdb.SetNewData(new ParameterRawData(ParameterNames.RamIdxT1, 19.5f.ToRaw()));
      var handler = new XmlRtdbHandler();

      // Export then Import keeps every row and the generation id; OnlyWritable then drops
      // RamIdxT1.
      var imported = handler.Import(handler.Export(_storage.DbGenerationId, rtdb.GetBuffer(), null));
      var writable = handler.OnlyWritable(imported, _storage);

      Assert.Equal(_storage.DbGenerationId, imported.RtdbId);
      Assert.Equal(19.5f, RtdbDataConverter.ToFloat(imported.Data.Single(p => p.Name == ParameterNames.RamIdxT1).Data));
      Assert.Equal(77u, writable.Single(p => p.Name == ParameterNames.FANStep3Setting).Data.RawValue);
      Assert.DoesNotContain(writable, p => p.Name == ParameterNames.RamIdxT1);
    }

    [Fact]
    public void ImportKeepsUnknownFieldsOutAndRefusesARowWithoutARawNumber()
    {
      var handler = new XmlRtdbHandler();
      // rtdbId "x" is not a number and imports as 0. The unknown parameter row is dropped, and
      // overMin and overMax become a range.
      var rows = XDocument.Parse("<rtdb rtdbId=\"x\"><row parameter=\"FANStep1Setting\" raw=\"7\" overMin=\"10\" overMax=\"90\"/><row parameter=\"NoSuchParameter\" raw=\"5\"/></rtdb>");

      var imported = handler.Import(rows);

      Assert.Equal(0, imported.RtdbId);
      Assert.Equal(7u, imported.Data.Single().Data.RawValue);
      Assert.Equal("90", imported.Ranges.Single().Max);
      // A missing raw value, an empty raw value, and a root other than rtdb each throw
      // DornezoException.
      Assert.Throws<DornezoException>(() => handler.Import(XDocument.Parse("<rtdb><row parameter=\"FANStep1Setting\"/></rtdb>")));
      Assert.Throws<DornezoException>(() => handler.Import(XDocument.Parse("<rtdb><row parameter=\"FANStep1Setting\" raw=\"\"/></rtdb>")));
      Assert.Throws<DornezoException>(() => handler.Import(XDocument.Parse("<table/>")));
    }
  }
}
