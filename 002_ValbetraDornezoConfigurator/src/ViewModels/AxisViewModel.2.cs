/*
 * Holds an axis label table, which the parameterless constructor leaves null, together with a
 * visibility flag whose setter raises a change notification for bound views.
 */
#region

#endregion

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class AxisViewModel : ViewModelLocal
    {
        private bool isVisible;
        private readonly AxisLabels[] labs;

        public AxisViewModel() : this(null)
        {
        }

        public AxisViewModel(AxisLabels[] labels)
        {
            isVisible = false;
            labs = labels;
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public AxisLabels[] Labels
        {
            get { return labs; }
        }
    }
}
