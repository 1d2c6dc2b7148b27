/*
 * Reusable dialog window for a title and a message. Show opens it modally, guarded by isShow so a
 * second call while it is open does nothing, and a close request while shown hides the window
 * instead of destroying it, so the same instance can be shown again.
 */
using System.ComponentModel;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for Messages.xaml
    /// </summary>
    public partial class Messages : Window
    {
        public bool isShow = false;
        public string Meesage = "test";
        public Messages(Window _owner)
        {
            InitializeComponent();
        }
        public void Show(string Title,string message)
        {
            if (!isShow)
            {
                this.Title = Title;
                lbMessage.Content = message;
                isShow = true;
                ShowDialog();
                isShow = false;
            }
        }

        /// <summary>
        /// Cancelling the close keeps the Window object alive for later Show calls.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (isShow)
            {
                e.Cancel = true;
                Hide();
            }
        }
        
        /// <summary>
        /// Changes title and text without opening the window, so an already open dialog can be
        /// updated.
        /// </summary>
        public void Message(string Title, string message)
        {
            this.Title = Title;
            lbMessage.Content = message;
        }

        /// <summary>
        /// Hides the window only while it is shown, clearing the flag first so OnClosing no longer
        /// intercepts.
        /// </summary>
        public void close()
        {
            if (isShow) {
                isShow = false;
                Hide();
            }
        }
    }
}
