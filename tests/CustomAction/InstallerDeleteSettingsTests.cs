namespace Configurator.Tests.CustomAction
{
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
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

    // The shortcut names are the action's own: one file on the desktop, one in a product folder
    // under the Start menu's Programs.
    string DesktopFolder => Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
    string ProgramsFolder => Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs"));

    static string[] Shortcuts(string folder)
    {
      return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.lnk", SearchOption.AllDirectories) : new string[0];
    }

    InstallerDeleteSettings Installer()
    {
      var installer = new InstallerDeleteSettings();
      installer.Context = new InstallContext(null, new[] { "assemblypath=" + Path.Combine(_home, "app", "CustomActionDeleteFiles.dll") });
      return installer;
    }

    [Fact]
    public void InstallCreatesBothShortcutsAndKeepsExistingOne()
    {
      Installer().Install(new Hashtable());
      var desktop = Shortcuts(DesktopFolder).Single();
      File.WriteAllText(desktop, "old");

      Installer().Install(new Hashtable());

      Assert.Equal("old", File.ReadAllText(desktop));
      Assert.Contains("Target=" + Path.Combine(_home, "app") + Path.DirectorySeparatorChar, File.ReadAllText(Shortcuts(ProgramsFolder).Single()));
    }

    [Fact]
    public void UninstallRemovesShortcutsAndSkipsMissingOnes()
    {
      Installer().Install(new Hashtable());
      File.Delete(Shortcuts(DesktopFolder).Single());

      Installer().Uninstall(new Hashtable());

      Assert.Empty(Shortcuts(ProgramsFolder));
      Assert.Empty(Shortcuts(DesktopFolder));
    }
  }
}
