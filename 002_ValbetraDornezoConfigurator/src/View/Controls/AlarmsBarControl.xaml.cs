/*
 * Rotates alarm texts through the bar, showing a new one every five seconds with a storyboard
 * taken from the control's resources. At construction the list holds a text for each AlarmId
 * except the first, and the bar shows the first of them. On each timer tick the index advances,
 * UpdateListOfAlarm may replace the list with the view model's current alarms, the index wraps to
 * zero past the end, and SetInformation displays the chosen text.
 */
namespace Valbetra.Dornezo.Configurator.View.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using Valbetra.Dornezo.Configurator.ViewModels;
    using Valbetra.Dornezo.Rtdb.Logs;

    /// <summary>
    /// Логика взаимодействия для AlarmsBarControl.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class AlarmsBarControl : UserControl
    {
        private readonly DispatcherTimer timer;

        private readonly Storyboard sb;

        private int currentInfoIndex;

        private string[] informations;

        public AlarmsBarControl()
        {
            this.InitializeComponent();

            this.sb = (Storyboard)this.Resources["Animation"];

            List<string> allAlarms = new List<string>();
            var alarmIds = (AlarmId[])Enum.GetValues(typeof(AlarmId));
            // Starting at 1 leaves out the first member returned by Enum.GetValues, which orders
            // members by their underlying value.
            for (int i = 1; i < alarmIds.Length; i++)
            {
                var eq = AlarmLogViewModel.GetNameAndDescript(alarmIds[i]);
                allAlarms.Add(eq.ToStringRol());
            }
            this.informations = allAlarms.ToArray();

            this.currentInfoIndex = 0;

            // This needs at least one enum member after the skipped one, or indexing the empty
            // array throws.
            this.First.Text = this.Info.Text = this.Second.Text = this.informations[this.currentInfoIndex];

            // A DispatcherTimer ticks on the UI thread, so TimerTick can set the text blocks
            // directly.
            this.timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 5), IsEnabled = true };

            this.timer.Tick += this.TimerTick;
            this.timer.Start();

            this.sb.Begin(this);
        }

        public void SetInformation(string newValue)
        {
            // The previous text held in Second moves to First before the new text replaces Info
            // and Second.
            this.First.Text = this.Second.Text;

            this.Info.Text = newValue;

            this.Second.Text = newValue;

            this.sb.Begin(this);
        }

        public void UpdateListOfAlarm()
        {

            var vm = this.DataContext as AlarmsBarViewModel;
            if (vm == null)
            {
                return;
            }
            // A null or empty alarm list keeps the texts already shown.
            if (vm.ListCurrentAlarms?.Count > 0)
            {
                // Only the count and the last entry (ignoring case) are compared. For example,
                // three alarms against three texts whose last entries match count as unchanged.
                if (vm.ListCurrentAlarms.Count == this.informations.Length)
                {
                    var eq = AlarmLogViewModel.GetNameAndDescript(vm.ListCurrentAlarms[vm.ListCurrentAlarms.Count - 1]);
                    if (eq.ToStringRol().ToUpper() == this.informations[this.informations.Length - 1].ToUpper())
                    {
                        return;
                    }
                }
                List<string> inf = new List<string>();
                for (int i = 0; i < vm.ListCurrentAlarms.Count; i++)
                {
                    var eq = AlarmLogViewModel.GetNameAndDescript(vm.ListCurrentAlarms[i]);
                    inf.Add(eq.ToStringRol());
                }
                this.informations = inf.ToArray();
                // A rebuilt list restarts at entry 0, so the calling tick shows the first entry
                // rather than the advanced index.
                this.currentInfoIndex = 0;

                this.First.Text = this.Info.Text = this.Second.Text = this.informations[this.currentInfoIndex];
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // The index advances before the update. With 3 texts it runs 1, 2, 0, 1.
            this.currentInfoIndex++;

            this.UpdateListOfAlarm();

            if (this.currentInfoIndex >= this.informations.Length)
            {
                this.currentInfoIndex = 0;
            }
            this.SetInformation(this.informations[this.currentInfoIndex]);
        }
    }
}
