/*
 * Sets or clears the authentication token on each account: logon asks the logon API for a token,
 * while logout only blanks the token locally. The batch methods are lazy iterators, so nothing
 * runs until the result is enumerated. The async versions force that enumeration on a thread-pool
 * thread and return a list. Accounts are changed in place and returned as the same objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.Logon.Provider;
using ClientAPI.Exceptions;
using ClientAPI.Logon;
using Logging;

namespace Client.Logon
{
    public interface ILogonController
    {
        IEnumerable<AccountProvider> LogonAccounts(IEnumerable<AccountProvider> accounts);

        Task<List<AccountProvider>> LogonAccountsAsync(IEnumerable<AccountProvider> accounts);

        IEnumerable<AccountProvider> LogoutAccounts(IEnumerable<AccountProvider> accounts);

        Task<List<AccountProvider>> LogoutAccountsAsync(IEnumerable<AccountProvider> accounts);
    }

    public class LogonController : ILogonController
    {
        private readonly ILog applicationLog;
        private readonly ILogonApi logonApi;

        public LogonController(ILogonApi logonApi, ILog applicationLog)
        {
            this.logonApi = logonApi;
            this.applicationLog = applicationLog;
        }

        /// <summary>
        /// Each account is logged on only when the caller reaches it, so enumerating the result
        /// twice logs on twice.
        /// </summary>
        public IEnumerable<AccountProvider> LogonAccounts(IEnumerable<AccountProvider> pAccounts)
        {
            foreach (var account in pAccounts)
            {
                yield return LogonAccount(account);
            }
        }

        public async Task<List<AccountProvider>> LogonAccountsAsync(IEnumerable<AccountProvider> pAccounts)
        {
            // ToList runs every logon inside Task.Run; an unexpected exception stops the batch and
            // faults the task, while accounts already handled keep their new tokens.
            return await Task.Run(() => LogonAccounts(pAccounts).ToList());
        }

        private AccountProvider LogonAccount(AccountProvider account)
        {
            applicationLog.Info("Logon account " + account.Email);

            try
            {
                var token = logonApi.Logon(account.Email, account.EncryptedPassword);
                account.Token = token;
            }
            catch (NotLoggedOnException ex)
            {
                // A rejected logon leaves the account with an empty token and lets the batch
                // continue.
                applicationLog.Error($"Invalid logon for account [{account.Email}]: {ex.Status}", ex);
                account.Token = "";
            }
            catch (Exception ex)
            {
                applicationLog.Error($"Logon for account [" + account.Email + "] failed: ", ex);
                // Any other failure propagates and ends the enumeration in progress.
                throw;
            }

            applicationLog.Info($"Logon for account [" + account.Email + "] succeeded");

            return account;
        }

        public IEnumerable<AccountProvider> LogoutAccounts(IEnumerable<AccountProvider> pAccounts)
        {
            foreach (var account in pAccounts)
            {
                yield return LogoutAccount(account);
            }
        }

        public async Task<List<AccountProvider>> LogoutAccountsAsync(IEnumerable<AccountProvider> pAccounts)
        {
            return await Task.Run(() => LogoutAccounts(pAccounts).ToList());
        }

        private AccountProvider LogoutAccount(AccountProvider account)
        {
            applicationLog.Info("Logout account " + account.Email);
            // Logout makes no API call; it only clears the stored token.
            account.Token = string.Empty;
            return account;
        }
    }
}
