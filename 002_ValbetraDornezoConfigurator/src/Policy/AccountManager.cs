/*
 * Keeps a fixed set of named accounts, each paired with a role, and looks them up either by name
 * and password or, for demo use, by name alone. Names come from the resource strings, and two of
 * the entries carry the Admin role.
 */
using System.Linq;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.Policy {
    public class AccountManager : IAccountManager {
        private const string AdminPass = "<ADMIN_PASSWORD>";
        private const string AdminFactoryResetPass = "<INSTALLER_PASSWORD>";
        private const string InstallerPass = "<INSTALLER_PASSWORD>";

        private readonly Account[] accounts;
        private readonly string AdminName = Resources.Authentication_LoginName_Admin;
        private readonly string FactoryReset = Resources.Authentication_LoginName_FactoryReset;
        private readonly string InstallerName = Resources.Authentication_LoginName_Installer;
        private readonly string UserName = Resources.Authentication_LoginName_User;

        public AccountManager() {
            // Field initializers run before this constructor body, so the resource-based names are
            // already set when the accounts are built; how Check handles the User account's null
            // password is left to Account.
            accounts = new[] {
                new Account(UserName, null, Roles.User),
                new Account(AdminName, AdminPass, Roles.Admin),
                new Account(InstallerName, InstallerPass, Roles.Installer),
                new Account(FactoryReset, AdminFactoryResetPass, Roles.Admin)
            };
        }

        /// <summary>
        /// Returns the first account whose Check accepts the pair, or null when none does, so
        /// callers must treat null as a failed login.
        /// </summary>
        public Account GetAccount(string user, string pass) {
            return accounts.FirstOrDefault(account => account.Check(user, pass));
        }

        /// <summary>
        /// Matches on name only and ignores passwords; First throws InvalidOperationException when
        /// no account has that name.
        /// </summary>
        public Account GetDemoAccont(string user) {
            return accounts.First(a => a.Name == user);
        }
    }
}
