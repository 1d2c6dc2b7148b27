/*
 * Wraps one BoardComponents value as a selectable, showable UI item. The constructor fixes the
 * component and resolves its display name once from resources. The IsSelected and
 * ComponentVisibility setters store the new value and raise PropertyChanged so bound controls
 * refresh.
 */
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class BoardComponentViewModel : ViewModelLocal, IComponentViewModel
    {
        /// <summary>
        /// Name is resolved only here, so its text comes from the resource lookup at construction
        /// time.
        /// </summary>
        public BoardComponentViewModel(BoardComponents bc)
        {
            BoardComponent = bc;
            Name = GetNameByValue(bc);
            IsEditable = true;
        }

        /// <summary>
        /// Идентификатор активного компонента.
        /// </summary>
        public BoardComponents BoardComponent { get; }

        /// <summary>
        /// The constructor sets this to true, and nothing in this class reads it.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Нажат ли чекбокс.
        /// </summary>
        bool _isSelected;

        /// <summary>
        /// Holds the default Visibility value, Visible, until a caller assigns one.
        /// </summary>
        private System.Windows.Visibility _сomponentVisibility;

        public Visibility ComponentVisibility
        {
            get { return _сomponentVisibility; }
            set
            {
                _сomponentVisibility = value;
                RaisePropertyChanged(nameof(ComponentVisibility));
            }
        }

        /// <summary>
        /// Свойство определяющее должен ли элемент на UI быть нажат.
        /// </summary>
        public bool IsSelected
        {
            get {return _isSelected;}
            // Every path ends with _isSelected equal to value: the IntPreheater branch assigns it
            // directly, and the inequality check assigns it for any other component.
            set
            {
                if (BoardComponent == BoardComponents.IntPreheater)
                {
                    _isSelected = value;
                }

                if (_isSelected != value)
                {
                    _isSelected = value;
                }

                // Raised on every assignment, including one that leaves the selection unchanged,
                // so bindings re-read IsSelected each time.
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Наименование активного компонента.
        /// </summary>
        public string Name { get; }


        /// <summary>
        /// Maps each listed component to its localized label. A value with no case, such as an
        /// integer cast to BoardComponents that matches no member, gets the unknown-component text
        /// from ResourcesUniq.
        /// </summary>
        private static string GetNameByValue(BoardComponents bc)
        {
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
                default:
                    return ResourcesUniq.BoardComponent_Unknown;
            }
        }

    }
}
