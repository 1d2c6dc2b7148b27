// Stand-in for the Windows shell's COM library IWshRuntimeLibrary (Windows Script Host):
// only the shortcut object the installer custom action uses. Save() writes a small text file
// at the shortcut path naming the target and the working folder.
namespace IWshRuntimeLibrary
{
using System.IO;

  public interface IWshShortcut
  {
    string FullName { get; }
    string TargetPath { get; set; }
    string WorkingDirectory { get; set; }
    void Save();
  }

  public class WshShell
  {
    public object CreateShortcut(string pathLink)
    {
      return new Shortcut(pathLink);
    }

    class Shortcut : IWshShortcut
    {
      public Shortcut(string fullName)
      {
        FullName = fullName;
      }

      public string FullName { get; }
      public string TargetPath { get; set; }
      public string WorkingDirectory { get; set; }

      public void Save()
      {
        File.WriteAllText(FullName, "Target=" + TargetPath + "\nWorkingDirectory=" + WorkingDirectory + "\n");
      }
    }
  }
}
