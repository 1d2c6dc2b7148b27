// Stand-in for ComponentOne's C1.WPF.C1NumericBox: a text box that holds a number. Value is
// shown as text; typed text becomes the Value when the box loses focus or Enter is pressed, and
// every change of Value raises ValueChanged.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF
{
    public class C1NumericBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(C1NumericBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public C1NumericBox()
        {
            Text = FormatValue(Value);
        }

        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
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
            double parsed;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
                Value = parsed;
            Text = FormatValue(Value);
        }

        private static string FormatValue(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (C1NumericBox)d;
            box.Text = FormatValue((double)e.NewValue);
            box.ValueChanged?.Invoke(box, new PropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue));
        }
    }
}
