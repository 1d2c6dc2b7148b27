/*
 * Selectable view model for one of two switches. Its identity and caption are fixed at
 * construction, and only the selection flag changes afterwards, with a notification each time it
 * is set.
 */
using Valbetra.Dornezo.Configurator.Properties;
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Элемент для работы с переключателем
    /// </summary>
    public class SwitchComponentViewModel : ViewModelLocal, IComponentViewModel
    {
        /// <summary>
        /// Only A and B are accepted. Any other value, such as an integer cast outside the enum,
        /// throws ArgumentOutOfRangeException, so every constructed instance has a caption.
        /// </summary>
        public SwitchComponentViewModel(SwitchId switchId)
        {
            swid = switchId;
            switch (switchId)
            {
                case SwitchId.A:
                    name = Resources.MainTabl_SwitchACaption; break;
                case SwitchId.B:
                    name = Resources.MainTabl_SwitchBCaption; break;
                default:
                    throw new ArgumentOutOfRangeException("switchId");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string Name { get { return name; } }

        public SwitchId Id { get { return swid; } }

        #region private

        private readonly string name;
        private bool isSelected;
        private readonly SwitchId swid;

        public enum SwitchId
        {
            A, B
        }

        #endregion
    }
}
