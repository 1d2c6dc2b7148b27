/*
 * Checks that Unzip extracts an archive into a folder that already exists, creating subfolders
 * from the entries and overwriting a file of the same name. Each test instance works under its own
 * GUID-named temp folder, which Dispose deletes along with all of its contents.
 */
namespace Configurator.Tests.ViewModels
{
using System;
using System.IO;
using System.IO.Compression;
using Valbetra.Dornezo.Configurator.Utils;
using Xunit;

  public class UnzipTests : IDisposable
  {
    /// <summary>
    /// This folder is not created here. The first Directory.CreateDirectory call creates it along
    /// with the nested path.
    /// </summary>
    readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      Directory.Delete(_folder, true);
    }

    [Fact]
    public void ExtractsIntoTheFolderAndReplacesFilesAlreadyThere()
    {
      var source = Path.Combine(_folder, "source");
      Directory.CreateDirectory(Path.Combine(source, "sub"));
      File.WriteAllText(Path.Combine(source, "fw.bin"), "new");
      File.WriteAllText(Path.Combine(source, "sub", "setup.exe"), "setup");
      var zip = Path.Combine(_folder, "update.zip");
      ZipFile.CreateFromDirectory(source, zip);
      var target = Path.Combine(_folder, "target");
      Directory.CreateDirectory(target);
      // This stale "old" copy is the file the extraction must replace.
      File.WriteAllText(Path.Combine(target, "fw.bin"), "old");

      new Unzip(zip).ExtractToDirectory(target);

      Assert.Equal("new", File.ReadAllText(Path.Combine(target, "fw.bin")));
      Assert.Equal("setup", File.ReadAllText(Path.Combine(target, "sub", "setup.exe")));
    }
  }
}
