/*
 * Base class for log views that load a device log. A load command asks subscribers to start
 * reading. Application events for loading start and finish toggle a reading flag, and the command
 * is disabled while that flag is set. Subclasses can override CanLoad and OnLoad.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Valbetra.Dornezo.Configurator.DeviceLogsManager;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using GalaSoft.MvvmLight.Command;

    /// <summary>
    /// Passed to LoadRequestCommand handlers. The result starts as Rejected, so a handler that does
    /// not set it leaves the request rejected.
    /// </summary>
    public class LoadRequestCommandEventArgs
    {
        public LoadRequestCommandEventArgs()
        {
            this.RequestResult = LogReadRequestResult.Rejected;
        }

        public LogReadRequestResult RequestResult
        {
            get;
            set;
        }
    }

    public abstract class LogManagerViewModel : CitizenViewModel, IObserver
    {
        private readonly ICommand loadCmd;

        private bool isReading;

        /// <summary>
        /// The three informed objects built in the constructor. InformedObjects exposes them so the
        /// observer mechanism can deliver the loading events to the handlers below.
        /// </summary>
        private readonly IEnumerable<IInformedObject> infObjs;

        protected bool IsMonitoring;

        public event LoadRequestCommandEventHandler LoadRequestCommand;

        protected LogManagerViewModel(CitizenId id)
            : base(id)
        {
            this.loadCmd = new RelayCommand(this.OnLoad, this.CanLoad);

            this.isReading = false;

            var startLoadingInfObj = new InformedObject(ApplicationEventTypes.LogFileLoadingStarted);

            startLoadingInfObj.Informed += this.LoadStartedInformed;

            var finishLoadingInfObj = new InformedObject(ApplicationEventTypes.LogFileLoadingFinished);

            finishLoadingInfObj.Informed += this.LoadFinishedInformed;

            var loadingProgressChangedInfObj = new InformedObject(ApplicationEventTypes.LogFileLoadingProgressChanged);

            loadingProgressChangedInfObj.Informed += this.LoadProgressChangedInformed;

            this.infObjs = new[] { startLoadingInfObj, finishLoadingInfObj, loadingProgressChangedInfObj };
        }

        public ICommand LoadCommand
        {
            get
            {
                return this.loadCmd;
            }
        }

        public IEnumerable<IInformedObject> InformedObjects
        {
            get
            {
                return this.infObjs;
            }
        }

        private void LoadProgressChangedInformed(object sender, InformedEventArgs args)
        {
        }

        /// <summary>
        /// Invalidating the requery makes WPF re-check CanExecute, which re-enables the load
        /// command once loading has finished.
        /// </summary>
        private void LoadFinishedInformed(object sender, InformedEventArgs args)
        {
            this.isReading = false;

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Sets the flag before the requery so that CanLoad already returns false when WPF
        /// re-checks it.
        /// </summary>
        private void LoadStartedInformed(object sender, InformedEventArgs args)
        {
            this.isReading = true;

            CommandManager.InvalidateRequerySuggested();
        }

        protected virtual bool CanLoad()
        {
            return !this.IsReading;
        }

        protected bool IsReading
        {
            get
            {
                return this.isReading;
            }
        }

        /// <summary>
        /// Raises LoadRequestCommand with fresh arguments; nothing happens when there is no
        /// subscriber.
        /// </summary>
        protected virtual void OnLoad()
        {
            var handler = this.LoadRequestCommand;
            if (handler != null)
            {
                var eventArgs = new LoadRequestCommandEventArgs();

                handler(eventArgs);
            }
        }
    }
}
