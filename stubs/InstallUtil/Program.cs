// Stand-in for the installer host (InstallUtil.exe). Mono's installutil runs Install and
// Uninstall without setting Installer.Context, so a custom action that reads its "assemblypath"
// parameter gets nothing there. This host loads the assembly, hands each [RunInstaller(true)]
// class the Context the Windows host gives it, and runs Install, or Uninstall with /u.
namespace InstallUtil
{
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

  static class Program
  {
    static int Main(string[] args)
    {
      bool uninstall = args.Length == 2 && (args[0] == "/u" || args[0] == "/uninstall");
      string path = Path.GetFullPath(args[args.Length - 1]);
      foreach (Type type in Assembly.LoadFrom(path).GetTypes())
      {
        var attribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
        if (attribute == null || !attribute.RunInstaller)
        {
          continue;
        }

        var installer = (Installer)Activator.CreateInstance(type);
        // Set as given: Mono's InstallContext(logFile, commandLine) lowercases the values it parses.
        installer.Context = new InstallContext();
        installer.Context.Parameters["assemblypath"] = path;
        if (uninstall)
        {
          installer.Uninstall(new Hashtable());
        }
        else
        {
          installer.Install(new Hashtable());
        }
      }
      return 0;
    }
  }
}
