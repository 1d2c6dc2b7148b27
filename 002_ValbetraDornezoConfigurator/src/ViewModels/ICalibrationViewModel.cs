/*
 * Calibration screen contract. It loads calibration logs through ILogViewModel over an
 * ICalibrationStorage and shows fan status and a progress value. Commands for initial, weekly,
 * exit and data writing sit beside the InitStart, WeekStart, Exit and RequestWriteData events,
 * which carry requests out of the view model; RequestWriteData carries a uint and an int. Supply
 * flow imbalance is held as double max, min and value, and normal exhaust flow as int max, min and
 * value. ChangeExFlow takes no arguments.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ICalibrationViewModel : ILogViewModel<ICalibrationStorage>, ICitizen, Core.IObserver, IRtdbDependent
    {
        bool IsPerforming { get; }

        bool IsVisible { get; set; }

        CalibrationFansStatusViewModel FansStatus { get; }

        double SupFlotImbMax { get; set; }

        double SupFlotImbMin { get; set; }

        double SupFlotImbVal { get; set; }

        ICommand ExitCommand { get; }

        ICommand InitialCommand { get; }

        ICommand WeeklyCommand { get; }

        ICommand WriteDataCommand { get; }

        IEnumerable<CalibrationEntryViewModel> Entries { get; }

        int NormalFlowExMax { get; set; }

        int NormalFlowExMin { get; set; }

        int NormalFlowExVal { get; set; }

        int ProgressValue { get; }

        void ChangeExFlow();

        event Action Exit;

        event Action InitStart;

        event Action<uint, int> RequestWriteData;

        event Action WeekStart;
    }
}
