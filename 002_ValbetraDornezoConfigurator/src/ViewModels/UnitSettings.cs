// ReSharper disable once CheckNamespace

using Valbetra.Dornezo.Configurator.Utils;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
  using Models;

  /// <summary>
  /// Holds per-unit data. PreheatTestViewModel fetches it with GetUnitSettings for the current
  /// unit.
  /// </summary>
  public class UnitSettings
  {
    public bool NewCalibration { get; set; }
    public int CalibFlowHigh { get; set; }
    public int CalibFlowLow { get; set; }
    public int UnitId { get; set; }
    public RangeSettingViewModel SupplyFlowImbalance { get; set; }
    public Row ConfigarationFlowTable { get; set; }
    public string FullUnitName { get; set; }
    public bool EnaPreheater { get; set; }
    public bool EnaFirePlace { get; set; }

    /// <summary>
    /// The preheater test treats -1 as no limit. Any other value is compared with T1 using a strict
    /// greater-than.
    /// </summary>
    public int PreheaterLimit { get; set; }
    public string SwitchALeftPath { get; set; }
    public string SwitchARightPath { get; set; }

    public string SwitchBLeftPath { get; set; }
    public string SwitchBRightPath { get; set; }
    public string UnitName { get; set; }

    public SystemFlowPressureDropTable SystemFlowPressureDropTable { get; set; }

    public RtbdXmlImportResult rtdb { get; set; }
  }
}
