/*
 * Loads its XAML and, whenever the data context becomes a ConfigControlViewModel, subscribes this
 * control to that view model's property-change notifications.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Helpers;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for ConfigControl.xaml
    /// </summary>
    public partial class ConfigControl : UserControl
    {
        public ConfigControl()
        {
            InitializeComponent();
            // Subscribing on context change rather than in the constructor lets the view model
            // arrive later, through binding or inheritance from a parent.
            DataContextChanged += HealthFunctionControl_DataContextChanged;
        }

        void HealthFunctionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast yields null for a cleared context or any other type, and such values are
            // skipped.
            ConfigControlViewModel vm = e.NewValue as ConfigControlViewModel;
            if (vm != null)
            {
                vm.PropertyChanged += vm_PropertyChanged;
            }
        }

        /// <summary>
        /// Receives every property change from the view model and takes no action on it.
        /// </summary>
        void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           
        }
    }
}
