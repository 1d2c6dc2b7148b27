/*
 * Looks up an account from credentials, or a demo account by user name.
 */
namespace Valbetra.Dornezo.Configurator.Policy
{
    public interface IAccountManager
    {
        Account GetAccount(string user, string pass);

        Account GetDemoAccont(string user);
    }
}
