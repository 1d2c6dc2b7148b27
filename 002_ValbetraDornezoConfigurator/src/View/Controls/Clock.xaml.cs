/*
 * Writes a time span into TimeText each time Update is called; 1 h 2 min 3 s shows as 01:02:03.
 */
using System;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for Clock.xaml
    /// </summary>
    public partial class Clock : UserControl
    {
        public Clock()
        {
            InitializeComponent();
        }

        public void Update(TimeSpan time)
        {
            // hh is only the hours part, so a span of 25 hours shows as 01:00:00.
            TimeText.Text = time.ToString(@"hh\:mm\:ss");
        }
    }
}
