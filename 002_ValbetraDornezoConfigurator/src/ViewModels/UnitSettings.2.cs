/*
 * Plain settings record for one unit type, with no logic of its own. It holds the unit's id and
 * short and full names, four path strings for switches A and B on the left and right, a
 * flow/pressure-drop table and a configuration row. It also holds the high and low calibration
 * flows, a supply-flow imbalance range and a new-calibration flag.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class UnitSettings
    {
        public int UnitId { get; set; }

        public string UnitName { get; set; }
        public string FullUnitName { get; set; }

        public string SwitchBLeftPath { get; set; }

        public string SwitchBRightPath { get; set; }

        public string SwitchALeftPath { get; set; }

        public string SwitchARightPath { get; set; }

        public SystemFlowPressureDropTable SystemFlowPressureDropTable { get; set; }
        
        public Row ConfigarationFlowTable { get; set; }
        
        public int CalibFlowHigh { get; set; }

        public int CalibFlowLow { get; set; }

        public RangeSettingViewModel SupplyFlowImbalance { get; set; }

        public bool NewCalibration { get; set; }
    }
}
