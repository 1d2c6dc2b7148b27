/*
 * Read-only snapshot of the unit for the diagram view: five temperature texts, CO2 and RH
 * readings, filter, fan, heater and cooler states, the active program flags and the
 * MonitoringAlarms bit set. Only two events lead outward: SaveRequest with raw parameter data and
 * TakeMode with a new BoardBusinessLogicStates value.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Rtdb.Models;
    using System;
    using System.Collections.Generic;

    public interface IDiagramViewModel : IRtdbDependent, ICitizen
    {
        string Termo1 { get; }
        string Termo2 { get; }
        string Termo3 { get; }
        string Termo4 { get; }
        string Termo5 { get; }
        bool IsHeatRecovery { get; }
        bool IsBypass { get; }
        uint CO2Value { get; }
        bool IsCO2Available { get; }
        bool IsCo2 { get; }
        uint RHValue { get; }
        bool IsT5Visible { get; }
        bool IsProgramAuto { get; }
        bool IsProgramManual { get; }
        bool IsProgramWeek { get; }
        bool IsProgramAway { get; }
        bool IsProgramNight { get; }
        uint FilterValue { get; }
        bool IsFilterClog { get; }
        bool IsServoflowComponentDisabled { get; }
        bool IsFilterShown { get; }
        bool IsPreHeater { get; }
        bool IsPreCooler { get; }
        bool IsAfterHeater { get; }
        bool IsAfterCooler { get; }
        uint FanValue { get; }

        int RemainingFilterTime { get; }

        /// <summary>
        /// A flags value, so several alarms can be active at once; test one with HasFlag or a
        /// bitwise AND instead of ==.
        /// </summary>
        MonitoringAlarms Alarms { get; }

        event Action<IEnumerable<ParameterRawData>> SaveRequest;
        event Action<BoardBusinessLogicStates> TakeMode;
    }
}
