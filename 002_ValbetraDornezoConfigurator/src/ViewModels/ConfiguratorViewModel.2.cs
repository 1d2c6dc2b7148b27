/*
 * Builds the top-level view model for the configurator window. The constructor takes the view,
 * resolves each child view model from the shared Unity container in InstanceManager, and exposes
 * them as read-only properties for binding. It subscribes to the help view model's two language
 * events to show a restart notice. It also subscribes to the software upgrade view model's
 * UpdateChanged event, which drives the TopMostVM flag. The view is required because the software
 * upgrade view model is given the view's Dispatcher during construction.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Valbetra.Dornezo.Configurator.Policy;
using Microsoft.Practices.Unity;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ConfiguratorViewModel : GalaSoft.MvvmLight.ViewModelBase, IConfiguratorViewModel
    {
        /// <summary>
        /// Source of the Dispatcher property; the constructor rejects null with
        /// ArgumentNullException, so every later read can assume it is set.
        /// </summary>
        private readonly IConfiguratorView view;

        /// <summary>
        /// Backing field for TopMostVM; false until the software upgrade view model reports a state
        /// through UpdateChanged.
        /// </summary>
        private bool topMostVM = false;


        #region private ViewModels

        private readonly IBoardCommunicationViewModel boardCommViewModel;
        private readonly IManualCalibrationViewModel manualCalibrationViewModel;
        private readonly IPlotViewModel plotViewModel;
        private readonly ICalibrationViewModel calibrationViewModel;
        private readonly IAlarmLogViewModel alarmLogViewModel;
        private readonly IDatabaseViewModel databaseViewModel;
        private readonly IHelpViewModel helpViewModel;
        private readonly IMainTabViewModel mainTabViewModel;
        private readonly ISoftwareUpgradeViewModel softwareUpgradeViewModel;
        private readonly IGeneralInformationViewModel generalInformationViewModel;
        private readonly ISettingsViewModel settingsViewModel;
        private readonly ITestViewModel testsViewModel;
        private readonly IDemandModeViewModel demandViewModel;
        private readonly IAlarmsBarViewModel alarmsBar; 

        #endregion

        public ConfiguratorViewModel(IConfiguratorView view)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            this.view = view;

            databaseViewModel = InstanceManager.Container.Resolve<IDatabaseViewModel>();

            helpViewModel = InstanceManager.Container.Resolve<IHelpViewModel>();
            // HelpViewModel reads the helpViewModel field, so these subscriptions must stay after
            // the resolve above or they would dereference null.
            HelpViewModel.LanguageChanged += LanguageChanged;
            HelpViewModel.LanguageChangedNew += LanguageChangedNew;

            mainTabViewModel = InstanceManager.Container.Resolve<IMainTabViewModel>();
            softwareUpgradeViewModel = InstanceManager.Container.Resolve<ISoftwareUpgradeViewModel>();
            alarmLogViewModel = InstanceManager.Container.Resolve<IAlarmLogViewModel>();
            calibrationViewModel = InstanceManager.Container.Resolve<ICalibrationViewModel>();
            plotViewModel = InstanceManager.Container.Resolve<IPlotViewModel>();
            boardCommViewModel = InstanceManager.Container.Resolve<IBoardCommunicationViewModel>();
            manualCalibrationViewModel = InstanceManager.Container.Resolve<IManualCalibrationViewModel>();
            generalInformationViewModel = InstanceManager.Container.Resolve<IGeneralInformationViewModel>();
            settingsViewModel = InstanceManager.Container.Resolve<ISettingsViewModel>();
            testsViewModel = InstanceManager.Container.Resolve<ITestViewModel>();
            demandViewModel = InstanceManager.Container.Resolve<IDemandModeViewModel>();
            alarmsBar = InstanceManager.Container.Resolve<IAlarmsBarViewModel>();

            // Starts with the manual calibration visible and the automatic one hidden. These calls
            // go through property getters backed by the fields resolved above, so they must follow
            // the resolves.
            ManualCalibrationViewModel.IsVisible = true;
            CalibrationViewModel.IsVisible = false;
            softwareUpgradeViewModel.UpdateChanged += UpdateChanged;
            // Dispatcher reads view.Dispatcher, which works only because the view field was
            // assigned at the start of the constructor.
            softwareUpgradeViewModel.Dispatcher = Dispatcher;
        }

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return view.Dispatcher; }
        }

        public IBoardCommunicationViewModel BoardCommViewModel
        {
            get { return boardCommViewModel; }
        }

        public IManualCalibrationViewModel ManualCalibrationViewModel
        {
            get { return manualCalibrationViewModel; }
        }

        public IPlotViewModel PlotViewModel
        {
            get { return plotViewModel; }
        }

        public ICalibrationViewModel CalibrationViewModel
        {
            get { return calibrationViewModel; }
        }

        public IAlarmLogViewModel AlarmLogViewModel
        {
            get { return alarmLogViewModel; }
        }

        public IDatabaseViewModel DatabaseViewModel
        {
            get { return databaseViewModel; }
        }

        public IHelpViewModel HelpViewModel
        {
            get { return helpViewModel; }
        }

        public IMainTabViewModel MainTabViewModel
        {
            get { return mainTabViewModel; }
        }

        public ISoftwareUpgradeViewModel SoftwareUpgradeViewModel
        {
            get { return softwareUpgradeViewModel; }
        }

        public IGeneralInformationViewModel GeneralInformationViewModel
        {
            get { return generalInformationViewModel; }
        }

        public ISettingsViewModel SettingsViewModel
        {
            get { return settingsViewModel; }
        }

        public ITestViewModel TestsViewModel
        {
            get { return testsViewModel; }
        }

        public IDemandModeViewModel DemandModeViewModel
        {
            get { return demandViewModel; }
        }

        public IAlarmsBarViewModel AlarmsBarViewModel
        {
            get { return alarmsBar; }
        }


        /// <summary>
        /// Shows the restart notice in whatever UI culture the thread already has.
        /// </summary>
        private void LanguageChanged()
        {
            CustomMessageBox.Show(Properties.Resources.Main_RestartApplicationMessage,
                Properties.Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Switches the thread's UI culture to newLang only for the duration of the message box,
        /// then restores curLang. Resource lookups that follow CurrentUICulture therefore show the
        /// notice in the newly chosen language without changing the running culture. For example,
        /// with curLang "en-US" and newLang "de-DE", the notice uses the German resources and the
        /// thread returns to en-US afterwards. An unknown culture name makes the CultureInfo
        /// constructor throw before anything is shown.
        /// </summary>
        private void LanguageChangedNew(string curLang, string newLang)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(newLang);
            CustomMessageBox.Show(Properties.Resources.Main_RestartApplicationMessage,
                Properties.Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(curLang);
        }

        /// <summary>
        /// Forwards the software upgrade state directly into TopMostVM, so the binding updates when
        /// an upgrade starts or ends.
        /// </summary>
        private void UpdateChanged(bool state)
        {
            TopMostVM = state;
        }
        
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool TopMostVM
        {
            get { return topMostVM; }
            set
            {
                topMostVM = value;
                RaisePropertyChanged("TopMostVM");
            }
        }
    }
}
