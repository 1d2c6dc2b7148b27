/*
 * Tracks the scroll position over a chart split into parts of PartSize points. Each change to
 * Value raises Slide at once and restarts a one-second timer whose tick raises Scrolled once, so
 * Scrolled fires only after scrolling has paused. Update recomputes Maximum from the data length,
 * corrects Value and raises both events.
 */
using System;
using System.Windows.Threading;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public class ChartScrollViewModel : ViewModelLocal
   {
      public const Int32 PartSize = 20;

      private readonly DispatcherTimer timer;
      private Int32 value;

      public ChartScrollViewModel()
      {
         Minimum = 0;
         Maximum = 0;
         value = 0;

         ScrollScale = 0.9;

         timer = new DispatcherTimer
         {
            Interval = new TimeSpan(0, 0, 0, 1),
            IsEnabled = true,
         };
         timer.Tick += TimerTick;
      }

      public Double ScrollScale { get; private set; }

      public Int32 Maximum { get; private set; }

      public Int32 Minimum { get; private set; }

      public Int32 Value
      {
         get
         {
            return value;
         }
         set
         {
            if (this.value == value)
               return;
            this.value = value;
            timer.IsEnabled = false;
            timer.Stop();
            timer.IsEnabled = true;
            timer.Start();
            RaiseSlide();
         }
      }

      public event Action<Int32> Scrolled;
      public event Action<Int32> Slide;

      public void Update(Int32 lenght)
      {
         // Computes the highest part index. For example, 40 points give 40/20 = 2, minus 1 for an
         // exact fit = 1, so parts 0 and 1; 41 points give 2; and 0 points give -1, which is
         // raised to 0 below.
         var result = lenght / PartSize;
         if (lenght % PartSize == 0)
            result--;

         if (result < 0)
            result = 0;

         var previousMaximum = Maximum;
         Maximum = result;
         if (value > Maximum)
            value = Maximum;
         // If Value sat on the last part and exactly one part was added, Value moves to the new
         // last part.
         if (value == previousMaximum && Maximum == previousMaximum + 1)
            value = Maximum;
         if (value < Minimum)
            value = Minimum;

         RaisePropertyChanged("Maximum");
         RaisePropertyChanged("Value");

         RaiseScrolled();
         RaiseSlide();
      }

      private void RaiseScrolled()
      {
         var handler = Scrolled;
         if (handler != null)
            handler(value);
      }

      private void RaiseSlide()
      {
         var handler = Slide;
         if (handler != null)
            handler(value);
      }

      private void TimerTick(object sender, EventArgs e)
      {
         // Stops the timer so Scrolled fires once per pause rather than every second.
         timer.Stop();
         RaiseScrolled();
      }
   }
}
