/*
 * Runs as an installer class: on install it does the base installation and then creates shortcuts
 * to the product executable on the desktop and in a Start Menu Programs subfolder, and on
 * uninstall it does the base uninstall and then deletes those same shortcut files. The executable
 * is expected in the folder that holds this installer assembly. Shortcuts are written through WSH
 * COM shortcut objects, and an existing shortcut file is never overwritten. Every step appends
 * timestamped lines to a log file through AddToLog. Shortcut errors are caught and logged, so they
 * never abort the install or uninstall.
 */
namespace CustomActionDeleteFiles
{
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Security.Policy;
using IWshRuntimeLibrary;

[RunInstaller(true)]
  public partial class InstallerDeleteSettings : Installer
  {
    public InstallerDeleteSettings()
    {
      try
      {
        InitializeComponent();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Opens the fixed log file in append mode on each call, creating it if absent, and writes one
    /// line of the form "timestamp: message". A write failure is reported only to the console and
    /// is not rethrown, so logging can never stop the installer.
    /// </summary>
    void AddToLog(string message)
    {
      string logPath = @"E:\log.txt";

      try
      {
        using (StreamWriter sw = new StreamWriter(logPath, true))
        {
          // DateTime.Now is formatted with the current culture and local time.
          sw.WriteLine($"{DateTime.Now}: {message}");
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine("Error writing to log file: " + ex.Message);
      }
    }

    readonly string[] _newfiles = new[]
    {
      "CustomerSettings.xml", 
      "DefaultRtdb_352426_HCH5 MKII_E.xml"            ,
      "DefaultRtdb_352427_HCH8 MKII_D.xml"             ,
      "DefaultRtdb_352441_HCV300 ALU_I.xml"             ,
      "DefaultRtdb_352442_HCV500 ALU_H.xml"                ,
      "DefaultRtdb_352443_HCV700 ALU_G.xml"            ,
      "DefaultRtdb_352444_HCC 2 ALU_I.xml"             ,
      "DefaultRtdb_352444_HCC 2 E1_H.xml"              ,
      "DefaultRtdb_352444_HCC 2 PLA_J.xml"             ,
      "DefaultRtdb_352444_HCC260 P1-E1_F.xml"             ,
      "DefaultRtdb_352444_HCC260 P1_H.xml"              ,
      "DefaultRtdb_352444_HCC360 E1_G.xml"              ,
      "DefaultRtdb_352444_HCC360 P2_G.xml"             ,
      "DefaultRtdb_352444_RCC220 P2_A.xml"             ,
      "DefaultRtdb_352480_HCV400 E1_I.xml"             ,
      "DefaultRtdb_352480_HCV400 P1-E1_F.xml"              ,
      "DefaultRtdb_352480_HCV400 P1_I.xml"              ,
      "DefaultRtdb_352480_HCV400 P2_I.xml"              ,
      "DefaultRtdb_352480_HCV460 E1_G.xml"            ,
      "DefaultRtdb_352480_HCV460 P2_K.xml"            ,
      "DefaultRtdb_352482_RCV320 E1_E.xml"          ,
      "DefaultRtdb_352482_RCV320 P1_C.xml"             ,
      "DefaultRtdb_352482_RCV320 P2_G.xml"             ,
      "Unit_HCC 2 ALU_I.xml"           ,
      "Unit_HCC 2 E1_H.xml" ,
      "Unit_HCC 2 PLA_J.xml",
      "Unit_HCC260 P1-E1_F.xml"  ,
      "Unit_HCC260 P1_H.xml"             ,
      "Unit_HCC360 E1_G.xml"            ,
      "Unit_HCC360 P2_G.xml"         ,
      "Unit_HCH5 MKII_E.xml"            ,
      "Unit_HCH8 MKII_D.xml"             ,
      "Unit_HCV300 ALU_I.xml"            ,
      "Unit_HCV400 E1_I.xml"           ,
      "Unit_HCV400 P1-E1_F.xml"           ,
      "Unit_HCV400 P1_I.xml"            ,
      "Unit_HCV400 P2_I.xml"            ,
      "Unit_HCV460 E1_G.xml"           ,
      "Unit_HCV460 P2_K.xml"          ,
      "Unit_HCV500 ALU_H.xml"          ,
      "Unit_HCV700 ALU_G.xml"            ,
      "Unit_RCC220 P2_A.xml"           ,
      "Unit_RCV320 E1_E.xml"             ,
      "Unit_RCV320 P1_C.xml"            ,
      "Unit_RCV320 P2_G.xml" 
    };

    /// <summary>
    /// The base install runs first, so shortcuts are created only if it returns without throwing.
    /// Errors inside RestoreShortcuts are caught there and do not roll back the install.
    /// </summary>
    public override void Install(System.Collections.IDictionary stateSaver)
    {
      AddToLog("Install");
      base.Install(stateSaver);

      // Restore shortcuts after installation
      RestoreShortcuts();
    }

    /// <summary>
    /// If the base uninstall throws, RemoveShortcuts is never reached and the shortcuts stay.
    /// </summary>
    public override void Uninstall(System.Collections.IDictionary savedState)
    {
      AddToLog("Uninstall");
      base.Uninstall(savedState);
      RemoveShortcuts();
    }

    void RestoreShortcuts()
    {
      try
      {
        AddToLog("RestoreShortcuts");    

        // The "assemblypath" parameter is the full path of this installer assembly, and its
        // directory is used as the folder holding the executable.
        string targetDir = Path.GetDirectoryName(Context.Parameters["assemblypath"]);

        string exeName = "ZalbelixControl.exe";
        string productName = "Zalbelix";

        // Writes every installer context parameter to the log as "key: value", which records what
        // the installer passed in.
        foreach (string s in Context.Parameters.Keys)
        {
          string y = Context.Parameters[s];
          AddToLog(s + ": " + y);
        }

        AddToLog(targetDir);
        AddToLog(productName);

        string desktopShortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        // The Start Menu shortcut goes into a product subfolder under Programs, which
        // CreateShortcut creates if it is missing.
        string startMenuShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", productName);
        AddToLog(desktopShortcutPath);
        AddToLog(startMenuShortcutPath);

        // The desktop and Start Menu shortcuts get different file names. RemoveShortcuts must use
        // the same folder and name pairs, or it will leave files behind.
        CreateShortcut(desktopShortcutPath, productName, targetDir, exeName);
        CreateShortcut(startMenuShortcutPath, "Zalbelix Control", targetDir, exeName);
      }
      catch (Exception ex)
      {
        Console.WriteLine("Error restoring shortcuts: " + ex.Message);
        AddToLog("Error restoring shortcuts: " + ex.Message);
      }
    }

    /// <summary>
    /// Deletes only the two .lnk files and never the Start Menu subfolder itself. If the first
    /// deletion throws, the catch below skips the second one.
    /// </summary>
    void RemoveShortcuts()
    {
      AddToLog("RemoveShortcuts");
      

      try
      {
        string productName = "Zalbelix";

        string desktopShortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        string startMenuShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", productName);

        DeleteShortcut(desktopShortcutPath, productName);
        DeleteShortcut(startMenuShortcutPath, "Zalbelix Control");
      }
      catch (Exception ex)
      {
        Console.WriteLine("Error removing shortcuts: " + ex.Message);
        AddToLog("Error removing shortcuts: " + ex.Message);
      }
    }

    /// <summary>
    /// productName here is the shortcut file name without its extension. For example, folder D and
    /// name N give D\N.lnk, which targets targetDir\exeName and starts in targetDir.
    /// </summary>
    void CreateShortcut(string folderPath, string productName, string targetDir, string exeName)
    {
      // Ensure the directory exists
      if (!Directory.Exists(folderPath))
      {
        Directory.CreateDirectory(folderPath);
      }

      // Combine the folder path and shortcut name
      string shortcutPath = Path.Combine(folderPath, productName + ".lnk");

      // Combine the target directory and executable name
      string targetPath = Path.Combine(targetDir, exeName);

      AddToLog(shortcutPath);
      
      // Save the shortcut to disk
      if (!System.IO.File.Exists(shortcutPath))
      {
        IWshRuntimeLibrary.WshShell shell = new WshShell();
        // CreateShortcut only builds the shortcut object in memory; nothing reaches disk until
        // Save is called.
        IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
        shortcut.TargetPath = targetPath;
        shortcut.WorkingDirectory = targetDir;
        shortcut.Save();
        Console.WriteLine("Shortcut created: " + shortcutPath);
        AddToLog("Shortcut created: " + shortcutPath);
      }
      
    }

    void DeleteShortcut(string folderPath, string productName)
    {
      string shortcutPath = Path.Combine(folderPath, productName + ".lnk");
      // A missing shortcut is not an error. An exception from Delete propagates to the caller's
      // catch.
      if (System.IO.File.Exists(shortcutPath))
      {
        System.IO.File.Delete(shortcutPath);
        Console.WriteLine("Deleted shortcut: " + shortcutPath);
        AddToLog("Deleted shortcut: " + shortcutPath);
      }
    }

    /// <summary>
    /// When disposing explicitly, this releases the designer container before base cleanup runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
