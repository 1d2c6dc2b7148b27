/*
 * Declares the calibration screen contract: log entries from an ICalibrationStorage, exhaust-flow
 * and supply-imbalance values each kept with its own minimum and maximum, a progress value and a
 * fan status view model. Initial, weekly, exit and write commands sit next to the InitStart,
 * WeekStart, Exit and RequestWriteData events.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb.Logs;
    using System.Collections.Generic;
    using System.Windows.Input;

    public interface ICalibrationViewModel : ILogViewModel<ICalibrationStorage>, ICitizen, IObserver, IRtdbDependent
    {
        IEnumerable<CalibrationEntryViewModel> Entries { get; }
        /// <summary>
        /// Value, minimum and maximum are all settable on their own, so nothing in this contract
        /// keeps a value inside its range.
        /// </summary>
        int NormalFlowExVal { get; set; }
        int NormalFlowExMin { get; set; }
        int NormalFlowExMax { get; set; }
        

        int ProgressValue { get; }
        double SupFlotImbVal { get; set; }
        double SupFlotImbMax { get; set; }
        double SupFlotImbMin { get; set; }
        bool IsVisible { get; set; }

        bool IsPerforming { get; }

        CalibrationFansStatusViewModel FansStatus { get; }

        /// <summary>
        /// Carries a uint and an int per write request.
        /// </summary>
        event Action<uint, int> RequestWriteData;
        event Action InitStart;
        event Action WeekStart;
        event Action Exit;

        void ChangeExFlow();

        ICommand InitialCommand { get; }
        ICommand WeeklyCommand { get; }
        ICommand ExitCommand { get; }

        ICommand WriteDataCommand { get; }
    }
}
