/*
 * Serializable base for source settings; a subclass's namespace locates the matching Database.
 */
using System;

namespace BelnoZo.Business.AddressBook
{
    [Serializable]
    public abstract class AddressBookSettings
    {
        protected AddressBookSettings() { }
    }
}
