/*
 * Exposes static search methods for directory user and group accounts. Each forwards its query,
 * and the pOnlyOne flag where given, unchanged to ConcreteFactory, which is inherited from
 * UtilitiesAbstractFactory for IActiveDirectoryContactManager. The returned list is passed back as
 * is.
 */
using Utilities.Interfaces;

namespace Utilities {
    public class ActiveDirectoryContactManager : UtilitiesAbstractFactory<IActiveDirectoryContactManager> {
        /// <summary>
        ///     Search for user- and groupaccounts
        /// </summary>
        public static System.Collections.Generic.List<ActiveDirectoryContact> searchUsersAndGroups(string pQuery) {
            return ConcreteFactory.searchUsersAndGroups(pQuery);
        }

        /// <summary>
        ///     Search for user accounts
        /// </summary>
        public static System.Collections.Generic.List<ActiveDirectoryContact> searchUsers(string pQuery) {
            return ConcreteFactory.searchUsers(pQuery);
        }

        /// <summary>
        /// pOnlyOne is only passed through; how it limits the results is decided by the
        /// ConcreteFactory implementation.
        /// </summary>
        public static System.Collections.Generic.List<ActiveDirectoryContact> searchUsers(string pQuery, bool pOnlyOne) {
            return ConcreteFactory.searchUsers(pQuery, pOnlyOne);
        }

        /// <summary>
        ///     Search for group accounts
        /// </summary>
        public static System.Collections.Generic.List<ActiveDirectoryContact> searchGroups(string pQuery) {
            return ConcreteFactory.searchGroups(pQuery);
        }

        public static System.Collections.Generic.List<ActiveDirectoryContact> searchGroups(string pQuery, bool pOnlyOne) {
            return ConcreteFactory.searchGroups(pQuery, pOnlyOne);
        }
    }
}
