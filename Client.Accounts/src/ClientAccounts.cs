/*
 * Keeps the client's set of accounts in a concurrent dictionary keyed by account ID, filled from
 * local accounts by Load and merged with the results of logon. The constructor subscribes to the
 * account poller's events. Each handler finds the affected account by ServerUserName, applies the
 * change through the account and raises AccountsChanged. The Logon overloads wrap accounts as
 * AccountProvider objects, pass them to the logon controller and merge each result back through
 * ApplyLogon. They are lazy iterators, so nothing happens until the result is enumerated.
 * Dispose(true) removes the event subscriptions.
 */
using Accounts;
using Client.Accounts.Events;
using Client.Logon;
using ClientAPI.Account;
using ClientAPI.Client.Polling;
using ClientAPI.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ClientAPI.Response.Pipe;
using Client.Logon.Provider;
using Logging;
using DB.Client.UoW;
using DB.Client.Entity;

namespace Client.Accounts
{
    public class ClientAccounts : IClientAccounts, ILocalAccountController
    {
        private bool disposed = false;
        private ILog applicationLog;
        private IAccountApi accountApi;
        private ILogonController logoncontroller;
        private IApiAccountPoller accountEvents;
        private LocalAccountController localAccountController;

        public event EventHandler<AccountsChangedEventArgs> AccountsChanged;
        /// <summary>
        /// Keyed by account ID. Lookups by email or server user name scan the values linearly and
        /// return the first match.
        /// </summary>
        protected readonly ConcurrentDictionary<Guid, IClientAccount> accounts = new ConcurrentDictionary<Guid, IClientAccount>();

        /// <summary>
        /// The handlers are attached here and detached only in Dispose(true), so the poller keeps
        /// this object reachable until it is disposed.
        /// </summary>
        public ClientAccounts(ILog applicationLog, IAccountApi accountApi, IApiAccountPoller accountEvents, ILogonController logoncontroller)
        {
            this.accountApi = accountApi;
            this.accountEvents = accountEvents;
            this.logoncontroller = logoncontroller;
            this.applicationLog = applicationLog;

            accountEvents.PasswordChanged += OnPasswordChanged;
            accountEvents.AccountConfirmed += OnAccountConfirmed;
            accountEvents.TrialStarted += OnTrialStarted;
            accountEvents.TrialEnded += OnTrialEnded;
            accountEvents.AccountInfoUpdated += OnAccountInfoUpdated;

            localAccountController = new LocalAccountController();
        }

        /// <summary>
        /// Builds a ClientAccount for each local account, which reads the database and prepares the
        /// key for each one; no AccountsChanged event is raised.
        /// </summary>
        public virtual void Load()
        {
            var lAccounts =  GetLocalAccounts();
            foreach (LocalAccount account in lAccounts)
            {
                AddAccountUsingLocalAccount(account);
            }
        }

        /// <summary>
        /// TryAdd leaves an existing entry with the same ID in place and ignores the new one; no
        /// event is raised.
        /// </summary>
        public void Add(IClientAccount pAccount)
        {   
            accounts.TryAdd(pAccount.ID, pAccount);
        }

        public void AddRange(IEnumerable<IClientAccount> pAccounts)
        {
            foreach (IClientAccount account in pAccounts)
            {
                accounts.TryAdd(account.ID, account);
            }
        }

        /// <summary>
        /// The event fires only when an entry was actually removed, with an empty added list and
        /// the removed instance.
        /// </summary>
        public void Remove(IClientAccount pAccount)
        {
            IClientAccount removed;
            if (accounts.TryRemove(pAccount.ID, out removed))
            {
                AccountsChanged?.Invoke(this, new AccountsChangedEventArgs(new List<IClientAccount>(), new List<IClientAccount>() { removed }));
            }
        }

        /// <summary>
        /// Removes every account with that email, using a snapshot of the keys, and raises no
        /// event.
        /// </summary>
        public void Remove(string pEmail)
        {
            foreach (Guid key in accounts.Values.Where(a => a.Email == pEmail).Select(a => a.ID).ToList())
            {
                IClientAccount removed;
                accounts.TryRemove(key, out removed);
            }
        }

        public List<IClientAccount> GetAll()
        {
            return accounts.Values.ToList();
        }

        /// <summary>
        /// Uses the same non-empty-token rule as ClientAccount.IsLoggedOn.
        /// </summary>
        public virtual List<IClientAccount> GetLoggedOnAccounts()
        {
            return accounts.Values.Where(a => !string.IsNullOrEmpty(a.Token)).ToList();
        }

        public virtual List<IClientAccount> GetLoggedOffAccounts()
        {
            return accounts.Values.Where(a => string.IsNullOrEmpty(a.Token)).ToList();
        }

        public IClientAccount GetAccountByEmail(string pEmail)
        {
            return accounts.Values.FirstOrDefault(a => a.Email == pEmail);
        }

        public IClientAccount GetAccountByServerServerName(string pServerUserName)
        {
            return accounts.Values.FirstOrDefault(a => a.ServerUserName == pServerUserName);
        }

