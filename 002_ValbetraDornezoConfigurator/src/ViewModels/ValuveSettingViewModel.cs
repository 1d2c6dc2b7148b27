/*
 * Holds a numeric setting that is shown through a format string and enabled by default. Setting
 * Value notifies Value and ValueString but, unlike the range setting, raises no read request.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ValuveSettingViewModel : ViewModelLocal
    {
        private double _val;
        private bool _isEnabled = true;

        public ValuveSettingViewModel()
        {
            // Format "0" shows whole numbers; for example, 7.8 shows as "8".
            ValueFormat = "0";
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public double Value
        {
            get { return _val; }
            set
            {
                _val = value;
                RaisePropertyChanged("Value");
                RaisePropertyChanged("ValueString");
            }
        }

        /// <summary>
        /// Setting the format raises nothing, so ValueString picks it up on the next Value
        /// assignment.
        /// </summary>
        public string ValueFormat { get; set; }
        public string ValueString { get { return _val.ToString(ValueFormat); } }
    }
}
