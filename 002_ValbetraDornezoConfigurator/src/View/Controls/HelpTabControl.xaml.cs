/*
 * Code-behind for the help tab control, which only builds the content declared in its XAML through
 * InitializeComponent and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for HelpTabControl.xaml
    /// </summary>
    public partial class HelpTabControl : UserControl
    {
        public HelpTabControl()
        {
            InitializeComponent();
        }
    }
}
