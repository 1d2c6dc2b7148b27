/*
 * History chart contract. It loads IHistoryStorage logs through ILogViewModel, holds a chart, a
 * live chart and statistics, and takes single HistoryLogEntry items through UpdateChart.
 * SetDepending passes in the DataManager. LoadRequest names the parameters to load, SaveRequest
 * and RestoreToDefaults carry ParameterRawData, and WatchChanged carries no data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IPlotViewModel : ILogViewModel<IHistoryStorage>, ICitizen, Core.IObserver
    {
        bool DemoMode { get; set; }

        ChartViewModel Chart { get; }
        ChartViewModel ChartLive { get; }

        HistoryStatisticViewModel Statistic { get; }

        ICommand ImportCsvCommand { get; }
        ICommand SaveCommand { get; }
        ICommand SaveIntervalCommand { get; }
        ICommand ViewCommand { get; }
        ICommand WatchCommand { get; }

        void SetDepending(DataManager dataManager);
        void UpdateChart(HistoryLogEntry obj);

        #region Events

        event Action<IEnumerable<ParameterRawData>> SaveRequest;

        event Action WatchChanged;

        event Action<IEnumerable<Rtdb.ParameterNames>> LoadRequest;

        event Action<IEnumerable<ParameterRawData>> RestoreToDefaults;

        #endregion

    }
}
