namespace Configurator.Tests.CustomAction
{
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CustomActionDeleteFiles;
using Xunit;

  // Runs the installer class through the host stand-in (stubs/InstallUtil) on a copy of the DLL in
  // a folder with capitals, which the shortcuts must keep. The desktop is pointed at a temporary
  // home; the Start menu folder is empty under Mono, so its shortcut lands under the current
  // folder, which is the temporary home too.
  public class InstallerDeleteSettingsTests : IDisposable
  {
    readonly string _home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly string _oldDirectory = Environment.CurrentDirectory;

    public InstallerDeleteSettingsTests()
    {
      Directory.CreateDirectory(Path.Combine(_home, "App"));
      File.Copy(typeof(InstallerDeleteSettings).Assembly.Location, Path.Combine(_home, "App", "CustomActionDeleteFiles.dll"));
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

    // InstallUtil.exe [/u] <dll>
    void InstallUtil(params string[] args)
    {
      var main = Assembly.Load("InstallUtil").GetType("InstallUtil.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
      main.Invoke(null, new object[] { args.Concat(new[] { Path.Combine(_home, "App", "CustomActionDeleteFiles.dll") }).ToArray() });
    }

    [Fact]
    public void InstallCreatesBothShortcutsAndKeepsExistingOne()
    {
      InstallUtil();
      var desktop = Shortcuts(DesktopFolder).Single();
      File.WriteAllText(desktop, "old");

      InstallUtil();

      Assert.Equal("old", File.ReadAllText(desktop));
      Assert.Contains("Target=" + Path.Combine(_home, "App") + Path.DirectorySeparatorChar, File.ReadAllText(Shortcuts(ProgramsFolder).Single()));
    }

    [Fact]
    public void UninstallRemovesShortcutsAndSkipsMissingOnes()
    {
      InstallUtil();
      File.Delete(Shortcuts(DesktopFolder).Single());

      InstallUtil("/u");

      Assert.Empty(Shortcuts(ProgramsFolder));
      Assert.Empty(Shortcuts(DesktopFolder));
    }
  }
}
