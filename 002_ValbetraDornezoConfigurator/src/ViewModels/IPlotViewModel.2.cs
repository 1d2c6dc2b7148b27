/*
 * Chart screen contract for history logs: it loads an IHistoryStorage through the log members and
 * shows a statistic, a history chart and a live chart. UpdateChart takes one HistoryLogEntry per
 * call, SaveRequest carries raw parameter writes, and WatchChanged and ChangedAB signal state
 * changes.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb.Logs;
    using Valbetra.Dornezo.Rtdb.Models;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    public interface IPlotViewModel : ILogViewModel<IHistoryStorage>, ICitizen, Core.IObserver
    {
        ICommand SaveCommand { get; }

        ICommand WatchCommand { get; }

        ICommand SaveIntervalCommand { get; }

        ICommand ViewCommand { get; }

        ICommand ImportCsvCommand { get; }

        bool DemoMode { get; set; }

        HistoryStatisticViewModel Statistic { get; }

        ChartViewModel Chart { get; }

        void UpdateChart(HistoryLogEntry obj);

        ChartViewModel ChartLive { get; }

        event Action WatchChanged;

        event Action ChangedAB;

        /// <summary>
        /// Takes the DataManager from outside, the same way ISettingsViewModel and ITestViewModel
        /// do.
        /// </summary>
        void SetDepending(DataManager dataManager);

        event Action<IEnumerable<ParameterRawData>> SaveRequest; 
    }
}
