/*
 * Wraps one active component of the heating unit so it can be picked in a list. The constructor
 * stores the component value and looks up its localized name once. IsSelected notifies bindings
 * each time it is assigned.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представления активного компонента.
    /// </summary>
    public class ActiveComponentViewModel : ViewModelLocal, IComponentViewModel
    {
        /// <summary>
        /// Признак выбранности.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ActiveComponentViewModel"/>.
        /// </summary>
        /// <param name="bc">Активный компонент тепловой установки.</param>
        public ActiveComponentViewModel(Components bc)
        {
            this.Id = bc;
            // The name is fixed at construction, so it reflects the resource culture at that
            // moment; a later culture change does not update it.
            this.Name = GetNameByValue(bc);
        }

        #region Свойства

        /// <summary>
        /// Получает уникальный идентификатор компонента.
        /// </summary>
        public Components Id { get; }
        #endregion

        #region IComponentViewModel

        /// <summary>
        /// Получает или задает признак выбранности.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                // Raised on every set, even when the new value equals the old one.
                this.RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Получает локализованное имя компонента.
        /// </summary>
        public virtual string Name { get; }
        #endregion

        #region Методы

        /// <summary>
        /// Maps each listed component to its own resource string.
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

                // Covers enum values without a case above, including numbers cast to Components
                // that match no named member; they all get the shared unknown-component text from
                // ResourcesUniq.
                default:
                    return ResourcesUniq.BoardComponent_Unknown;
            }
        }
        #endregion
    }
}