        public IClientAccount GetAccountById(Guid id)
        {
            return accounts.Values.FirstOrDefault(a => a.ID == id);
        }

        /// <summary>
        /// wrapper for localAccountController
        /// </summary>
        /// <returns></returns>
        public virtual List<LocalAccount> GetLocalAccounts()
        {
            return localAccountController.GetLocalAccounts();
        }

        public virtual List<LocalAccount> GetRememberMeLocalAccounts()
        {
            return localAccountController.GetRememberMeLocalAccounts();
        }

        /// <summary>
        /// Maps every held account to its roaming database record, skipping those not found, and
        /// returns the paths of the highest permissions across them. An unknown workspace gives an
        /// empty list.
        /// </summary>
        public virtual List<string> GetPathPermissionsForWorkspace(string workspaceName)
        {
            List<string> path = new List<string>();
            using (ClientRoamingUnitOfWork uow = new ClientRoamingUnitOfWork())
            {
                var dbAccounts = new List<DB.Client.Entity.Account>();
                foreach (var a in GetAll())
                {
                    var dbAccount = uow.Accounts.GetAccountByServerUserName(a.ServerUserName);
                    if (dbAccount != null)
                    {
                        dbAccounts.Add(dbAccount);
                    }
                }
                var workspace = uow.Workspaces.GetByName(workspaceName);
                if (workspace == null)
                {
                    return path;
                }
                path = uow.Permissions.GetHighestPermissionsForWorkspaceAndAccounts(workspace, dbAccounts).Select(p => p.Path).ToList();
                return path;
            }
        }

        /// <summary>
        /// AccountsChanged fires even when account.Confirm() reports failure; only an unknown ID
        /// returns false without an event.
        /// </summary>
        public virtual bool Confirm(Guid accountID)
        {
            IClientAccount account;
            if (accounts.TryGetValue(accountID, out account))
            {
                bool returnval = account.Confirm();
                AccountsChanged?.Invoke(this, new AccountsChangedEventArgs(new List<IClientAccount>() { account }, new List<IClientAccount>()));
                return returnval;
            }
            return false;
        }
        #region Event Handler

        /// <summary>
        /// Drops the account's token and logs it on again right away with the stored credentials.
        /// </summary>
        protected virtual void OnPasswordChanged(object sender, PipeMessageEventArgs<UpdatePassword> args)
        {
            var account = accounts.Values.FirstOrDefault(a => a.ServerUserName == args.PipeMessage.AccountName);
            if (account != null)
            {
                account.ResetToken();
                // The loop is what drives the lazy Logon; each processedAccount is a new instance
                // from ApplyLogon, not the object held in the dictionary.
                foreach (var processedAccount in this.Logon(new List<IClientAccount>() { account }))
                {
                    if (string.IsNullOrEmpty(processedAccount.Token)) // When Logon is successfull the logon process save to password in db
                    {
                        account.ClearPassword(args.PipeMessage.SSLTunnelCertificate);
                    }
                }

                // The event carries the dictionary's instance, whose token ApplyLogon has already
                // updated.
                AccountsChanged?.Invoke(this, new AccountsChangedEventArgs(new List<IClientAccount>() { account }, new List<IClientAccount>()));
            }
        }

        /// <summary>
        /// The result of StartTrial is ignored, so the event is raised even when the database
        /// update failed.
        /// </summary>
        protected virtual void OnTrialStarted(object sender, PipeMessageEventArgs<StartAccountTrial> args)
        {
            var account = accounts.Values.FirstOrDefault(a => a.ServerUserName == args.PipeMessage.AccountName);
            if (account != null)
            {
                account.StartTrial(args.PipeMessage.TrialExpiryDstamp);
                AccountsChanged?.Invoke(this, new AccountsChangedEventArgs(new List<IClientAccount>() { account }, new List<IClientAccount>()));
            }
        }

        protected virtual void OnTrialEnded(object sender, PipeMessageEventArgs<EndAccountTrial> args)
        {
            var account = accounts.Values.FirstOrDefault(a => a.ServerUserName == args.PipeMessage.AccountName);
            if (account != null)
            {
                account.EndTrial();
                AccountsChanged?.Invoke(this, new AccountsChangedEventArgs(new List<IClientAccount>() { account }, new List<IClientAccount>()));
            }
        }

        protected virtual void OnAccountConfirmed(object sender, PipeMessageEventArgs<AccountConfirmed> args)
        {
            var account = accounts.Values.FirstOrDefault(a => a.ServerUserName == args.PipeMessage.AccountName);
            if (account != null)
            {
                account.Confirm();
                AccountsChanged?.Invoke(this, new AccountsChangedEventArgs(new List<IClientAccount>() { account }, new List<IClientAccount>()));
            }
        }

        /// <summary>
        /// Refreshes the account from the server with its current token. Unlike
        /// OnAccountInfoUpdated, it raises no AccountsChanged event.
        /// </summary>
        public void UpdateAccount(Guid accountID)
        {
            var account = GetAccountById(accountID);
            if (account != null)
            {
                try
                {
                    var accountInfo = accountApi.GetAccountInfo(account.Token, true, null);
                    account.UpdateAccount(accountInfo);
                }
                catch (NotLoggedOnException)
                {
                    // ToList forces the lazy logon to run; the account info is not fetched again
                    // afterwards.
                    Logon(new List<IClientAccount> { account }).ToList();
                }
                catch (Exception)
                {
                    applicationLog.Error("Failed to update account nmsa" + account.ServerUserName + " mail " + account.Email);
                }
            }
        }

