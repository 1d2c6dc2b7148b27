/*
 * Shows alarm texts in a rotating banner. The constructor fills a string array from the AlarmId
 * values, and a five-second DispatcherTimer steps through that array. Each step goes through
 * SetInformation, which moves the outgoing text into First, writes the new text into Info and
 * Second, and restarts the "Animation" storyboard. Assigning ItemSource or CurrentAlarms through
 * their CLR setters rebuilds the array from ItemSource and restarts the rotation at its first
 * entry. Every member shares the informations array and currentInfoIndex.
 */
namespace Valbetra.Dornezo.Configurator.View.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Rtdb.Logs;
    using ViewModels;

    /// <summary>
    /// Logika interakcji dla klasy RollinInformationControl.xaml
    /// </summary>
    public partial class RollinInformationControl
    {
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register(
            "ItemSource",
            typeof(ObservableCollection<AlarmId>),
            typeof(RollinInformationControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = new ObservableCollection<AlarmId>(),
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

        public ObservableCollection<AlarmId> ItemSource
        {
            get => (ObservableCollection<AlarmId>)GetValue(ItemSourceProperty);
            set
            {
                // WPF bindings set the dependency property directly and skip this setter, so the
                // list is rebuilt only when code assigns the property.
                SetValue(ItemSourceProperty, value);
                UpdateListOfAlarm();
            }
        }

        public static readonly DependencyProperty CurrentAlarmsProperty = DependencyProperty.Register(
            "CurrentAlarms",
            typeof(string),
            typeof(RollinInformationControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = "",
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

        public string CurrentAlarms
        {
            get => (string)GetValue(CurrentAlarmsProperty);
            set
            {
                SetValue(CurrentAlarmsProperty, value);
                UpdateListOfAlarm();
            }
        }

        private readonly DispatcherTimer timer;

        private readonly Storyboard sb;

        private int currentInfoIndex;

        private string[] informations;

        public RollinInformationControl()
        {
            InitializeComponent();

            // The storyboard is fetched once here and reused by every later call to
            // SetInformation.
            this.sb = (Storyboard)this.Resources["Animation"];

            var lst = new System.Collections.Generic.List<string>();

            var values = (AlarmId[])Enum.GetValues(typeof(AlarmId));

            // Starting at 1 leaves out the first enum value, so for values A, B and C only B and C
            // become rotating texts.
            for (int i = 1; i < values.Length; i++)
            {
                var info = AlarmLogViewModel.GetNameAndDescript(values[i]);

                lst.Add(info.ToStringRol());
            }

            this.informations = lst.ToArray();
            this.currentInfoIndex = 0;

            // All three text blocks start on the same text, so no old text shows before the first
            // tick.
            this.Info.Text = this.First.Text = this.Second.Text = this.informations[this.currentInfoIndex];

            // Create a DispatcherTimer instance.
            this.timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 5),
                IsEnabled = true
            };

            // Add Tick handler to DispatcherTimer instance.
            this.timer.Tick += this.TimerTick;

            // Start DispatherTimer instance.
            this.timer.Start();

            this.sb.Begin(this);
        }

        public void SetInformation(string newValue)
        {
            // First must take Second's old text before Second is overwritten on the next lines, so
            // the outgoing text stays in First while Info and Second show the new one.
            this.First.Text = this.Second.Text;
            this.Info.Text = newValue;
            this.Second.Text = newValue;
            this.sb.Begin(this);
        }

        public void UpdateListOfAlarm()
        {
            // A null or empty ItemSource leaves the current array and index unchanged, so the
            // rotation continues over the texts it already had.
            if (this.ItemSource?.Count > 0)
            {
                var lst = new System.Collections.Generic.List<string>();
                for (int i = 0; i < this.ItemSource.Count; i++)
                {
                    var info = AlarmLogViewModel.GetNameAndDescript(this.ItemSource[i]);

                    lst.Add(info.ToStringRol());
                }

                if (lst.Count > 0)
                {
                    this.informations = lst.ToArray();
                    // Resetting the index keeps the next tick inside the new array, even when it
                    // is shorter than the old one.
                    this.currentInfoIndex = 0;

                    this.Info.Text = this.First.Text = this.Second.Text = this.informations[this.currentInfoIndex];
                }
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            this.currentInfoIndex++;
            // The index wraps, so with three texts it runs 1, 2, 0, 1 on successive ticks.
            if (this.currentInfoIndex >= this.informations.Length)
            {
                this.currentInfoIndex = 0;
            }

            this.SetInformation(this.informations[this.currentInfoIndex]);
        }
    }
}
