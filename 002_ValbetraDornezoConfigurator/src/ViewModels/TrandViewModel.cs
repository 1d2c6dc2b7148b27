/*
 * Represents one selectable trend curve, holding its display name, color, database parameter and
 * an optional tooltip, plus enabled, selected, taken and visible flags for binding. IsTaken can
 * only become true while IsEnabled is true. Any change to IsTaken or IsVisible raises the Taken
 * event with the current taken flag.
 */
using System.Windows.Media;
using Valbetra.Dornezo.Rtdb;
using GalaSoft.MvvmLight;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class TrandViewModel : CitizenViewModel
    {
        private bool isSelected;
        private bool isTaken;
        private bool isVisible;
        private bool isEnabled = true;

        public TrandViewModel(string name, ParameterNames paramId, Color color, CitizenId id) : base(id)
        {
            Name = name;
            ParameterName = paramId;
            Color = color;
            VisibleToolTip = false;
        }
        /// <summary>
        /// A non-empty tooltip name switches VisibleToolTip on, and an empty one leaves it false.
        /// </summary>
        public TrandViewModel(string name, ParameterNames paramId, Color color, CitizenId id, string tooltipname) : base(id)
        {
            Name = name;
            ParameterName = paramId;
            Color = color;
            ToolTipName= tooltipname;
            if (tooltipname.Length > 0)
            {
                VisibleToolTip = true;
            }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                // IsTaken is cleared while the old enabled state still applies. So disabling a
                // taken item releases it and fires Taken(false) before isEnabled is stored.
                if (!value)
                    IsTaken = false;
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsTaken
        {
            get => isTaken;
            set
            {
                // Setting true on a disabled item keeps the flag false but still raises the
                // IsTaken change and Taken(false).
                if (isTaken != value)
                {
                    if (!IsEnabled)
                        isTaken = false;
                    else
                        isTaken = value;
                    RaisePropertyChanged("IsTaken");
                    OnTaken();
                }
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    RaisePropertyChanged("IsVisible");
                    // A visibility change also fires Taken, passing the unchanged taken flag.
                    OnTaken();
                }
            }
        }

        public bool VisibleToolTip { get; }

        public Color Color { get; }
        public ParameterNames ParameterName { get; }
        public string Name { get; set; }
        public string ToolTipName { get; }

        public event System.Action<bool> Taken;

        private void OnTaken()
        {
            Taken?.Invoke(isTaken);
        }
    }
}
