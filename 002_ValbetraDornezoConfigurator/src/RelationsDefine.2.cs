/*
 * Maps the application's interfaces to concrete types in a Unity container and must run once,
 * before anything is resolved. Most registrations use ContainerControlledLifetimeManager, so each
 * such type has one instance per container, shared by every consumer. The splash, password and
 * configurator views and the password view model have no lifetime manager, so each Resolve builds
 * a new object. Several objects are created or resolved during registration so that one instance
 * can serve more than one key. The action distributor is reused as INotifier, and the constant
 * storage is handed to the real-time database.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator
{
    public sealed class RelationsDefine
    {
        public void Designate(UnityContainer container)
        {
            // Registered as a singleton first, so the Resolve on the next line creates the one
            // instance that IActionDistributor will always return.
            container.RegisterType<IActionDistributor, ActionDistributor>(new ContainerControlledLifetimeManager());
            var actionDistributor = container.Resolve<IActionDistributor>() as ActionDistributor;
            // The same object is exposed as INotifier, so notifications and observer registrations
            // go through a single distributor. Resolving INotifier never builds a second one.
            container.RegisterInstance<INotifier>(actionDistributor);

            container.RegisterType<IAccountManager, AccountManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPoliceman, Policeman>(new ContainerControlledLifetimeManager());
            container.RegisterType<IXmlRtdbHandler, XmlRtdbHandler>(new ContainerControlledLifetimeManager());

            // The storage is created by hand so that exactly this instance is passed to
            // RealTimeDataBase and also registered under its concrete type. Anything resolving
            // RtdbConstStorage therefore sees the database's storage.
            var rtdbStorage = new RtdbConstStorage();
            container.RegisterInstance(rtdbStorage, new ContainerControlledLifetimeManager());
            // Registered under the concrete RealTimeDataBase type, inferred from the argument, not
            // under an interface.
            var rtdb = new RealTimeDataBase(rtdbStorage);
            container.RegisterInstance(rtdb, new ContainerControlledLifetimeManager());

            // The view model is constructed here, during registration, rather than on first
            // resolve.
            container.RegisterInstance(new WeekProgramEditorViewModel(), new ContainerControlledLifetimeManager());
            // No lifetime manager is given, so every Resolve creates a new window. This matters
            // because a closed WPF window cannot be shown again.
            container.RegisterType<ISplashView, SplashWindow>();
            container.RegisterType<IPasswordView, PasswordWindow>();

            container.RegisterType<IConfiguratorView, ConfiguratorWindow>();
            container.RegisterType<ISplashViewModel, SplashViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IConfiguratorViewModel, ConfiguratorViewModel>(new ContainerControlledLifetimeManager());
            // Unlike the neighbouring view models, this one is transient, so each password dialog
            // gets a fresh view model.
            container.RegisterType<IPasswordViewModel, PasswordViewModel>();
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
            // Registered by concrete type only. Resolving GeneralController returns one shared
            // instance.
            container.RegisterType<GeneralController>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISystemSettings, SystemSettings>(new ContainerControlledLifetimeManager());
        }
    }
}
