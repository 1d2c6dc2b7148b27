/*
 * Gathers the configurator's view models, one property each for alarms, board info, calibration,
 * database, plots, settings, tests and others, so code holding this one object can reach any of
 * them. IsFactoryReset is the only settable member.
 */
using System.Windows.Threading;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IConfiguratorViewModel
    {
        bool IsFactoryReset { get; set; }
        /// <summary>
        /// The WPF Dispatcher, for code off the UI thread that must marshal work onto it.
        /// </summary>
        Dispatcher Dispatcher { get; }
        IAlarmLogViewModel AlarmLogViewModel { get; }
        IAlarmsBarViewModel AlarmsBarViewModel { get; }
        IBoardCommunicationViewModel BoardCommViewModel { get; }
        IBoardInfoViewModal BoardInfoViewModal { get; }
        ICalibrationViewModel CalibrationViewModel { get; }
        IDatabaseViewModel DatabaseViewModel { get; }
        IGeneralInformationViewModel GeneralInformationViewModel { get; }
        IHelpViewModel HelpViewModel { get; }
        IMainTabViewModel MainTabViewModel { get; }
        IManualCalibrationViewModel ManualCalibrationViewModel { get; }
        IPlotViewModel PlotViewModel { get; }
        ISettingsViewModel SettingsViewModel { get; }
        ISoftwareUpgradeViewModel SoftwareUpgradeViewModel { get; }
        ITestViewModel TestsViewModel { get; }
        IDemandModeViewModel DemandModeViewModel { get; }
    }
}
