using System.DirectoryServices.AccountManagement;
using Utilities.Interfaces;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Utilities.Windows
{
    /// <summary>
    /// Searches the domain of the current machine for users and groups by account name. Every
    /// search builds a new PrincipalContext and searcher per call and does not dispose them.
    /// </summary>
    class ActiveDirectoryContactManager : IActiveDirectoryContactManager
    {                
        /// <summary>
        /// Allows only 1 to 40 letters, digits, hyphens, underscores and whitespace, so a query
        /// can't inject LDAP filter characters such as '*', '(' or ')'. Null is not accepted:
        /// IsMatch throws ArgumentNullException.
        /// </summary>
        private Regex regex = new Regex(@"^[-_a-zA-Z0-9\s]{1,40}$");

        /// <summary>
        /// Users come first and groups are appended, then the whole list is ordered by
        /// ActiveDirectoryContact's own comparison, so the two kinds end up interleaved.
        /// </summary>
        public List<ActiveDirectoryContact> searchUsersAndGroups(string pQuery)
        {
            List<ActiveDirectoryContact> lstContacts = searchUsers(pQuery);
            List<ActiveDirectoryContact> lstGroups = searchGroups(pQuery);

            lstContacts.AddRange(lstGroups);

            lstContacts.Sort();

            return lstContacts;
        }

        public List<ActiveDirectoryContact> searchUsers( string pQuery )
        {
            return searchUsers( pQuery, false );
        }

        public List<ActiveDirectoryContact> searchGroups(string pQuery)
        {
            return searchGroups( pQuery, false);
        }

        /// <summary>
        /// With pOnlyOne the first match is returned whether or not it has an e-mail address, and
        /// with given, middle and surname filled in. Otherwise only users with an address are kept,
        /// and only name and address are set.
        /// </summary>
        public List<ActiveDirectoryContact> searchUsers(string pQuery, bool pOnlyOne)
        {
            if ( ! regex.IsMatch( pQuery ) )
            {
                throw new ArgumentException("Invalid Query");
            }

            List<ActiveDirectoryContact> lstContacts = new List<ActiveDirectoryContact>();

            PrincipalContext oPrincipalContext = new PrincipalContext(ContextType.Domain);
            UserPrincipal oUserPrincipal = new UserPrincipal(oPrincipalContext);
            // The wildcards on both sides make this a substring match, so "smi" finds "jsmith".
            oUserPrincipal.SamAccountName = "*" + pQuery + "*";

            PrincipalSearcher oPrincipalSearcher = new PrincipalSearcher();
            oPrincipalSearcher.QueryFilter = oUserPrincipal;

            if (pOnlyOne)
            {
                // FindOne returns null when nothing matches, and the member accesses below then
                // throw NullReferenceException.
                Principal oFirst = oPrincipalSearcher.FindOne();
                UserPrincipal oUser = (UserPrincipal)oFirst;

                ActiveDirectoryContact oContact = new ActiveDirectoryContact(oUser.Name, oUser.EmailAddress );     
                oContact.GivenName = oUser.GivenName;
                oContact.MiddleName = oUser.MiddleName;
                oContact.Surname = oUser.Surname;

                lstContacts.Add(oContact);                
            }
            else
            {
                PrincipalSearchResult<Principal> oResults = oPrincipalSearcher.FindAll();
                foreach (Principal oItem in oResults)
                {
                    UserPrincipal oUser = (UserPrincipal)oItem;
                    if (!string.IsNullOrEmpty(oUser.EmailAddress))
                    {
                        lstContacts.Add(new ActiveDirectoryContact(oUser.Name, oUser.EmailAddress));
                    }
                    
                }
            }

            
            
            return lstContacts;
        }


        /// <summary>
        /// Groups are returned even without an e-mail address. Each one carries its members,
        /// expanded recursively.
        /// </summary>
        public List<ActiveDirectoryContact> searchGroups(string pQuery, bool pOnlyOne)
        {
            if (!regex.IsMatch(pQuery))
            {
                throw new ArgumentException("Invalid Query");     
            }

            List<ActiveDirectoryContact> lstContacts = new List<ActiveDirectoryContact>();
            
            PrincipalContext oPrincipalContext = new PrincipalContext(ContextType.Domain);
            GroupPrincipal oGroupPrincipal = new GroupPrincipal(oPrincipalContext);
            oGroupPrincipal.SamAccountName = "*" + pQuery + "*";

            PrincipalSearcher oPrincipalSearcher = new PrincipalSearcher();
            oPrincipalSearcher.QueryFilter = oGroupPrincipal;

            if (pOnlyOne)
            {
                Principal oFirst = oPrincipalSearcher.FindOne();
                GroupPrincipal oGroup = (GroupPrincipal)oFirst;

                ActiveDirectoryContact oContact = new ActiveDirectoryContact(oGroup.Name);
                oContact.Children = buildRecursiveContacts(oGroup);
                
                lstContacts.Add(oContact);
            }
            else
            {
                PrincipalSearchResult<Principal> oResults = oPrincipalSearcher.FindAll();
                foreach (Principal oItem in oResults)
                {
                    GroupPrincipal oGroup = (GroupPrincipal)oItem;
                    ActiveDirectoryContact oContact = new ActiveDirectoryContact(oGroup.Name);
                    oContact.Children = buildRecursiveContacts(oGroup);
                    lstContacts.Add(oContact);
                }
            }
                        
            
            return lstContacts;
        }
        /// <summary>
        /// Members whose distinguished name contains "OU=GROUPS" (compared case-insensitively) are
        /// treated as groups and expanded. Anything else is cast to UserPrincipal, which throws for
        /// other principal types such as computers in other OUs. Users without an e-mail address
        /// are dropped. A group that contains itself, directly or through other groups, recurses
        /// without end.
        /// </summary>
        protected List<ActiveDirectoryContact> buildRecursiveContacts( GroupPrincipal pOFirst )
        {
            List<ActiveDirectoryContact> lstContacts = new List<ActiveDirectoryContact>();
            try
            {
                foreach (Principal oItem in pOFirst.Members)
                {
                    // The name of the enclosing group is only a placeholder here; both branches
                    // overwrite it with the member's account name.
                    ActiveDirectoryContact oContact = new ActiveDirectoryContact(pOFirst.Name);
                    if (oItem.DistinguishedName.ToUpper().Contains("OU=GROUPS"))
                    {
                        GroupPrincipal oGroup = (GroupPrincipal)oItem;
                        oContact.Children = buildRecursiveContacts(oGroup);
                        oContact.Name = oGroup.SamAccountName;
                        lstContacts.Add(oContact); 
                    }
                    else
                    {
                        UserPrincipal oUser = (UserPrincipal)oItem;

                        if (!string.IsNullOrEmpty(oUser.EmailAddress))
                        {
                            oContact.Email = oUser.EmailAddress;
                            oContact.Name = oUser.SamAccountName;
                            lstContacts.Add(oContact);
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Rethrowing this way resets the exception's stack trace to this line.
                throw ex;
            }
            return lstContacts;
        }
    }
}
