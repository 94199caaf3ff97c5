/*
 * Finds address book sources by reflection and reads contacts from them. GetSettings collects
 * every namespace under the AddressBooks namespace in this assembly and creates each one's
 * DBSettings, keyed by the last segment of the namespace. GetEntries takes those settings back,
 * finds the Database type in each setting's own namespace and merges the lists they return. It
 * stops at the first source that throws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelnoZo.Business.AddressBook
{
    public class AddressBookFactory
    {
        #region Public Functions
        public static Dictionary<string, AddressBookSettings> GetSettings()
        {
            Dictionary<string, AddressBookSettings> Arr = new Dictionary<string, AddressBookSettings>();
            Assembly a = Assembly.GetExecutingAssembly();
            List<string> NameSpaces = new List<string>();
            foreach (System.Type objTypes in a.GetTypes())
            {
                // Contains also matches nested namespaces such as CSV.CSVTransformer; those have
                // no DBSettings type, so they are dropped in the next loop.
                if (objTypes != null && !string.IsNullOrEmpty(objTypes.Namespace) && objTypes.Namespace.Contains("BelnoZo.Business.AddressBook.AddressBooks") && !NameSpaces.Contains(objTypes.Namespace))
                {
                    NameSpaces.Add(objTypes.Namespace);
                }
            }

            foreach (string TempName in NameSpaces)
            {
                string[] nameParts = TempName.Split('.');
                Type objType = Type.GetType(TempName + ".DBSettings");
                if (objType != null)
                {
                    // Example: the namespace ending in .GMail gives the key "GMail". Two
                    // namespaces ending in the same segment would make Add throw.
                    Arr.Add(nameParts[nameParts.Length - 1], (AddressBookSettings)Activator.CreateInstance(objType));
                }
            }

            return Arr;
        }

        public static List<AddressBookEntry> GetEntries(Dictionary<string, AddressBookSettings> pSettings)
        {
            List<AddressBookEntry> Arr = new List<AddressBookEntry>();
            foreach (KeyValuePair<string, AddressBookSettings> setting in pSettings)
            {
                try
                {
                    // The source is identified only by the runtime namespace of the settings
                    // object, so a settings subclass must share its namespace with a class named
                    // Database.
                    Type objType = Type.GetType(setting.Value.GetType().Namespace + ".Database");
                    if (objType != null)
                    {
                        Arr.AddRange(((IDatabase)Activator.CreateInstance(objType)).GetData(setting.Value));
                    }
                }
                catch (Exception ex)
                {
                    // The new exception keeps the failing source's message code and that
                    // exception's inner exception. Entries gathered from earlier sources are
                    // discarded.
                    throw new ArgumentException(ex.Message,ex.InnerException);
                }
           }

            return Arr;
        }

       #endregion
    }
}
