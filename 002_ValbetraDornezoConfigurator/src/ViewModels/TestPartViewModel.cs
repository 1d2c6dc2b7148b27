/*
 * Provides the shared base for the parts of the test tab. Each part gets an upper-cased title from
 * resources based on its CitizenId, a flag saying whether reset is allowed, and an OnReset hook
 * that does nothing unless a part overrides it. The firmware constants are raw numbers that
 * subclasses can compare against device firmware values.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
  using System;
  using NLog;
  using Policy;
  using Properties;

  public class TestPartViewModel : CitizenViewModel
  {
    /// <summary>
    /// Raw firmware numbers, compared as plain uint values. The comment next to each gives its
    /// dotted form.
    /// </summary>
    public readonly uint Version269 = 581; // 2.6.9
    public readonly uint Version277 = 589; // 2.7.7
    public readonly uint Version296 = 608; // 2.9.6
    public readonly uint Version300 = 768; // 3.0.0

    internal ResetSettingsAvailable ResetAvialable { get; }

    public uint FirmwareVersion { get; set; }

    public TestPartViewModel(CitizenId id, ResetSettingsAvailable canReset) : base(id)
    {
      this.Title = GetTitle(id).ToUpper();
      this.ResetAvialable = canReset;
    }

    /// <summary>
    /// An id with no case logs a warning and uses the enum name, which the constructor then
    /// upper-cases.
    /// </summary>
    private static String GetTitle(CitizenId id)
    {
      switch (id)
      {
        case CitizenId.TestBypass:
          return Resources.TestTab_Parts_BypassTitle;
        case CitizenId.TestPreheat:
          return Resources.TestTab_Parts_PreheaterTitle;
        case CitizenId.TestFireDumper:
          return Resources.TestTab_Parts_FireDumper;
        default:
          LogManager.GetCurrentClassLogger().Warn("Title of settings part not support.");
          return id.ToString();
      }
    }

    public String Title { get; }

    public virtual void OnReset()
    {
      //Если нужная нам реализация кого-то наследует, обработать OnReset там.
    }
  }
}
