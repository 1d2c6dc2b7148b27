/*
 * Drives an overlay that shows data exchange with the board while something is loading. The
 * constructor makes one informed object for each of load started, load progress changed and load
 * finished, and exposes them through InformedObjects so the event source can reach them. A start
 * event picks a message from the load target, resets progress to 0 and shows the overlay. Progress
 * events keep that message and update the percentage, and a finish event hides the overlay.
 * Message and Progress change only through UpdateState, which raises their property changes.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Properties;
    /// <summary>
    /// Определяет класс модели представления отображающей процесс обмена данными с платой.
    /// </summary>
    public class BoardCommunicationViewModel : ViewModelLocal, IBoardCommunicationViewModel
    {
        private bool isShown;

        /// <summary>
        /// Создает экземпляр класса <see cref="BoardCommunicationViewModel"/>.
        /// </summary>
        public BoardCommunicationViewModel()
        {
            var loadStartedInformed = new InformedObject(ApplicationEventTypes.LoadStarted);
            loadStartedInformed.Informed += this.LoadStartedInformed;

            var loadFinishedInformed = new InformedObject(ApplicationEventTypes.LoadFinished);
            loadFinishedInformed.Informed += this.LoadFinishedInformed;

            var loadProgressChangedInformed = new InformedObject(ApplicationEventTypes.LoadProgressChanged);
            loadProgressChangedInformed.Informed += this.LoadProgressChangedInformed;

            // The informed objects are kept here, so the handlers attached above stay reachable
            // through this view model.
            this.InformedObjects = new[] { loadStartedInformed, loadFinishedInformed, loadProgressChangedInformed };
            // Goes through the setter so the view is told the overlay starts hidden.
            this.IsShown = false;
        }

        /// <summary>
        /// Возвращает процент обмена данными с платой.
        /// </summary>
        public int Progress { get; private set; }

        /// <summary>
        /// Возвращает текст выводимый на мнемосхему.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Обновляет состояние модели представления.
        /// </summary>
        /// <param name="message">Текст выводимый на мнемосхему.</param>
        /// <param name="progress">Процент обмена данными с платой.</param>
        public void UpdateState(string message, int progress)
        {
            this.Message = message;
            this.Progress = progress;

            // Both setters are private and raise nothing, so the change is raised here after both
            // values are set.
            this.RaisePropertyChanged("Message");
            this.RaisePropertyChanged("Progress");
        }

        /// <summary>
        /// Возвращает объекты уведомляющиеся о событиях.
        /// </summary>
        public IEnumerable<IInformedObject> InformedObjects { get; private set; }

        /// <summary>
        /// Возвращает или задает значение указывающее, отображается ли модель представления.
        /// </summary>
        public bool IsShown
        {
            get { return this.isShown; }
            private set
            {
                this.isShown = value;
                this.RaisePropertyChanged("IsShown");
            }
        }

        private void LoadFinishedInformed(object sender, InformedEventArgs args)
        {
            // Only hides the overlay; Message and Progress keep their last values until the next
            // start.
            this.IsShown = false;
        }

        private void LoadProgressChangedInformed(object sender, InformedEventArgs args)
        {
            // Arguments of any other type are ignored, and the progress stays as it was.
            var eventArgs = args as LoadProgressChangedEventArgs;
            if (eventArgs != null)
                this.UpdateState(this.Message, eventArgs.Progress);
        }

        private void LoadStartedInformed(object sender, InformedEventArgs args)
        {
            var eventArgs = args as LoadStartedEventArgs;
            if (eventArgs != null)
            {
                // NewDBLoadExceptLogs and DateTimeCorrectionAndSynch share one message.
                switch (eventArgs.Target)
                {
                    case TargetLoadTypes.AlarmsLog:
                        this.Message = Resources.BoardCommunication_Load_AlarmsLog;
                        break;

                    case TargetLoadTypes.CalibLog:
                        this.Message = Resources.BoardCommunication_Load_CalibLog;
                        break;

                    case TargetLoadTypes.HistoryLog:
                        this.Message = Resources.BoardCommunication_Load_HistoryLog;
                        break;

                    case TargetLoadTypes.Database:
                        this.Message = Resources.BoardCommunication_Load_Database;
                        break;
                    case TargetLoadTypes.NewDBLoadExceptLogs:
                        this.Message = Resources.BoardCommunication_Load_WeekProgrammProcessing;
                        break;
                    case TargetLoadTypes.DateTimeCorrectionAndSynch:
                        this.Message = Resources.BoardCommunication_Load_WeekProgrammProcessing;
                        break;

                    default:
                        // An unlisted target throws before the overlay is shown, so IsShown and
                        // Progress stay unchanged.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // Start events without target information get a generic message.
                this.Message = Resources.BoardCommunication_Load_Other;
            }

            // Progress restarts at 0 for each load, and the view is notified of the message chosen
            // above.
            this.UpdateState(this.Message, 0);
            this.IsShown = true;
        }
    }
}
