/*
 * Offers MessageBox-style static methods that show a CustomMessageBoxWindow instead of the system
 * dialog. Every overload creates the window, passes on what it was given (owner, caption, button
 * set, icon, button labels), shows it modally and returns the window's Result after it closes. The
 * ShowOK, ShowOKCancel, ShowYesNo and ShowYesNoCancel methods fix the button set and let the
 * caller relabel those buttons.
 */
using System.Windows;
using Valbetra.Dornezo.Configurator.View.Controls;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public static class CustomMessageBox
    {
        /// <summary>
        /// ShowDialog blocks until the window closes, so Result is read only after the user has
        /// answered; caption, buttons and icon are left to the one-argument constructor.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Owner is set in the initializer, before ShowDialog, so the dialog opens already owned;
        /// WPF refuses an owner window that has not been shown yet.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText) { Owner = owner };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Same as the owner overload above, with a caption passed to the constructor.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption) { Owner = owner };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// The button set is passed through; which MessageBoxResult each button yields is decided
        /// inside the window.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, button);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, button, icon);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Fixes the button set to OK and replaces its label through OkButtonText before the dialog
        /// is shown.
        /// </summary>
        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK)
            {
                OkButtonText = okButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText, MessageBoxImage icon)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK, icon)
            {
                OkButtonText = okButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Both labels are set before showing; the returned result tells the caller which of OK or
        /// Cancel was chosen.
        /// </summary>
        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel)
            {
                OkButtonText = okButtonText,
                CancelButtonText = cancelButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel, icon)
            {
                OkButtonText = okButtonText,
                CancelButtonText = cancelButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Fixes the button set to YesNo and sets both labels before the dialog is shown.
        /// </summary>
        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText, MessageBoxImage icon)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo, icon)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// All three labels are set before the modal call, since nothing can change the window
        /// while ShowDialog blocks.
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText,
                CancelButtonText = cancelButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Same as the overload above, with an icon passed to the constructor.
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            var messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel, icon)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText,
                CancelButtonText = cancelButtonText
            };
            messageBox.ShowDialog();
            return messageBox.Result;
        }
    }
}
