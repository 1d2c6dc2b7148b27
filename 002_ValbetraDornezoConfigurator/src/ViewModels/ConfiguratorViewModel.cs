/*
 * Builds the configurator's top-level view model. The constructor resolves each child view model
 * from InstanceManager.Container and exposes it as a get-only property for binding. The class also
 * holds the factory reset flags and a top-most flag that bound views read, and hands out the
 * view's Dispatcher. Board info and software upgrade notifications both go to UpdateChanged, which
 * copies their state into TopMostVM and clears IsFactoryReset. A view must be passed to the
 * constructor, since Dispatcher reads through it on every access.
 */
using System;
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Rtdb;
using System.ComponentModel;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using GalaSoft.MvvmLight;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ConfiguratorViewModel : ViewModelBase, IConfiguratorViewModel
    {
        /// <summary>
        /// Kept only so Dispatcher can read from it; it is never null after construction because
        /// the constructor rejects null.
        /// </summary>
        private readonly IConfiguratorView _view;
        /// <summary>
        /// Backing fields for the factory reset flag and its two step flags; each setter stores the
        /// value and raises its notification even when the value is unchanged.
        /// </summary>
        private bool _isfactoryreset;
        private bool _isfactoryreset1;
        private bool _isfactoryreset2;
        /// <summary>
        /// Written only by UpdateChanged, with the state reported by board info or software
        /// upgrade.
        /// </summary>
        private bool _topMostVm;

        #region Constructor

        public ConfiguratorViewModel(IConfiguratorView view)
        {
            // Rejecting null here keeps Dispatcher, which dereferences the view on every read,
            // from failing later.
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            _view = view;

            
            // All children are resolved before any events are wired, so the subscriptions below
            // can rely on BoardInfoViewModal and SoftwareUpgradeViewModel being set.
            BoardInfoViewModal = InstanceManager.Container.Resolve<IBoardInfoViewModal>();
            DatabaseViewModel = InstanceManager.Container.Resolve<IDatabaseViewModel>();
            HelpViewModel = InstanceManager.Container.Resolve<IHelpViewModel>();
            MainTabViewModel = InstanceManager.Container.Resolve<IMainTabViewModel>();
            SoftwareUpgradeViewModel = InstanceManager.Container.Resolve<ISoftwareUpgradeViewModel>();
            AlarmLogViewModel = InstanceManager.Container.Resolve<IAlarmLogViewModel>();
            CalibrationViewModel = InstanceManager.Container.Resolve<ICalibrationViewModel>();
            PlotViewModel = InstanceManager.Container.Resolve<IPlotViewModel>();
            BoardCommViewModel= InstanceManager.Container.Resolve<IBoardCommunicationViewModel>();
            ManualCalibrationViewModel = InstanceManager.Container.Resolve<IManualCalibrationViewModel>();
            GeneralInformationViewModel= InstanceManager.Container.Resolve<IGeneralInformationViewModel>(); 
            SettingsViewModel = InstanceManager.Container.Resolve<ISettingsViewModel>();
            TestsViewModel = InstanceManager.Container.Resolve<ITestViewModel>();
            DemandModeViewModel = InstanceManager.Container.Resolve<IDemandModeViewModel>();
            AlarmsBarViewModel= InstanceManager.Container.Resolve<IAlarmsBarViewModel>();
            
            

            // The manual calibration view starts visible and the other calibration view starts
            // hidden.
            ManualCalibrationViewModel.IsVisible = true;
            CalibrationViewModel.IsVisible = false;
            // Both sources feed the same handler, so whichever one reported last decides
            // TopMostVM.
            this.BoardInfoViewModal.UpdateChanged += UpdateChanged;
            SoftwareUpgradeViewModel.UpdateChanged += UpdateChanged;
            // Passes on the view's dispatcher as read through the Dispatcher property at this
            // moment.
            SoftwareUpgradeViewModel.Dispatcher = Dispatcher;
        }

       
        #endregion

        #region Properties


            
        public bool IsFactoryResetStep1
        {
            get { return _isfactoryreset1; }
            set
            {
                _isfactoryreset1 = value;
                RaisePropertyChanged("IsFactoryResetStep1");
            }
        }

        public bool IsFactoryResetStep2
        {
            get { return _isfactoryreset2; }
            set
            {
                _isfactoryreset2 = value;
                RaisePropertyChanged("IsFactoryResetStep2");
            }
        }

        /// <summary>
        /// Derived from IsFactoryReset with no backing field, so the IsFactoryReset setter raises
        /// this property's change notification as well.
        /// </summary>
        public bool IsNotFactoryReset { get { return !IsFactoryReset; }}

        public bool TopMostVM
        {
            get { return _topMostVm; }
            set
            {
                _topMostVm = value;
                RaisePropertyChanged("TopMostVM");
            
            }
        }

        public bool IsFactoryReset
        {
            get { return _isfactoryreset; }
            set
            {
                _isfactoryreset = value;
                RaisePropertyChanged("IsFactoryReset");
                RaisePropertyChanged("IsNotFactoryReset");
            }
        }

        /// <summary>
        /// Read from the view on each access rather than cached.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return _view.Dispatcher; }
        }

        #endregion
        public IBoardCommunicationViewModel BoardCommViewModel { get; }

        public IManualCalibrationViewModel ManualCalibrationViewModel { get; }

        public IPlotViewModel PlotViewModel { get; }

        public ICalibrationViewModel CalibrationViewModel { get; }

        public IAlarmLogViewModel AlarmLogViewModel { get; }

        public IDatabaseViewModel DatabaseViewModel { get; }

        public IHelpViewModel HelpViewModel { get; }

        public IMainTabViewModel MainTabViewModel { get; }

        public ISoftwareUpgradeViewModel SoftwareUpgradeViewModel { get; }

        public IGeneralInformationViewModel GeneralInformationViewModel { get; }

        public ISettingsViewModel SettingsViewModel { get; }

        public ITestViewModel TestsViewModel { get; }

        public IDemandModeViewModel DemandModeViewModel { get; }

        public IAlarmsBarViewModel AlarmsBarViewModel { get; }

        public IBoardInfoViewModal BoardInfoViewModal { get; }

        /// <summary>
        /// A board info or firmware update sets the top-most flag and always leaves factory reset
        /// mode. The step 1 and step 2 flags are not changed here.
        /// </summary>
        private void UpdateChanged(bool state)
        {
            TopMostVM = state;
            IsFactoryReset = false;
        }


    }
}
