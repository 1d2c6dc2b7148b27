/*
 * Maps each interface the configurator resolves to its concrete class in the Unity container,
 * choosing per mapping between one shared instance and a new object per Resolve. Program calls
 * Designate once, before resolving anything. A few objects are built or resolved during
 * registration itself, so their order inside the method matters.
 */
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Unity;
using Unity.Lifetime;

namespace Valbetra.Dornezo.Configurator
{

    public sealed class RelationsDefine
    {

        /// <summary>
        /// Mappings given a ContainerControlledLifetimeManager yield one instance per container,
        /// built on first Resolve; mappings without one build a new object on each Resolve.
        /// </summary>
        public void Designate(UnityContainer container)
        {
            //  actions distribution
            container.RegisterType<IActionDistributor, ActionDistributor>(
                new ContainerControlledLifetimeManager());
            // Resolving here, after the singleton mapping, and registering the result as INotifier
            // makes both interfaces return the very same ActionDistributor object. The cast relies
            // on IActionDistributor mapping to ActionDistributor, as registered just above.
            var notifier = (ActionDistributor)container.Resolve<IActionDistributor>();
            container.RegisterInstance<INotifier>(notifier);

            // user rights
            container.RegisterType<IAccountManager, AccountManager>(
                new ContainerControlledLifetimeManager());
            container.RegisterType<IPoliceman, Policeman>(
                new ContainerControlledLifetimeManager());

            // reading and updating config
            container.RegisterType<IXmlRtdbHandler, XmlRtdbHandler>(
                new ContainerControlledLifetimeManager());

            // RTDB
            var storage = new RtdbConstStorage();
            // Registered under its concrete type and created first because the database below
            // takes it in its constructor, so resolving RtdbConstStorage yields the storage that
            // RealTimeDataBase wraps.
            container.RegisterInstance(storage, new ContainerControlledLifetimeManager());
            var RTDB = new RealTimeDataBase(storage);
            container.RegisterInstance(RTDB, new ContainerControlledLifetimeManager());

            // Unlike the RegisterType mappings, this view model is constructed right now, during
            // Designate, and that one object is handed out on every Resolve.
            container.RegisterInstance(new WeekProgramEditorViewModel(), new ContainerControlledLifetimeManager());
           
            // Windows stay transient: each Resolve gives a new window, since a closed WPF Window
            // cannot be shown again.
            container.RegisterType<ISplashView, SplashWindow>();
            container.RegisterType<IPasswordView, PasswordWindow>();
            container.RegisterType<IFactoryResetWindow, FactoryResetWindow>();
            container.RegisterType<IConfiguratorView, ConfiguratorWindow>();
            container.RegisterType<ISplashViewModel, SplashViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IConfiguratorViewModel, ConfiguratorViewModel>(new ContainerControlledLifetimeManager());
            // The password and factory-reset view models are transient too, so each dialog starts
            // from a fresh view model.
            container.RegisterType<IPasswordViewModel, PasswordViewModel>();
            container.RegisterType<IFactoryResetViewModel, PasswordFactoryResetViewModel>();
            container.RegisterType<IDatabaseViewModel, DatabaseViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IHelpViewModel, HelpViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IMainTabViewModel, MainTabViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDiagramViewModel, DiagramViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IGeneralInformationViewModel, GeneralInformationViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IBoardInfoViewModal, BoardInfoViewModal>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISoftwareUpgradeViewModel, SoftwareUpgradeViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAlarmLogViewModel, AlarmLogViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICalibrationViewModel, CalibrationViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPlotViewModel, PlotViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IBoardCommunicationViewModel, BoardCommunicationViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IManualCalibrationViewModel, ManualCalibrationViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISettingsViewModel, SettingsViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<ITestViewModel, TestViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDemandModeViewModel, DemandModeViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAlarmsBarViewModel, AlarmsBarViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDeviceRunner, DeviceRunner>(new ContainerControlledLifetimeManager());
            // Registered by its own class rather than an interface, so callers must Resolve
            // GeneralController directly to get the shared instance.
            container.RegisterType<GeneralController>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISystemSettings, SystemSettings>(new ContainerControlledLifetimeManager());
        }
    }
}
