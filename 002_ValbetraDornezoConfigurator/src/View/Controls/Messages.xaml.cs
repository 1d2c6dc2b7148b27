/*
 * Message window that hides instead of closing while it is shown. Show sets title and text and
 * opens it modally, keeping isShow true until the dialog returns; during that time both close()
 * and any close request only hide it.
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
        public bool isShow;
        public string Meesage = "test";
        public Messages(Window _owner)
        {
            InitializeComponent();
        }
      
        public void close() {
            if(isShow) {
                isShow = false;
                Hide();
            }
        }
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
        /// Changes the title and text in place, without showing the window or touching isShow.
        /// </summary>
        public void Message(string Title,string message)
        {
            this.Title = Title;
            LbMessage.Content = message;
        }
        public void Show(string Title, string message)
        {
            if (!isShow)
            {
                this.Title = Title;
                LbMessage.Content = message;
                isShow = true;
                ShowDialog();
                isShow = false;
            }
        }
    }
}
