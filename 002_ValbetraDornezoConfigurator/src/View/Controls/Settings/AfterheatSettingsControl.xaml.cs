/*
 * Shows a warning when the room temperature option is checked, but only while the control is
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Логика взаимодействия для AfterheatSettingsControl.xaml
    /// </summary>
    public partial class AfterheatSettingsControl : UserControl
    {
        /// <summary>
        /// True only while the control is visible: it is cleared after InitializeComponent and then
        /// follows each IsVisibleChanged.
        /// </summary>
        private bool _bTextch = true;

        public AfterheatSettingsControl()
        {
            InitializeComponent();
            _bTextch = false;
            this.IsVisibleChanged += AfterheatSettingsControl_IsVisibleChanged;
        }

        public void AfterheatSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue)
            {
                _bTextch = true;
            }
            else
            {
                _bTextch = false;
            }
            return;
        }

        /// <summary>
        /// Warns only when the clicked box becomes checked and its templated parent's text contains
        /// the room temperature caption; unchecking, or clicking while hidden, shows nothing.
        /// </summary>
        public void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (_bTextch)
            {
                if (cb.IsChecked.GetValueOrDefault()
                    && cb.TemplatedParent.ToString().Contains(Properties.Resources.AfterheatSettingsControl_RoomTempertureCaption))
                {
                    CustomMessageBox.Show(ResourcesUniq.AfterheatSettingsControl_RoomTempertureMessage, Properties.Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
    }
}
