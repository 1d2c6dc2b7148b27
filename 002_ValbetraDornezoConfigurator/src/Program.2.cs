/*
 * Starts the configurator. It sets the thread's UI culture from the saved setting, hooks a handler
 * for unhandled exceptions, and registers all types in the shared Unity container. It then wires
 * the splash window to its view model and subscribes seven view models to the action distributor
 * before running the WPF application. Startup exceptions are logged and shown to the user.
 * Exceptions raised later reach UnhandledException instead.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Microsoft.Practices.Unity;
using System;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace Valbetra.Dornezo.Configurator
{
    class Program
    {
        [STAThread]
        internal static void Main(string[] args)
        {
            try
            {
                // Runs before any view is resolved, so windows and resource lookups made
                // afterwards on this thread use the chosen UI culture.
                InitializeCultures();

                AppDomain currentDomain = AppDomain.CurrentDomain;
                currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

                UnityContainer container = InstanceManager.Container;

                RelationsDefine relationDefines = new RelationsDefine();
                // Must come before every Resolve below, because the container has no interface
                // mappings until Designate adds them.
                relationDefines.Designate(container);

                ISplashView splashView = container.Resolve<ISplashView>();
                ISplashViewModel splashViewModel = container.Resolve<ISplashViewModel>();
                splashView.SetViewModel(splashViewModel);

                // The distributor and these view models are registered as container-controlled
                // singletons, so the observers subscribed here are the same instances the rest of
                // the application resolves.
                IActionDistributor actionDistributor = container.Resolve<IActionDistributor>();
                
                actionDistributor.RegisterObserver(container.Resolve<IAlarmLogViewModel>());
                actionDistributor.RegisterObserver(container.Resolve<IPlotViewModel>());
                actionDistributor.RegisterObserver(container.Resolve<ICalibrationViewModel>());
                actionDistributor.RegisterObserver(container.Resolve<IBoardCommunicationViewModel>());
                actionDistributor.RegisterObserver(container.Resolve<IGeneralInformationViewModel>());
                actionDistributor.RegisterObserver(container.Resolve<ISettingsViewModel>());
                actionDistributor.RegisterObserver(container.Resolve<ITestViewModel>());

                App app = new App();

                // ISplashView is mapped to SplashWindow, so the cast yields the resolved window.
                // Run blocks this STA thread until the application shuts down.
                app.Run(splashView as SplashWindow);
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().ErrorException("Main exception", e);
                CustomMessageBox.Show(Resources.Program_CriticalErrorMessage + e.Message, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Handles exceptions that no other code caught anywhere in the application domain.
        /// </summary>
        private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = (Exception)e.ExceptionObject;

            // An exception whose Source is exactly "System" is dropped without logging or showing
            // a message.
            if (exception.Source == "System")
            {
                return;
            }

            NLog.LogManager.GetCurrentClassLogger().ErrorException(string.Format("domain unhandled exception {0}", exception.Source), exception);

            CustomMessageBox.Show(Resources.Program_CriticalErrorMessage + exception.Message, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
        }

        /// <summary>
        /// An empty or missing UICulture setting falls back to the operating system's installed UI
        /// culture. Otherwise the saved culture name is used, and CultureInfo throws if that name
        /// is invalid, which Main then catches.
        /// </summary>
        private static void InitializeCultures()
        {
            if (!string.IsNullOrEmpty(Valbetra.Dornezo.Configurator.Properties.Settings.Default.UICulture))
            {
                CultureInfo installedUICulture = CultureInfo.InstalledUICulture;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Valbetra.Dornezo.Configurator.Properties.Settings.Default.UICulture);
            }
            else
            {
                CultureInfo defaultCultureInfo = CultureInfo.InstalledUICulture;
                Thread.CurrentThread.CurrentUICulture = defaultCultureInfo;
            }
        }
    }
}
