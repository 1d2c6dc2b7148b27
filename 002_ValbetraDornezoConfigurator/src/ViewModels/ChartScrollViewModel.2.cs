/*
 * Tracks which page of chart samples is shown, with PartSize samples per page and the page index
 * in Value. Changing Value raises Slide at once and restarts a one-second timer whose tick raises
 * Scrolled, so Scrolled fires once after changes stop. Update recomputes the last page from a
 * sample count, keeps Value in range and raises both events directly.
 */
using System;
using System.Windows.Threading;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ChartScrollViewModel : ViewModelLocal
    {
        public const int PartSize = 20;

        private readonly int minimum;
        private int maximum;
        private int value;
        private readonly DispatcherTimer timer;

        private readonly double scale;

        public ChartScrollViewModel()
        {
            minimum = 0;
            maximum = 0;
            value = 0;
            scale = 0.9;

            // Created enabled, so it also ticks once, one second after construction, and raises
            // Scrolled for page 0.
            timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 1),
                IsEnabled = true,
            };

            timer.Tick += TimerTick;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            timer.Stop();
            RaiseScrolled();
        }

        public int Minimum
        {
            get { return minimum; }
        }

        public int Maximum
        {
            get
            {
                return maximum;
            }
        }

        public int Value
        {
            get
            {
                return value;
            }

            set
            {
                if (this.value != value)
                {
                    this.value = value;

                    // Disabling and re-enabling restarts the countdown, so a burst of quick
                    // changes yields a single Scrolled, one second after the last one.
                    timer.IsEnabled = false;
                    timer.Stop();
                    timer.IsEnabled = true;
                    timer.Start();

                    RaiseSlide();
                }
            }
        }

        public double ScrollScale
        {
            get { return scale; }
        }

        public void Update(int lenght)
        {
            // Last page index for lenght samples: 40 gives 1 (pages 0 and 1), 41 gives 2, and 0
            // gives -1, which is then raised to 0.
            int pageCount = lenght / PartSize;
            if (lenght % PartSize == 0)
            {
                pageCount -= 1;
            }

            if (pageCount < 0)
            {
                pageCount = 0;
            }

            int previousMaximum = maximum;
            maximum = pageCount;

            if (this.value > maximum)
            {
                this.value = maximum;
            }

            // If the view sat on the last page and exactly one page was added, it follows the new
            // page: with maximum going from 1 to 2 and value 1, value becomes 2. This path
            // bypasses the setter and its timer.
            if (this.value == previousMaximum && maximum == previousMaximum + 1)
            {
                this.value = maximum;
            }

            if (this.value < minimum)
            {
                this.value = minimum;
            }

            RaisePropertyChanged("Maximum");
            RaisePropertyChanged("Value");

            RaiseScrolled();
            RaiseSlide();
        }
       
        public event Action<int> Scrolled;
        public event Action<int> Slide;

        private void RaiseSlide()
        {
            if (Slide != null)
            {
                Slide(value);
            }
        }

        private void RaiseScrolled()
        {
            if (Scrolled != null)
            {
                Scrolled(value);
            }
        }
    }
}
