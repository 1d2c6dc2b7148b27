namespace Configurator.Tests.CustomAction
{
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using CustomActionDeleteFiles;
using Xunit;

  // Runs the installer class as InstallUtil does: a Context with assemblypath (Mono's InstallContext
  // keeps a leading slash in the key, so none is written), then Install or
  // Uninstall. The desktop is pointed at a temporary home; the Start menu folder is empty under
  // Mono, so its shortcut lands under the current folder, which is the temporary home too.
  public class InstallerDeleteSettingsTests : IDisposable
  {
    readonly string _home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly string _oldDirectory = Environment.CurrentDirectory;

    public InstallerDeleteSettingsTests()
    {
      Directory.CreateDirectory(Path.Combine(_home, "app"));
      Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(_home, "Desktop"));
      Environment.CurrentDirectory = _home;
    }

    public void Dispose()
    {
      Environment.CurrentDirectory = _oldDirectory;
      Directory.Delete(_home, true);
    }

    string Desktop => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Zalbelix.lnk");
    string StartMenu => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", "Zalbelix", "Zalbelix Control.lnk");

    InstallerDeleteSettings Installer()
    {
      var installer = new InstallerDeleteSettings();
      installer.Context = new InstallContext(null, new[] { "assemblypath=" + Path.Combine(_home, "app", "CustomActionDeleteFiles.dll") });
      return installer;
    }

    [Fact]
    public void InstallCreatesBothShortcutsAndKeepsExistingOne()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(Desktop));
      File.WriteAllText(Desktop, "old");

      Installer().Install(new Hashtable());

      Assert.Equal("old", File.ReadAllText(Desktop));
      Assert.Contains(Path.Combine(_home, "app", "ZalbelixControl.exe"), File.ReadAllText(Path.GetFullPath(StartMenu)));
    }

    [Fact]
    public void UninstallRemovesShortcutsAndSkipsMissingOnes()
    {
      Installer().Install(new Hashtable());
      File.Delete(Desktop);

      Installer().Uninstall(new Hashtable());

      Assert.False(File.Exists(Path.GetFullPath(StartMenu)));
      Assert.False(File.Exists(Desktop));
    }
  }
}
