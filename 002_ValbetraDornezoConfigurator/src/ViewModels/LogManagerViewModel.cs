using System;
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using NLog;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Базовая модель для отображения журнала технических событий.
    /// </summary>
    public abstract class LogManagerViewModel : CitizenViewModel, IObserver
    {
        /// <summary>
        /// Истина если мониторинг основной логики приложения запущен.
        /// </summary>
        protected bool IsMonitoring;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogManagerViewModel"/> class.
        /// </summary>
        /// <param name="id">Идентификатор вкладки</param>
        protected LogManagerViewModel(CitizenId id)
            : base(id)
        {
            // The command re-checks CanLoad whenever CommandManager.InvalidateRequerySuggested is
            // called in the handlers below.
            LoadCommand = new RelayCommand(this.OnLoad, this.CanLoad);
            IsReading = false;

            // Started and finished toggle IsReading. Progress changes are received but do nothing.
            InformedObject loadStarted = new InformedObject(ApplicationEventTypes.LogReadingStarted);
            loadStarted.Informed += LoadStartedInformed;
            InformedObject loadFinished = new InformedObject(ApplicationEventTypes.LogReadingFinished);
            loadFinished.Informed += LoadFinishedInformed;
            InformedObject loadProgressChanged = new InformedObject(ApplicationEventTypes.LogReadingProgressChanged);
            loadProgressChanged.Informed += LoadProgressChangedInformed;

            InformedObjects = new[] { loadStarted, loadFinished, loadProgressChanged };
        }

        /// <summary>
        /// Идет процесс загрузки базы данных из установки.
        /// </summary>
        protected bool IsReading { get; private set; }

        #region ICommadAccess

        /// <summary>
        /// Активация команды чтения.
        /// </summary>
        public ICommand LoadCommand { get; }

        #endregion

        #region IObserver

        /// <summary>
        /// Получает список информируемых объектов.
        /// </summary>
        public IEnumerable<IInformedObject> InformedObjects { get; }

        #endregion

        #region LoadRequestCommandEventHandler

        /// <summary>
        /// Обработчик вызова команды загрузки базы данных из установки.
        /// </summary>
        public event LoadRequestCommandEventHandler LoadRequestCommand;

        #endregion

        #region CanLoad, Load

        /// <summary>
        /// Можно считывать только если соединение установлено и не идёт процесс считывания базы данных из установки.
        /// </summary>
        /// <returns>Истина если считывание доступно.</returns>
        protected virtual bool CanLoad()
        {
            // The base rule only blocks loading while a reading is in progress. Overrides may add
            // their own conditions.
            return !IsReading;
        }

        /// <summary>
        /// Обработчик команды загрузки базы данных из установки.
        /// </summary>
        protected virtual void OnLoad()
        {
            LoadRequestCommandEventHandler handler = LoadRequestCommand;
            if (handler != null)
            {
                // New arguments are created for each call, and this class never reads the result a
                // handler sets.
                var args = new LoadRequestCommandEventArgs();
                handler(args);
            }
        }

        #endregion

        #region LoadFinishedInformed, LoadStartedInformed, LoadProgressChangedInformed

        private void LoadStartedInformed(object sender, InformedEventArgs args)
        {
            IsReading = true;

            // Необходимо, чтобы CanExecuteChanged событие сработало заново загрузка была запрещена. 
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void LoadFinishedInformed(object sender, InformedEventArgs args)
        {
            IsReading = false;

            // Обновить доступность загрузки файла подключения к базе управлению.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void LoadProgressChangedInformed(object sender, InformedEventArgs args)
        {
        }

        #endregion
    }
}
