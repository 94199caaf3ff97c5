/*
 * Supplies the IDs of logged-on and logged-off accounts. It takes each account from the
 * IClientAccounts source, finds the roaming record with the same server user name, and parses that
 * record's string ID into a Guid. Each method opens one roaming unit of work per call and returns
 * a fully built list.
 */
using System;
using System.Collections.Generic;
using AccessControl;
using DB.Client.UoW;

namespace Client.Accounts.Providers
{
    public class ClientAccountIDProvider : IAccountIDProvider
    {
        /// <summary>
        /// This is set by the constructor, and both queries take their account lists from it.
        /// </summary>
        private IClientAccounts accounts = null;
        public ClientAccountIDProvider(IClientAccounts pAccounts)
        {
            accounts = pAccounts;
        }

        public IEnumerable<Guid> GetLoggedOnAccountIDs()
        {
            var retList = new List<Guid>();

            var logonAccounts = accounts.GetLoggedOnAccounts();

            using (ClientRoamingUnitOfWork roamingUow = new ClientRoamingUnitOfWork())
            {
                foreach (var account in logonAccounts)
                {
                    var matchingAccount = roamingUow.Accounts.GetAccountByServerUserName(account.ServerUserName);
                    // new Guid throws FormatException on an ID that is not a valid GUID string,
                    // and a null lookup result throws when ID is read. Either case ends the whole
                    // call.
                    retList.Add(new Guid(matchingAccount.ID));
                }
            }

            return retList;
        }

        public IEnumerable<Guid> GetLoggedOffAccountIDs()
        {
            var retList = new List<Guid>();

            var logoffAccounts = accounts.GetLoggedOffAccounts();

            using (ClientRoamingUnitOfWork roamingUow = new ClientRoamingUnitOfWork())
            {
                foreach (var account in logoffAccounts)
                {
                    var matchingAccount = roamingUow.Accounts.GetAccountByServerUserName(account.ServerUserName);
                    retList.Add(new Guid(matchingAccount.ID));
                }
            }

            return retList;
        }
    }
}
