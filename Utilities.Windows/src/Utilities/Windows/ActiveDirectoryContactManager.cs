/*
 * Looks up domain users and groups in Active Directory whose account names contain a query, and
 * turns them into ActiveDirectoryContact lists. Each search checks the query against one pattern,
 * builds a principal with a wildcard account-name filter, and runs it through a PrincipalSearcher
 * for either the first match or all matches. buildRecursiveContacts expands each group's
 * membership depth-first through nested groups, using a per-thread set of group distinguished
 * names to stop at cycles. The combined search joins the user and group results and sorts them.
 */
using System.DirectoryServices.AccountManagement;
using Utilities.Interfaces;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Utilities.Windows
{
    class ActiveDirectoryContactManager : IActiveDirectoryContactManager
    {                
        /// <summary>
        /// Queries must be 1 to 40 characters of ASCII letters, digits, hyphen, underscore or
        /// whitespace. Anything else, including the empty string or a '*', makes both search
        /// overloads throw ArgumentException before a directory context is created.
        /// </summary>
        private Regex regex = new Regex(@"^[-_a-zA-Z0-9\s]{1,40}$");

        /// <summary>
        /// Distinguished names of the groups currently being expanded on this thread.
        /// </summary>
        [ThreadStatic]
        private static HashSet<string> visitedGroups;

        /// <summary>
        /// Both searches return all matches. A query that fails the pattern throws from the user
        /// search before any group search runs. Sort uses the default comparer of
        /// ActiveDirectoryContact, so that type decides the order.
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
        /// With pOnlyOne, the first match is returned with given, middle and surname filled in,
        /// even if it has no e-mail address. Without it, matches lacking an e-mail address are left
        /// out, and only name and e-mail are set.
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
            // The wildcards on both sides make this a contains match: "ann" finds "ann", "joann"
            // and "annika".
            oUserPrincipal.SamAccountName = "*" + pQuery + "*";

            PrincipalSearcher oPrincipalSearcher = new PrincipalSearcher();
            oPrincipalSearcher.QueryFilter = oUserPrincipal;

            if (pOnlyOne)
            {
                // FindOne returns null when nothing matches, and the list is then returned empty.
                Principal oFirst = oPrincipalSearcher.FindOne();
                UserPrincipal oUser = (UserPrincipal)oFirst;
                if (oUser == null) return lstContacts;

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
        /// Every matching group is returned regardless of e-mail, with its expanded membership in
        /// Children.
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
                if (oGroup == null) return lstContacts;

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
        /// Members that are groups are expanded. Members that are neither groups nor users, such
        /// as computers, are skipped. Users without an e-mail address are dropped. A group that
        /// contains itself, directly or through other groups, is not expanded again.
        /// </summary>
        protected List<ActiveDirectoryContact> buildRecursiveContacts( GroupPrincipal pOFirst )
        {
            List<ActiveDirectoryContact> lstContacts = new List<ActiveDirectoryContact>();
            // A ThreadStatic field starts as null on each thread, so the set is created here
            // rather than by an initializer, which would run for one thread only.
            if (visitedGroups == null) visitedGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The set holds only the groups on the current expansion path. A group already on it
            // means the membership loops back, and the empty list stops the recursion: if A
            // contains B and B contains A, the inner A gets no children.
            if (!visitedGroups.Add(pOFirst.DistinguishedName)) return lstContacts;
            try
            {
                foreach (Principal oItem in pOFirst.Members)
                {
                    // The contact starts with the parent group's name, but both branches that keep
                    // it overwrite that with the member's account name.
                    ActiveDirectoryContact oContact = new ActiveDirectoryContact(pOFirst.Name);
                    if (oItem is GroupPrincipal)
                    {
                        GroupPrincipal oGroup = (GroupPrincipal)oItem;
                        oContact.Children = buildRecursiveContacts(oGroup);
                        oContact.Name = oGroup.SamAccountName;
                        lstContacts.Add(oContact); 
                    }
                    else
                    {
                        UserPrincipal oUser = oItem as UserPrincipal;

                        if (oUser != null && !string.IsNullOrEmpty(oUser.EmailAddress))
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
                throw ex;
            }
            finally
            {
                // Removing the name on the way out, even when enumeration throws, cuts only
                // cycles: if B and C both contain D, D is expanded under each. It also leaves the
                // set empty for the next search.
                visitedGroups.Remove(pOFirst.DistinguishedName);
            }
            return lstContacts;
        }
    }
}
