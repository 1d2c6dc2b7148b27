/*
 * Starts the configurator: it sets the UI culture, creates the WPF App, hooks a domain-wide
 * exception handler, fills the Unity container through RelationsDefine, wires eight view models as
 * observers of the action distributor and runs the splash window. An exception thrown during that
 * startup is logged through NLog and shown in a message box instead of escaping Main.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using NLog;
using Unity;

namespace Valbetra.Dornezo.Configurator
{
    class Program
    {
        [STAThread]
        internal static void Main(string[] args)
        {
            // Entry to the application
            try
            {
                // Define Languages
                InitializeCultures();

                var app = new Valbetra.Dornezo.Configurator.App();

                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

                var container = InstanceManager.Container;

                // Designate relations between Interfaces and classes
                var relationDefiner = new RelationsDefine();
                // This must come before every Resolve below, because the interfaces have no
                // mappings until Designate registers them.
                relationDefiner.Designate(container);

                //  create splash window
                var splashVM = container.Resolve<ISplashViewModel>();
                var splashWindow = (SplashWindow)container.Resolve<ISplashView>();
                splashWindow.SetViewModel(splashVM);

                var distributor = container.Resolve<IActionDistributor>();
                // Each of these view models is registered as a singleton, so the instance
                // subscribed here is the same one the UI later resolves and binds.
                distributor.RegisterObserver(container.Resolve<IAlarmLogViewModel>());
                distributor.RegisterObserver(container.Resolve<IPlotViewModel>());
                distributor.RegisterObserver(container.Resolve<ICalibrationViewModel>());
                distributor.RegisterObserver(container.Resolve<IBoardCommunicationViewModel>());
                distributor.RegisterObserver(container.Resolve<IGeneralInformationViewModel>());
                distributor.RegisterObserver(container.Resolve<ISettingsViewModel>());
                distributor.RegisterObserver(container.Resolve<ITestViewModel>());
                distributor.RegisterObserver(container.Resolve<IBoardInfoViewModal>());

                app.Run(splashWindow);

            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error("Main exception", ex.StackTrace);
                LogManager.GetCurrentClassLogger().Error("Main exception1", ex.Message);
                LogManager.GetCurrentClassLogger().Error("Main exception2", ex);
                CustomMessageBox.Show(Resources.Program_CriticalErrorMessage + ex.Message, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
            }
        }
        private static void InitializeCultures()
        {
            // A configured culture name wins; with an empty setting the culture of the OS install
            // UI is used instead.
            if (!String.IsNullOrEmpty(Settings.Default.UICulture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.UICulture);
            }
            else
            {
                CultureInfo currentCulture = CultureInfo.InstalledUICulture;
                Thread.CurrentThread.CurrentUICulture = currentCulture;
            }
        }

        private static void UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;

            // not log Source=="System"      => "System" means various Framework issue
            if (e.Source == "System") { return; }

            // Only exceptions that get past the early return for Source "System" reach here; they
            // are logged with their source and shown to the user.
            LogManager.GetCurrentClassLogger().Error($"domain unhandled exception {e.Source}", e);
            CustomMessageBox.Show(Resources.Program_CriticalErrorMessage + e.Message, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
        }
    }
}
