using System;
using System.Collections.Generic;

namespace Utilities.Interfaces
{
    /// <summary>
    /// Represents an active directory contact with name, email, given name, middle name, surname and children contacts.
    /// </summary>
    public class ActiveDirectoryContact : IComparable<ActiveDirectoryContact>
    {
        private String _strName;
        private String _strEmail;
        private String _strGivenName;
        private String _strMiddleName;
        private String _strSurname;
        private List<ActiveDirectoryContact> _children;

        /// <summary>
        /// Initialization with the name.
        /// </summary>
        /// <param name="pName">The contact name.</param>
        public ActiveDirectoryContact(String pName) : this(pName, "")
        {
        }

        /// <summary>
        /// Initialization with the name and email.
        /// </summary>
        /// <param name="pName">The contact name.</param>
        /// <param name="pEmail">The contact email address.</param>
		public ActiveDirectoryContact(String pName, String pEmail)
        {
            _strName = pName;
            _strEmail = pEmail;
            // Children starts as an empty list so members can be added without a null check;
            // given, middle and surname stay null until assigned.
            _children = new List<ActiveDirectoryContact>();
        }

        /// <summary>
        /// The contact name.
        /// </summary>
        public String Name
        {
            get
            {
                return _strName;
            }
            set
            {
                _strName = value;
            }
        }
        
        /// <summary>
        /// The contact email address.
        /// </summary>
        public String Email
        {
            get
            {
                return _strEmail;
            }
            set
            {
                _strEmail = value;
            }
        }
        
        /// <summary>
        /// The contact given name.
        /// </summary>
        public String GivenName
        {
            get
            {
                return _strGivenName;
            }
            set
            {
                _strGivenName = value;
            }
        }

        /// <summary>
        /// The contact middle name.
        /// </summary>
        public String MiddleName
        {
            get
            {
                return _strMiddleName;
            }
            set
            {
                _strMiddleName = value;
            }
        }

        /// <summary>
        /// The contact surname.
        /// </summary>
        public String Surname
        {
            get
            {
                return _strSurname;
            }
            set
            {
                _strSurname = value;
            }
        }

        /// <summary>
        /// The contact children contacts.
        /// </summary>
        public List<ActiveDirectoryContact> Children
        {
            get
            {
                return _children;
            }
            set
            {
                // The list is kept by reference, so later changes to the caller's list show here;
                // null is accepted and replaces the empty starting list.
                _children = value;
            }
        }

        /// <summary>
        /// Compares against another instance ordering by his name.
        /// </summary>
        /// <param name="contact">The other instance.</param>
        /// <returns>A positive value if this instance is greater, a negative value if it is smaller and 0 if equal.</returns>
        public int CompareTo(ActiveDirectoryContact contact)
        {
            // Ordering uses the culture-sensitive String.CompareTo on Name alone, so contacts with
            // equal names compare as 0 whatever their email or children. A null argument or a null
            // Name on this instance throws; a null Name on the other contact sorts it before this
            // one.
            return Name.CompareTo(contact.Name);
        }
    }
}
