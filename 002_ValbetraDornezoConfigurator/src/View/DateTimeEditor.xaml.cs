/*
 * A dialog for picking a date and a time of day. SetDateTime fills the calendar, clock and time
 * editor, edits to the time keep the clock in step, and GetResult rebuilds a DateTime from the
 * calendar and time editor after OK or Cancel.
 */
using System;
using System.Windows;
using C1.WPF.DateTimeEditors;
using Microsoft.Windows.Controls;
using Valbetra.Dornezo.Configurator.View.Controls;

namespace Valbetra.Dornezo.Configurator.View
{
    public partial class DateTimeEditor
    {
        public DateTimeEditor()
        {
            InitializeComponent();
        }

        public void SetDateTime(DateTime dt)
        {
            calendar.SelectedDate = dt;
            TimeSpan time = dt.TimeOfDay;
            clock.Update(time);
            timeEditor.Value = time;
        }

        private void TimeEditorValueChanged(object sender, NullablePropertyChangedEventArgs<TimeSpan> e)
        {
            // A cleared time editor shows midnight on the clock.
            clock.Update(e.NewValue ?? new TimeSpan());
        }

        public DateTime GetResult()
        {
            // If nothing is selected, the current date and time are used instead.
            DateTime date = calendar.SelectedDate ?? DateTime.Now;
            TimeSpan setTime = timeEditor.Value ?? DateTime.Now.TimeOfDay;
            // Sub-second parts are dropped, so 10:15:30.750 becomes 10:15:30.
            return new DateTime(date.Year, date.Month, date.Day, setTime.Hours, setTime.Minutes, setTime.Seconds);
        }

        void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
