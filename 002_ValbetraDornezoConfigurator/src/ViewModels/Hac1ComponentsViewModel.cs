/*
 * Wraps one Components value for a selectable list. The constructor fixes Id and resolves Name
 * from resources, and IsSelected stores each new value and raises PropertyChanged.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	public class Hac1ComponentsViewModel : ViewModelLocal, IComponentViewModel
	{
		public Hac1ComponentsViewModel(Components bc)
		{
			Id = bc;
            Name = GetNameByValue(bc);
		}

		public Components Id { get; }

		/// <summary>
		/// Raises no change notification, so a value set after a binding has read it is not pushed
		/// to the UI.
		/// </summary>
		public Visibility ComponentVisibility { get; set; }

		private bool _isSelected;

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				// Raised on every set, even when the value is unchanged.
				RaisePropertyChanged("IsSelected");
			}
		}

		/// <summary>
		/// Only this class's constructor assigns it, and a subclass that overrides it can return
		/// other text.
		/// </summary>
		public virtual string Name { get; }

        /// <summary>
        /// Covers the nine listed Components members. Any other value returns the shared
        /// unknown-component text from ResourcesUniq.
        /// </summary>
        private static string GetNameByValue(Components bc)
        {
            switch (bc)
            {
                case Components.CO2Sensor:
                    return Resources.Hac1Component_CO2;
                case Components.Bypass:
                    return Resources.ActiveComponent_Bypass;
                case Components.PreHeater:
                    return Resources.Hac1Component_PreHeater;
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
                    return ResourcesUniq.BoardComponent_Unknown;
            }
        }

	}
}
