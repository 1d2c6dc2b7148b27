/*
 * Represents one entry in a step list for binding, exposing a message and an icon path that
 * follows the IsCurrent and IsDone flags.
 */
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using System.ComponentModel;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class StepInfoViewModel : ViewModelLocal
    {
        private bool _isCurrent;
        private bool _isDone;
        private string _message;

        /// <summary>
        /// Both flag setters also raise ImagePath, since the icon is derived from them.
        /// </summary>
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                RaisePropertyChanged("IsCurrent");
                RaisePropertyChanged("ImagePath");
            }
        }

        public bool IsDone
        {
            get { return _isDone; }
            set
            {
                _isDone = value;
                RaisePropertyChanged("IsDone");
                RaisePropertyChanged("ImagePath");
            }
        }

        [Localizable(false)]
        public string ImagePath
        {
            // IsCurrent takes priority over IsDone, so a step that is both shows the current icon,
            // and one that is neither shows the point icon. Paths are component resource URIs
            // built from App.AppName.
            get
            {
                return IsCurrent
                    ? $"/{App.AppName};component/Resource/StepInfoCurrent.png"
                    : (IsDone
                        ? $"/{App.AppName};component/Resource/StepInfoDone.png"
                        : $"/{App.AppName};component/Resource/StepInfoPoint.png");
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }
    }
}
