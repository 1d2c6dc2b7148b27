/*
 * Specifies what a diagram view reads: FilterValue, FanValue, RHValue and CO2Value, five
 * temperature strings, MonitoringAlarms, flags for which components are present, the active
 * program and filter state, and RemainingFilterTime. Every property is read-only. The two events
 * send data back, TakeMode with a BoardBusinessLogicStates value and SaveRequest with
 * ParameterRawData.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IDiagramViewModel: IRtdbDependent, ICitizen
    {
        uint FilterValue { get; }
        uint FanValue { get; }
        uint RHValue { get; }
        uint CO2Value { get; }

        string Termo1 { get; }
        string Termo2 { get; }
        string Termo3 { get; }
        string Termo4 { get; }
        string Termo5 { get; }

        MonitoringAlarms Alarms { get; }

        bool IsPreHeater { get; }
        bool IsPreCooler { get; }
        bool IsHeatRecovery { get; }
        bool IsAfterHeater { get; }

        bool IsCO2Available { get; }
        bool IsT5Visible { get; }

        /// <summary>
        /// These are five separate flags rather than one enum value, so the contract itself does
        /// not stop more than one from being true.
        /// </summary>
        bool IsProgramNight { get; }
        bool IsProgramAway { get; }
        bool IsProgramWeek { get; }
        bool IsProgramAuto { get; }
        bool IsProgramManual { get; }

        bool IsFilterClog { get; }

        bool IsBypass { get; }
        bool IsFilterShown { get; }

        int RemainingFilterTime { get; }

        bool IsServoflowComponentDisabled { get; }
        bool IsCo2 { get; }

        event Action<BoardBusinessLogicStates> TakeMode;
        event Action<IEnumerable<ParameterRawData>> SaveRequest;
    }
}
