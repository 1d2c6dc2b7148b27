/*
 * Login dialog contract: a user list, the chosen user, an OkayCommand taking the PasswordBox
 * itself, since WPF does not allow binding its Password, and Authorized carrying the Account.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Policy;
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    public interface IPasswordViewModel
    {
        IEnumerable<string> UserNames { get; }

        bool ShowErrorMessage { get; }

        string User { get; set; }

        Account GetAccont();

        GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.Controls.PasswordBox> OkayCommand { get; }

        event Action<Account> Authorized;
    }
}
