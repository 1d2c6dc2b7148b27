/*
 * Wraps one BoardComponents value as a selectable, bindable item for the view. The constructor
 * stores the value and resolves its display text once through GetNameByValue, so Name and
 * BoardComponent do not change afterwards. IsSelected and ComponentVisibility are the changeable
 * state. Each of their setters stores the new value and then passes the property name to
 * RaisePropertyChanged from ViewModelLocal, so that bindings refresh.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System.Windows;

    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Properties;

    /// <summary>
    /// Implements IComponentViewModel, as Hac1ComponentsViewModel does, so either kind of item can
    /// be handled through that interface.
    /// </summary>
    public class BoardComponentViewModel : ViewModelLocal, IComponentViewModel
    {
        /// <summary>
        /// Системное имя компонента
        /// </summary>
        private readonly BoardComponents bc;

        /// <summary>
        /// Пользовательское имя компонента
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Флаг выбраности компонента
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Определяет, видим ли компонент пользователем
        /// </summary>
        private Visibility сomponentVisibility;

        public BoardComponentViewModel(BoardComponents bc)
        {
            this.bc = bc;
            // The name is resolved only here, so a resource-culture change after construction does
            // not alter the Name of an existing instance.
            this.name = GetNameByValue(bc);
            // Every board component starts as editable, and callers can clear the flag later
            // through the public setter.
            this.IsEditable = true;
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
                // The string has to match the property name exactly, otherwise bound views are not
                // told about the change.
                this.RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Возвращает пользовательское имя компонента
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public bool IsEditable { get; set; }

        /// <summary>
        /// Until this is set, the field holds default(Visibility), which is Visibility.Visible, so
        /// a new component is shown.
        /// </summary>
        public Visibility ComponentVisibility
        {
            get
            {
                return this.сomponentVisibility;
            }

            set
            {
                this.сomponentVisibility = value;
                this.RaisePropertyChanged("ComponentVisibility");
            }
        }

        public BoardComponents BoardComponent
        {
            get
            {
                return this.bc;
            }
        }

        /// <summary>
        /// Получить отображаемое имя компонента по его значению
        /// </summary>
        /// <param name="bc">Компонент</param>
        private static string GetNameByValue(BoardComponents bc)
        {
            // Maps each listed enum member to its localized resource text. For example,
            // BoardComponents.Week yields Resources.BoardComponent_WeekProgram.
            switch (bc)
            {
                case BoardComponents.Fp1:
                    return Resources.BoardComponent_FoilPanel;
                case BoardComponents.Week:
                    return Resources.BoardComponent_WeekProgram;
                case BoardComponents.Bypass:
                    return Resources.BoardComponentByPass;
                case BoardComponents.LrSwitch:
                    return Resources.BoardComponent_SwitchAB;
                case BoardComponents.IntPreheater:
                    return Resources.BoardComponent_InternalPreHeater;
                case BoardComponents.Servoflow:
                    return Resources.BoardComponent_ServoFlow;
                case BoardComponents.RhSens:
                    return Resources.BoardComponent_RhSensor;
                case BoardComponents.VocSens:
                    return Resources.BoardComponent_VocSensor;
                case BoardComponents.ExtOverride:
                    return Resources.BoardComponent_ExternalOverride;
                case BoardComponents.Hac1:
                    return Resources.BoardComponent_Hac1;
                case BoardComponents.Hrc2:
                    return Resources.BoardComponent_Hrc3;
                case BoardComponents.PcTool:
                    return Resources.BoardComponent_PcTool;
                case BoardComponents.Apps:
                    return Resources.BoardComponent_Applications;
                case BoardComponents.ZigBee:
                    return Resources.BoardComponent_ZigBeeGateway;
                // Any value not listed, including a number cast to BoardComponents that matches no
                // member, falls back to the unknown-component text instead of throwing.
                default:
                    return Resources.BoardComponent_Unknown;
            }
        }
    }
}
