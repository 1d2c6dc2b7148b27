/*
 * Checks two parts of the access policy. Login lookup maps each account name to its role.
 * Policeman frees the tabs a role may use and marks the tabs that are not named as busy.
 */
namespace Configurator.Tests.Model
{
using Unity;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Xunit;

  public class PolicyTests
  {
    /// <summary>
    /// A bare CitizenViewModel for a given id, so the test can read a tab's IsFree and IsBusy
    /// without a real page.
    /// </summary>
    class Tab : CitizenViewModel
    {
      public Tab(CitizenId id) : base(id) { }
    }

    [Fact]
    public void LoginFindsTheRoleAndRefusesAWrongPassword()
    {
      var accounts = new AccountManager();

      // The user account is found with a null password.
      Assert.Equal(Roles.User, accounts.GetAccount(Resources.Authentication_LoginName_User, null).Role);
      Assert.Equal(Roles.Installer, accounts.GetAccount(Resources.Authentication_LoginName_Installer, "<INSTALLER_PASSWORD>").Role);
      Assert.Equal(Roles.Admin, accounts.GetAccount(Resources.Authentication_LoginName_Admin, "<ADMIN_PASSWORD>").Role);
      // The admin name with the installer's password gives null, not the installer account,
      // because the name and the password must match together.
      Assert.Null(accounts.GetAccount(Resources.Authentication_LoginName_Admin, "<INSTALLER_PASSWORD>"));
    }

    [Fact]
    public void PolicemanReleasesTheTabsOfTheRoleAndMarksOthersBusy()
    {
      var policeman = new Policeman();
      // The policeman goes into the shared container before the tabs are built.
      InstanceManager.Container.RegisterInstance<IPoliceman>(policeman);
      var settings = new Tab(CitizenId.TabSettings);
      var database = new Tab(CitizenId.TabDataBase);

      policeman.SetRole(Roles.Installer);
      policeman.Raid();
      // The settings tab is named here; the asserts below show it stays not busy while the
      // database tab turns busy.
      policeman.SetBusy(true, CitizenId.TabSettings);

      Assert.True(settings.IsFree);
      Assert.False(database.IsFree);
      Assert.False(settings.IsBusy);
      Assert.True(database.IsBusy);
    }
  }
}
