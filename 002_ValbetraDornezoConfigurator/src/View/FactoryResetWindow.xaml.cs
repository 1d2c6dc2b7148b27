/*
 * Code-behind for a modal factory-reset prompt: a view model attached through SetViewModel
 * supplies the bindings and raises Authorized, which closes the dialog with true, while Cancel
 * closes it with false.
 */
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.ViewModels;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.View
{
    /// <summary>
    /// FactoryResetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FactoryResetWindow : Window, IFactoryResetWindow
    {
        #region FIELD

        private IFactoryResetViewModel viewModel;

        #endregion

        #region CTOR

        /// <summary>
        /// 构造函数
        /// </summary>
        public FactoryResetWindow()
        {
            this.InitializeComponent();

            Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        #endregion

        #region METHOD

        /// <summary>
        /// 设置视图模型
        /// </summary>
        /// <param name="vm">视图模型类对象</param>
        public void SetViewModel(IFactoryResetViewModel vm)
        {
            // The same object becomes both the XAML binding source and the stored view model, so
            // bindings and the field refer to one instance.
            this.DataContext = this.viewModel = vm;
            // Each call adds another subscription, and until this runs a successful authorization
            // cannot close the window.
            vm.Authorized += this.VmAuthorized;
        }

        /// <summary>
        /// 取消按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButtonClick(object sender,RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog, whose
            // return value becomes false here.
            this.DialogResult = false;

            this.Close();
        }

        /// <summary>
        /// 窗口加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender,RoutedEventArgs e)
        {
            this.PassBox.Focus();
        }

        /// <summary>
        /// 登录成功
        /// </summary>
        /// <param name="obj"></param>
        private void VmAuthorized(Account obj)
        {
            // Reports success to the ShowDialog caller as true; the Account argument is not used.
            this.DialogResult = true;

            this.Close();
        }

        #endregion
    }
}
