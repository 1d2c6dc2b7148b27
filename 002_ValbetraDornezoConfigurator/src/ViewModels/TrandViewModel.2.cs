/*
 * View model for one selectable trace: a display name, an optional tooltip, the parameter it plots
 * and its colour, plus selection, enabled, taken and visible flags. IsEnabled gates IsTaken. The
 * Taken event reports the current taken state whenever IsTaken or IsVisible changes.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    #region Usings

    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Rtdb;

    using System;

    using System.Windows.Media;

    #endregion

    public class TrandViewModel : CitizenViewModel
    {
        #region Fields

        private string name;

        private readonly string ToolTipname;

        private bool visibleToolTip;

        private readonly ParameterNames paramId;

        private readonly Color color;

        private bool isSelected;

        private bool isTaken;

        private bool isVisible;

        private bool isEnabled = true;

        #endregion

        #region Constructors and Destructors

        public TrandViewModel(string name, ParameterNames paramId, Color color, CitizenId id)
            : base(id)
        {
            this.name = name;
            this.paramId = paramId;
            this.color = color;
            this.visibleToolTip = false;
        }

        /// <summary>
        /// A non-empty tooltip name turns the tooltip on. The other constructor leaves ToolTipname
        /// null and the tooltip off.
        /// </summary>
        public TrandViewModel(string name, ParameterNames paramId, Color color, CitizenId id, string tooltipname)
            : base(id)
        {
            this.name = name;
            this.paramId = paramId;
            this.color = color;
            this.ToolTipname = tooltipname;
            if (tooltipname.Length > 0)
            {
                visibleToolTip = true;
            }
        }

        #endregion

        #region Public Events

        public event Action<bool> Taken;

        #endregion

        #region Public Properties

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                // Disabling clears IsTaken first, while isEnabled is still true, so the IsTaken
                // setter stores false directly and raises IsTaken and Taken(false). Re-enabling
                // does not restore the taken state.
                if (!value && this.IsTaken)
                {
                    this.IsTaken = false;
                }

                this.isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        public bool IsTaken
        {
            get
            {
                return this.isTaken;
            }
            set
            {
                // Setting the same value does nothing, and while disabled any different value is
                // stored as false. So setting true on a disabled, untaken entry stores false
                // again, yet still raises IsTaken and Taken(false).
                if (this.isTaken != value)
                {
                    if (!this.IsEnabled)
                    {
                        this.isTaken = false;
                    }
                    else
                    {
                        this.isTaken = value;
                    }

                    this.RaisePropertyChanged("IsTaken");
                    this.OnTaken();
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.RaisePropertyChanged("IsVisible");
                    // Visibility changes reuse the Taken event, so subscribers receive the
                    // unchanged taken state; for example, hiding a taken entry raises Taken(true).
                    this.OnTaken();
                }
            }
        }

        #endregion

        #region Methods

        #region Private Methods

        /// <summary>
        /// Reading the delegate into a local before the null check means an unsubscribe between the
        /// check and the call cannot cause a null reference.
        /// </summary>
        private void OnTaken()
        {
            var temp = this.Taken;
            if (temp != null)
            {
                temp(this.isTaken);
            }
        }

        #endregion
        #endregion
        #region Public Properties

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public string ToolTipName
        {
            get
            {
                return this.ToolTipname;
            }
        }

        public bool VisibleToolTip
        {
            get
            {
                return this.visibleToolTip;
            }
        }

        public ParameterNames ParameterName
        {
            get
            {
                return this.paramId;
            }
        }

        public Color Color
        {
            get
            {
                return this.color;
            }
        }
        #endregion
    }
}