        public void UpdateAccount(IClientAccount account)
        {
            UpdateAccount(account.ID);
        }

        /// <summary>
        /// Same fetch-and-apply as UpdateAccount(Guid), plus an AccountsChanged event after a
        /// successful update.
        /// </summary>
        protected virtual void OnAccountInfoUpdated(object sender, PipeMessageEventArgs<UpdateAccountInfo> args)
        {
            var account = accounts.Values.FirstOrDefault(a => a.ServerUserName == args.PipeMessage.AccountName);
            if (account != null)
            {
                try
                {
                    var accountInfo = accountApi.GetAccountInfo(account.Token, true, null);
                    account.UpdateAccount(accountInfo);
                    AccountsChanged?.Invoke(this, new AccountsChangedEventArgs(new List<IClientAccount>() { account }, new List<IClientAccount>()));
                }
                catch (NotLoggedOnException)
                {
                    Logon(new List<IClientAccount> { account }).ToList();
                }
                catch (Exception ex)
                {
                    applicationLog.Error("Failed to get account info for account :" + account.Email,ex);
                }
            }
        }
        
        #endregion

        #region Logon Logic
        /// <summary>
        /// Logs on every held account. ApplyLogon writes back into the same dictionary while it is
        /// enumerated, which ConcurrentDictionary's enumerator allows.
        /// </summary>
        public virtual IEnumerable<IClientAccount> Logon()
        {
            foreach (var account in Logon(accounts.Values))
            {
                yield return account;
            }
        }

        /// <summary>
        /// The parameter hides the field; local accounts give their Password where client accounts
        /// give EncryptedPassword.
        /// </summary>
        public virtual IEnumerable<IClientAccount> Logon(IEnumerable<LocalAccount> accounts)
        {
            var accs = accounts.Select(a => new AccountProvider(a.ID, a.Email, a.Password, a.ServerUserName, a.CryptKey, a.EncryptedClientCertificate));
            foreach (var acc in logoncontroller.LogonAccounts(accs))
            {
                yield return ApplyLogon(acc);
            }
        }

        /// <summary>
        /// The parameter named accounts hides the field of the same name, so this works only on the
        /// given sequence.
        /// </summary>
        public virtual IEnumerable<IClientAccount> Logon(IEnumerable<IClientAccount> accounts)
        {
            var accs = accounts.Select(a => new AccountProvider(a.ID, a.Email, a.EncryptedPassword, a.ServerUserName, a.CryptKey, a.EncryptedClientCertificate));
            foreach (var acc in logoncontroller.LogonAccounts(accs))
            {
                yield return ApplyLogon(acc);
            }
        }

        /// <summary>
        /// Constructs a full ClientAccount, which loads from the database and decrypts the key, and
        /// returns it. If the ID is already held, the stored instance keeps its place and only
        /// receives the new token, so the returned object differs from the one in the dictionary.
        /// </summary>
        protected virtual IClientAccount ApplyLogon(AccountProvider acc)
        {
            var account = new ClientAccount(acc.ID, acc.Email, acc.EncryptedPassword, acc.ServerUserName, acc.CryptKey, acc.EncryptedClientCertificate);

            account.SetToken(acc.Token);

            // The add value is the new instance; the update delegate keeps the existing one and
            // only copies the token onto it.
            accounts.AddOrUpdate(acc.ID, account, (k, v) =>
            {
                v.SetToken(acc.Token);
                return v;
            });

            return account;
        }

        /// <summary>
        /// An entry already in the dictionary is left untouched, yet the newly built, discarded
        /// instance is still returned.
        /// </summary>
        protected virtual IClientAccount AddAccountUsingLocalAccount(LocalAccount acc)
        {
            ClientAccount account = new ClientAccount(acc.ID, acc.Email, acc.Password, acc.ServerUserName, acc.CryptKey, acc.EncryptedClientCertificate);
            accounts.AddOrUpdate(acc.ID, account, (k, v) =>
            {
                return v;
            });
            return account;
        }

        #endregion

        #region Dispose Pattern
        /// <summary>
        /// The finalizer passes false, so only the disposed flag is set and the event handlers stay
        /// attached.
        /// </summary>
        ~ClientAccounts()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls do nothing after the first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Unsubscribing runs only on an explicit Dispose, where the poller object can still be
            // safely used.
            if (disposing)
            {
                accountEvents.PasswordChanged -= OnPasswordChanged;
                accountEvents.AccountConfirmed -= OnAccountConfirmed;
                accountEvents.TrialStarted -= OnTrialStarted;
                accountEvents.TrialEnded -= OnTrialEnded;
                accountEvents.AccountInfoUpdated -= OnAccountInfoUpdated;
            }

            disposed = true;
        }
        #endregion
    }
}
