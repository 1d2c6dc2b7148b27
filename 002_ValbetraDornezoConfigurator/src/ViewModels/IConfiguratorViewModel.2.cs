/*
 * Root view model contract that hands out one view model per screen or panel, from board
 * communication and calibration to alarms, settings, tests and demand mode, plus a WPF Dispatcher.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    public interface IConfiguratorViewModel
    {
        /// <summary>
        /// WPF objects may only be touched on the thread that owns their Dispatcher, so work
        /// arriving on other threads has to go through Invoke or BeginInvoke.
        /// </summary>
        System.Windows.Threading.Dispatcher Dispatcher { get; }

        IBoardCommunicationViewModel BoardCommViewModel { get; }

        IManualCalibrationViewModel ManualCalibrationViewModel { get; }

        IPlotViewModel PlotViewModel { get; }

        ICalibrationViewModel CalibrationViewModel { get; }

        IAlarmLogViewModel AlarmLogViewModel { get; }

        IDatabaseViewModel DatabaseViewModel { get; }

        IHelpViewModel HelpViewModel { get; }

        IMainTabViewModel MainTabViewModel { get; }

        ISoftwareUpgradeViewModel SoftwareUpgradeViewModel { get; }

        IGeneralInformationViewModel GeneralInformationViewModel { get; }

        ISettingsViewModel SettingsViewModel { get; }

        ITestViewModel TestsViewModel { get; }
        IDemandModeViewModel DemandModeViewModel { get; }

        IAlarmsBarViewModel AlarmsBarViewModel { get; }
    }
}
