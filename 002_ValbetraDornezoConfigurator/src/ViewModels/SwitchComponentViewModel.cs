/*
 * Represents one of two selectable switches, A or B. The constructor takes the caption from
 * localized resources by id, and IsSelected raises a change notification on every set, even when
 * the value is unchanged.
 */
using System;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class SwitchComponentViewModel : ViewModelLocal, IComponentViewModel
    {
        public enum SwitchId
        {
            A,
            B
        }

        private bool _isSelected;

        public SwitchComponentViewModel(SwitchId switchId)
        {
            Id = switchId;
            switch (switchId)
            {
                case SwitchId.A:
                    Name = Resources.MainTabl_SwitchACaption;
                    break;

                case SwitchId.B:
                    Name = Resources.MainTabl_SwitchBCaption;
                    break;

                default:
                    // Reached only when an integer outside A and B is cast to SwitchId.
                    throw new ArgumentOutOfRangeException("switchId");
            }
        }

        public SwitchId Id { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string Name { get; }
    }
}
