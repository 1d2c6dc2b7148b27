/*
 * Static helpers that open a CustomMessageBoxWindow as a modal dialog and return its Result. Each
 * overload passes the text, caption, button set and icon it was given to the window's constructor.
 * It sets Owner or custom button captions in an object initializer, so they are in place before
 * the window is shown. It then calls ShowDialog, which blocks until the window closes, and reads
 * Result only after that.
 */
using System.Windows;

using Valbetra.Dornezo.Configurator.View.Controls;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Every method repeats the same three steps: create a new window, show it modally, read
    /// Result. The class has no fields, so nothing carries over from one dialog to the next.
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// Only the text is passed on, so the caption, buttons and icon are whatever the window's
        /// one-argument constructor picks.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText);
            // ShowDialog returns only once the window has closed, so Result is read after the user
            // has dismissed it.
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Owner is assigned in the initializer, before ShowDialog, so the dialog opens already
        /// owned by the given window. In every other way it matches the text-only overload.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText)
                                                {
                                                    Owner = owner
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Owner variant of the text-and-caption overload, with Owner again set before the dialog
        /// is shown.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption)
                                                {
                                                    Owner = owner
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Passes the requested button set to the window. Which MessageBoxResult each button
        /// produces is left to the window.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, button);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Adds an icon to the previous overload. All four values go straight to the window's
        /// four-argument constructor.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, button, icon);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Fixes the button set to OK and replaces the OK button's caption with okButtonText. The
        /// caption is assigned before ShowDialog runs.
        /// </summary>
        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK)
                                                {
                                                    OkButtonText = okButtonText
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Same as the three-argument ShowOK, with an icon added.
        /// </summary>
        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK, icon)
                                                {
                                                    OkButtonText = okButtonText
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Uses the OK and Cancel buttons and overrides both captions, setting the two texts
        /// together before the dialog opens.
        /// </summary>
        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel)
                                                {
                                                    OkButtonText = okButtonText, 
                                                    CancelButtonText = cancelButtonText
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel, icon)
                                                {
                                                    OkButtonText = okButtonText, 
                                                    CancelButtonText = cancelButtonText
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }
        

        /// <summary>
        /// Uses the Yes and No buttons, with a custom caption for each.
        /// </summary>
        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo)
                                                {
                                                    YesButtonText = yesButtonText, 
                                                    NoButtonText = noButtonText
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo, icon)
                                                {
                                                    YesButtonText = yesButtonText, 
                                                    NoButtonText = noButtonText
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Three-button form: Yes, No and Cancel each get their own caption, all set before
        /// ShowDialog.
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel)
                                                {
                                                    YesButtonText = yesButtonText, 
                                                    NoButtonText = noButtonText, 
                                                    CancelButtonText = cancelButtonText
                                                };
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel, icon)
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
