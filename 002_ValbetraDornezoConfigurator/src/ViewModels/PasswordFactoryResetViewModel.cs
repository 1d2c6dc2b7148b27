/*
 * Checks a password for a login name chosen from a fixed list and reports success through the
 * Authorized event. The view's OK command passes its PasswordBox to ValidatePassword, which asks
 * the account manager for a matching Account. On a match the account is stored for GetAccont and
 * Authorized fires; otherwise ShowErrorMessage is turned on.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;

using GalaSoft.MvvmLight.CommandWpf;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class PasswordFactoryResetViewModel : ViewModelLocal, IFactoryResetViewModel
    {
        private readonly IAccountManager accMan;

        private Account resultAccont;

        public event System.Action<Account> Authorized;

        public PasswordFactoryResetViewModel(IAccountManager accountManager)
        {
            if (accountManager == null)
                throw new System.ArgumentNullException("accountManager");

            accMan = accountManager;
            OkayCommand = new RelayCommand<PasswordBox>(ValidatePassword);
            resultAccont = null;
            // Four login names in a fixed order. The constructor then selects index 3, the
            // factory-reset name, so User starts on that entry.
            userNames = new[] 
            {
                Resources.Authentication_LoginName_User, 
                Resources.Authentication_LoginName_Installer, 
                Resources.Authentication_LoginName_Admin,
                Resources.Authentication_LoginName_FactoryReset,

            };
            user = userNames[3];
        }

        /// <summary>
        /// Returns null until ValidatePassword has found an account.
        /// </summary>
        public Account GetAccont()
        {
            return resultAccont;
        }

        private readonly string[] userNames;
        public IEnumerable<string> UserNames
        {
            get { return userNames; }
        }

        private bool showError;
        public bool ShowErrorMessage
        {
            get { return showError; }
            // Only ValidatePassword sets this, and only to true; nothing in this class sets it
            // back to false.
            private set
            {
                showError = value;
                RaisePropertyChanged("ShowErrorMessage");
            }
        }

        private string user;
        public string User
        {
            get { return user; }

            set
            {
                user = value;
                RaisePropertyChanged("User");
            }
        }

        public RelayCommand<PasswordBox> OkayCommand { get; private set; }

        private void OnAuthorized(Account account)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var t = Authorized;
            if (t != null)
            {
                t(account);
            }
        }

        private void ValidatePassword(PasswordBox pass)
        {
            // The password is read from the control itself, not from a bound property. The lookup
            // uses whatever User holds at that moment.
            var pasw = pass.Password;
            Account acc = accMan.GetAccount(user, pasw);
            if (acc != null)
            {
                resultAccont = acc;
                OnAuthorized(resultAccont);
            }
            else
            {
                ShowErrorMessage = true;
            }
        }
    }
}
