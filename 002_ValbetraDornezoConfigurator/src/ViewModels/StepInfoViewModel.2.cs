/*
 * View model for one step marker. It holds a message and two flags and derives ImagePath from
 * them, with current taking priority over done. For example, IsCurrent and IsDone both true still
 * give the current-step image, and neither flag set gives the plain point image.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    #region Usings

    using Valbetra.Dornezo.Configurator.Models;


    #endregion

    public class StepInfoViewModel : ViewModelLocal
    {
        private string message;
        private bool isCurrent;
        private bool isDone;

        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
                this.RaisePropertyChanged("Message");
            }
        }

        public bool IsCurrent
        {
            get
            {
                return this.isCurrent;
            }
            set
            {
                this.isCurrent = value;
                this.RaisePropertyChanged("IsCurrent");
                // ImagePath has no setter and is computed from both flags, so each flag's setter
                // raises it as well.
                this.RaisePropertyChanged("ImagePath");
            }
        }

        public bool IsDone
        {
            get
            {
                return this.isDone;
            }
            set
            {
                this.isDone = value;
                this.RaisePropertyChanged("IsDone");
                this.RaisePropertyChanged("ImagePath");
            }
        }

        [System.ComponentModel.Localizable(false)]
        public string ImagePath
        {
            get
            {
                if (this.isCurrent)
                {
                    return "/EvdaNo;component/Resource/StepInfoCurrent.png";
                }

                if (this.isDone)
                {
                    return "/EvdaNo;component/Resource/StepInfoDone.png";
                }

                return "/EvdaNo;component/Resource/StepInfoPoint.png";
            }
        }
    }
}
