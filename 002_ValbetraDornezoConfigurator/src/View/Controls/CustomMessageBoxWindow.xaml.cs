/*
 * A message window that works like MessageBox. The constructor shows only the buttons of the
 * chosen MessageBoxButton set, and each button's click handler stores its result and closes the
 * window. Callers read Result after the window has closed.
 */
using System.Windows;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// The program's message box: the text, the caption and the buttons of a MessageBoxButton
    /// set. Result holds the button pressed, None when the window is closed without one.
    /// </summary>
    public partial class CustomMessageBoxWindow : Window
    {
        /// <summary>
        /// caption defaults to an empty title and button defaults to OK, so a call with only the
        /// message gives a plain OK box.
        /// </summary>
        public CustomMessageBoxWindow(string message, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            InitializeComponent();
            MessageText.Text = message;
            Title = caption;
            // Visible buttons per set: OK shows OK; OKCancel shows OK and Cancel; YesNo shows Yes
            // and No; YesNoCancel shows Yes, No and Cancel.
            OkButton.Visibility = button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel ? Visibility.Visible : Visibility.Collapsed;
            YesButton.Visibility = NoButton.Visibility = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            CancelButton.Visibility = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Stays None, the enum default, unless a button handler sets it before closing.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Write-only caption overrides; setting one replaces that button's content from the XAML.
        /// </summary>
        public string OkButtonText { set { OkButton.Content = value; } }

        public string CancelButtonText { set { CancelButton.Content = value; } }

        public string YesButtonText { set { YesButton.Content = value; } }

        public string NoButtonText { set { NoButton.Content = value; } }

        /// <summary>
        /// Stores the result before calling the inherited Close, so Result is already set when the
        /// Closing and Closed events fire.
        /// </summary>
        private void Close(MessageBoxResult result)
        {
            Result = result;
            Close();
        }

        /// <summary>
        /// Each click handler passes its button's MessageBoxResult to the private Close overload.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.OK);

        private void YesButtonClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.Yes);

        private void NoButtonClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.No);

        private void CancelButtonClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.Cancel);
    }
}
