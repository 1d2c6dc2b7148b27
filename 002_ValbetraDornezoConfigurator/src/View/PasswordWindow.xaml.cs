/*
 * Code-behind for a modal login prompt that pairs a role selector with a password box. A view
 * model attached through SetViewModel supplies the bindings and raises Authorized, which closes
 * the dialog with true, while Cancel closes it with false. Choosing the user role disables and
 * empties the password box, so a password can be typed only for the other roles.
 */
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View
{
    /// <summary>
    /// PasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordWindow : Window, IPasswordView
    {
        #region FIELD

        private IPasswordViewModel viewModel;

        #endregion

        #region CTOR

        /// <summary>
        /// 构造函数
        /// </summary>
        public PasswordWindow()
        {
            this.InitializeComponent();
            // Preselects the first role so the combo box never starts with no selection.
            this.RoleComboBox.SelectedIndex = 0;

            Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        #endregion

        #region METHOD

        /// <summary>
        /// 设置视图模型
        /// </summary>
        /// <param name="vm">视图模型类对象</param>
        public void SetViewModel(IPasswordViewModel vm)
        {
            // The same object becomes both the XAML binding source and the stored view model.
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
            // Focus is set on Loaded rather than in the constructor, because the password box only
            // takes keyboard focus once the window is shown.
            this.PassBox.Focus();
        }

        /// <summary>
        /// 角色发生选择变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoleComboBoxSelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            // SelectedValue is compared as a string with the localized user login name. A null
            // selection matches nothing and falls to the enabled branch, while a non-string value
            // would make the cast throw.
            if ((string)this.RoleComboBox.SelectedValue == Valbetra.Dornezo.Configurator.Properties.Resources.Authentication_LoginName_User)
            {
                this.PassBox.IsEnabled = false;
                // Clearing keeps a password typed under another role from staying in the box after
                // switching to the user role.
                this.PassBox.Password = string.Empty;
            }
            else
            {
                this.PassBox.IsEnabled = true;
            }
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
