/*
 * Login contract for factory reset whose members match IPasswordViewModel one for one. A user name
 * is chosen from UserNames, OkayCommand takes the PasswordBox, and Authorized delivers the
 * Account.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Policy;
using GalaSoft.MvvmLight.CommandWpf;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IFactoryResetViewModel
    {
        bool ShowErrorMessage { get; }
        IEnumerable<string> UserNames { get; }

        RelayCommand<PasswordBox> OkayCommand { get; }

        Account GetAccont();

        #region Property

        string User { get; set; }

        #endregion

        event Action<Account> Authorized;
    }
}
