/*
 * Wraps one Components value for display in a selectable list. The constructor fixes the value and
 * resolves its localized name once. IsSelected is the only mutable state, and it raises a change
 * notification so bound views follow the selection. Name is virtual, so a subclass can replace the
 * shown text while Id keeps the underlying value.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ActiveComponentViewModel : ViewModelLocal, IComponentViewModel
    {
        private readonly Components bc;
        private readonly string name;
        private bool isSelected;

        public ActiveComponentViewModel(Components bc)
        {
            this.bc = bc;
            // The name is resolved once and cached in a readonly field, so a later change of
            // resource culture does not change it.
            this.name = GetNameByValue(bc);
        }

        #region Prop

        public bool IsSelected
        {
            get { return this.isSelected; }
            set 
            { 
                this.isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public virtual string Name
        {
            get { return this.name; }
        }

        public Components Id
        {
            get { return this.bc; }
        }

        #endregion

        /// <summary>
        /// Maps each of the nine listed components to its resource text. CO2Sensor is shown with
        /// the VOC resource. Any other value falls back to the unknown-component text instead of
        /// throwing.
        /// </summary>
        private static string GetNameByValue(Components bc)
        {
            switch (bc)
            {
                case Components.CO2Sensor:
                    return Resources.ActiveComponent_VOC;
                case Components.Bypass:
                    return Resources.ActiveComponent_Bypass;
                case Components.PreHeater:
                    return Resources.ActiveComponent_PreHeater;
                case Components.PreCooler:
                    return Resources.ActiveComponent_PreCooler;
                case Components.AfterHeater:
                    return Resources.ActiveComponent_AfterHeater;
                case Components.AfterCooler:
                    return Resources.ActiveComponent_AfterCooler;
                case Components.Hygrostat:
                    return Resources.ActiveComponent_Hydrostat;
                case Components.ServoFan:
                    return Resources.ActiveComponent_ServoFan;
                case Components.RHSensor:
                    return Resources.ActiveComponent_RHSensor;
                default:
                    return Resources.BoardComponent_Unknown;
            }
        }
    }
}
