/*
 * Wraps one Components value as a selectable, bindable item, in the same way the board-component
 * view model wraps BoardComponents. The id and its localized name are fixed in the constructor.
 * Only IsSelected announces its changes through RaisePropertyChanged from ViewModelLocal.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System.Windows;

    using Valbetra.Dornezo.Configurator.Models;

    public class Hac1ComponentsViewModel : ViewModelLocal, IComponentViewModel
    {
        /// <summary>
        /// Системный номер компонента
        /// </summary>
        private readonly Components bc;

        /// <summary>
        /// Пользовательское имя компонента
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Флаг выбраности компонента
        /// </summary>
        private bool isSelected;

        public Hac1ComponentsViewModel(Components bc)
        {
            this.bc = bc;
            // The display text is computed once here from the enum value and is then served by
            // Name.
            this.name = GetNameByValue(bc);
        }

        /// <summary>
        /// Возвращает или устанавливает значение, определяющее, присутствует этот компонент или нет
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                // The notification name has to match the property name, otherwise bindings on
                // selection do not refresh.
                this.RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Возвращает пользовательское имя компонента
        /// </summary>
        public virtual string Name
        {
            // Name is virtual, so a derived class can supply other text. The base version returns
            // the text computed in the constructor.
            get { return this.name; }
        }

        /// <summary>
        /// This is an auto-property, so setting it raises no change notification, unlike
        /// IsSelected. Its initial value is Visibility.Visible.
        /// </summary>
        public Visibility ComponentVisibility { get; set; }

        public Components Id
        {
            get
            {
                return this.bc;
            }
        }

        private static string GetNameByValue(Components bc)
        {
            // For example, Components.Hygrostat yields ActiveComponent_Hydrostat. CO2Sensor and
            // PreHeater use Hac1-specific texts, while the other listed members reuse
            // ActiveComponent texts.
            switch (bc)
            {
                case Components.CO2Sensor:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.Hac1Component_CO2;
                case Components.Bypass:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.ActiveComponent_Bypass;
                case Components.PreHeater:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.Hac1Component_PreHeater;
                case Components.PreCooler:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.ActiveComponent_PreCooler;
                case Components.AfterHeater:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.ActiveComponent_AfterHeater;
                case Components.AfterCooler:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.ActiveComponent_AfterCooler;
                case Components.Hygrostat:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.ActiveComponent_Hydrostat;
                case Components.ServoFan:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.ActiveComponent_ServoFan;
                case Components.RHSensor:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.ActiveComponent_RHSensor;
                // Unlisted values return BoardComponent_Unknown, so both view models show the same
                // fallback label.
                default:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.BoardComponent_Unknown;
            }
        }
    }
}
