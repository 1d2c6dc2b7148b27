/*
 * Holds an editable text setting that starts enabled and empty. Both setters notify on every
 * assignment, with no equality check and no null handling.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class StringSettingViewModel : ViewModelLocal
    {
        private bool _isEnabled = true;
        private string _val = "";

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        public string Value 
        {
            get { return _val; }
            set
            {
                _val = value;
                RaisePropertyChanged("Value");
            }
        }

    }
}
