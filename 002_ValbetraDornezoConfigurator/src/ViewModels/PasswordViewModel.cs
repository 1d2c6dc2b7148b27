/*
 * Login view model: the user picks one of three localized account names and enters a password in a
 * PasswordBox passed as the OkayCommand parameter. ValidatePassword asks the account manager for a
 * matching account. On success it stores the account, which GetAccont returns later, and raises
 * Authorized; otherwise it sets ShowErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using ResourcesCore = Valbetra.Dornezo.Configurator.Properties.Resources;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public class PasswordViewModel : ViewModelLocal, IPasswordViewModel
   {
      private readonly IAccountManager accMan;
      private readonly String[] userNames;
      private Account resultAccont;
      private Boolean showError;
      private String user;

      public PasswordViewModel(IAccountManager accountManager)
      {
         if (accountManager == null)
            throw new ArgumentNullException("accountManager");

         accMan = accountManager;
         // The command receives the PasswordBox itself, and the text is read from it only when the
         // command runs.
         OkayCommand = new RelayCommand<PasswordBox>(ValidatePassword);
         resultAccont = null;
         userNames = new String[] { ResourcesCore.Authentication_LoginName_User,
                                 ResourcesCore.Authentication_LoginName_Installer,
                                 ResourcesCore.Authentication_LoginName_Admin };
         // The first name in the list is the default selection.
         user = userNames[0];
      }

      public event Action<Account> Authorized;

      /// <summary>
      /// Returns null until a password has been accepted.
      /// </summary>
      public Account GetAccont()
      {
         return resultAccont;
      }

      public IEnumerable<String> UserNames
      {
         get { return userNames; }
      }

      public Boolean ShowErrorMessage
      {
         get { return showError; }
         private set
         {
            showError = value;
            RaisePropertyChanged(() => ShowErrorMessage);
         }
      }
      public String User
      {
         get { return user; }
         set
         {
            user = value;
            RaisePropertyChanged(() => User);
         }
      }

      public RelayCommand<PasswordBox> OkayCommand { get; private set; }

      private void OnAuthorized(Account account)
      {
         Action<Account> handler = Authorized;
         if (handler != null)
            handler(account);
      }

      /// <summary>
      /// Uses the currently selected User name. A failed attempt leaves any earlier result in
      /// place, and ShowErrorMessage is never reset to false here.
      /// </summary>
      private void ValidatePassword(PasswordBox pass)
      {
         String password = pass.Password;
         Account acc = accMan.GetAccount(user, password);
         if (acc != null)
         {
            resultAccont = acc;
            OnAuthorized(resultAccont);
            return;
         }
         ShowErrorMessage = true;
      }
   }
}
