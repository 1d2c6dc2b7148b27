/*
 * Lets the user pick one of three login names and enter a password; the okay command checks the
 * pair against the account manager. A failed check sets ShowErrorMessage. A successful check
 * stores the account, which GetAccont then returns, and raises Authorized with it.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Valbetra.Dornezo.Configurator.Policy;
    using GalaSoft.MvvmLight.Command;

    public class PasswordViewModel : ViewModelLocal, IPasswordViewModel
    {
        private readonly IAccountManager accMan;

        private readonly RelayCommand<PasswordBox> okayCmd;

        private bool showError;

        private string user;

        private Account resultAccont;

        private readonly string[] userNames;

        public event Action<Account> Authorized;

        public PasswordViewModel(IAccountManager accountManager)
        {
            if (accountManager == null)
            {
                throw new ArgumentNullException("accountManager");
            }

            this.accMan = accountManager;

            // No can-execute predicate is given, so the command is always enabled. It receives the
            // PasswordBox itself because the box's Password is not a bindable property.
            this.okayCmd = new RelayCommand<PasswordBox>(this.ValidatePassword);

            this.resultAccont = null;

            this.userNames = new[]
                             {
                                 Properties.Resources.Authentication_LoginName_User,
                                 Properties.Resources.Authentication_LoginName_Installer,
                                 Properties.Resources.Authentication_LoginName_Admin
                             };

            // The user selection starts on the first name in the list.
            this.user = this.userNames[0];
        }

        /// <summary>
        /// Returns null until a password has been accepted.
        /// </summary>
        public Account GetAccont()
        {
            return this.resultAccont;
        }

        public IEnumerable<string> UserNames
        {
            get { return this.userNames; }
        }

        public bool ShowErrorMessage
        {
            get
            {
                return this.showError;
            }

            private set
            {
                this.showError = value;

                this.RaisePropertyChanged("ShowErrorMessage");
            }
        }

        public string User
        {
            get
            {
                return this.user;
            }

            set
            {
                this.user = value;

                this.RaisePropertyChanged("User");
            }
        }

        public RelayCommand<PasswordBox> OkayCommand
        {
            get
            {
                return this.okayCmd;
            }
        }

        private void ValidatePassword(PasswordBox pass)
        {
            var password = pass.Password;

            // A null result means the name and password were rejected. In that case the previously
            // stored account stays unchanged.
            var userAccont = this.accMan.GetAccount(this.user,password);

            if(userAccont == null)
            {
                this.ShowErrorMessage = true;

                return;
            }

            this.resultAccont = userAccont;

            this.OnAuthorized(this.resultAccont);
        }

        private void OnAuthorized(Account account)
        {
            var handler = this.Authorized;
            if(handler != null)
            {
                handler(account);
            }
        }
    }
}
