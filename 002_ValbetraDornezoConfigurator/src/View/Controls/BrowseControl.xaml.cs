/*
 * Loads its XAML and holds an enumerator and an integer score as internal settable properties; the
 * control itself adds no behavior.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for BrowseControl.xaml
    /// </summary>
    public partial class BrowseControl : UserControl
    {
        internal IEnumerator Enumerator { get; set; }
        internal int Score { get; set; }

        public BrowseControl()
        {
            InitializeComponent();
        }

       
    }
}
