/*
 * Checks the JSON names that the update model types use when read and written through
 * DataContractJsonSerializer. One test reads a customer release list and a source-updates record
 * and checks every mapped field. The other writes an InfoRtdb, reads it back, and checks how its
 * revision string becomes RTDB_Date.
 */
namespace Configurator.Tests.ViewModels
{
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Valbetra.Dornezo.Configurator.Models;
using Xunit;

  // The splash's update check reads the release list and Version.json with
  // DataContractJsonSerializer, as these tests do.
  public class UpdateContractsTests
  {
    /// <summary>
    /// Encodes the JSON as UTF-8, deserializes it from a memory stream as T, and disposes the
    /// stream before returning.
    /// </summary>
    static T Read<T>(string json)
    {
      using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
      {
        return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
      }
    }

    [Fact]
    public void ReleaseListIsReadUnderItsJsonNames()
    {
      var updates = Read<Updates>(@"{""Custommers"":[{""Name"":""Customer A"",""Releases"":[{""Status"":""Released"",""PCVersion"":""7"",
        ""Version"":""1.2.3.4"",""PCTool_Url"":""https://host/pc.zip"",""Firmware_Version"":""2.69"",""Firmware_Url"":""https://host/fw.bin"",
        ""RTDB_RevsionDate"":""2024-05-03"",""RTDB_Url"":""https://host/units/"",""RTDB_Units"":[""K350_A"",""K450_B""]}]}]}");

      var release = updates.Custommers[0].Releases[0];
      Assert.Equal("Customer A", updates.Custommers[0].Name);
      // Compares the eight string fields in order as one array, so each expected value lines up
      // with the property list on the next line.
      Assert.Equal(new[] { "Released", "7", "1.2.3.4", "https://host/pc.zip", "2.69", "https://host/fw.bin", "2024-05-03", "https://host/units/" },
        new[] { release.Status, release.PCVersion, release.Version, release.PCTool_Url, release.Firmware_Version, release.Firmware_Url, release.RTDB_RevsionDate, release.RTDB_Url });
      Assert.Equal(new[] { "K350_A", "K450_B" }, release.RTDB_Units);
      var source = Read<SourceUpdates>(@"{""IsLastVersion"":false,""PreferredVersion"":""7"",""URlListOfVersion"":""https://host/list.json"",""PCVersion"":""7""}");
      // Joins the four fields with "|" so that one assert covers them all; the bool prints as
      // "False".
      Assert.Equal("https://host/list.json|7|7|False", source.URlListOfVersion + "|" + source.PreferredVersion + "|" + source.PCVersion + "|" + source.IsLastVersion);
    }

    [Fact]
    public void VersionFileIsWrittenAndReadBackAndAnUnreadableDateCountsAsOldest()
    {
      var info = new InfoRtdb { RTDB_RevsionDate = "2024-05-03", RTDB_Units = new List<string> { "Unit_K350_A.xml" } };
      string json;
      using (var ms = new MemoryStream())
      {
        // Serializing first means the read below checks the names that WriteObject produces, not
        // hand-written JSON.
        new DataContractJsonSerializer(typeof(InfoRtdb)).WriteObject(ms, info);
        json = Encoding.UTF8.GetString(ms.ToArray());
      }

      var read = Read<InfoRtdb>(json);

      Assert.Equal(new[] { "Unit_K350_A.xml" }, read.RTDB_Units);
      // The revision string "2024-05-03" becomes midnight on 3 May 2024.
      Assert.Equal(new DateTime(2024, 5, 3), read.RTDB_Date);
      // The splash writes this default when Version.json has no date.
      Assert.Equal(DateTime.MinValue, new InfoRtdb { RTDB_RevsionDate = DateTime.MinValue.ToString("dd-MM-YYYYY") }.RTDB_Date);
    }
  }
}
