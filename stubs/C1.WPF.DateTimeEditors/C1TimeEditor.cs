// Stand-in for ComponentOne's C1.WPF.DateTimeEditors.C1TimeEditor: a text box that holds a time
// of day or nothing. Value is shown as hh:mm:ss; typed text becomes the Value when the box loses
// focus or Enter is pressed (empty text clears it), and every change of Value raises ValueChanged.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF.DateTimeEditors
{
    public class C1TimeEditor : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(TimeSpan?), typeof(C1TimeEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private const string TimeFormat = @"hh\:mm\:ss";

        public event EventHandler<NullablePropertyChangedEventArgs<TimeSpan>> ValueChanged;

        public TimeSpan? Value
        {
            get { return (TimeSpan?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            CommitText();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
                CommitText();
        }

        private void CommitText()
        {
            TimeSpan parsed;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (TimeSpan.TryParse(Text, CultureInfo.CurrentCulture, out parsed) && parsed >= TimeSpan.Zero && parsed < TimeSpan.FromDays(1))
                Value = parsed;
            Text = FormatValue(Value);
        }

        private static string FormatValue(TimeSpan? value)
        {
            return value.HasValue ? value.Value.ToString(TimeFormat, CultureInfo.InvariantCulture) : string.Empty;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (C1TimeEditor)d;
            var oldValue = (TimeSpan?)e.OldValue;
            var newValue = (TimeSpan?)e.NewValue;
            editor.Text = FormatValue(newValue);
            editor.ValueChanged?.Invoke(editor, new NullablePropertyChangedEventArgs<TimeSpan>(oldValue, newValue));
        }
    }
}
