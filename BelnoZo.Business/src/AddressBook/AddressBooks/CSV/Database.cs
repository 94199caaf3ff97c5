/*
 * Reads contacts from the CSV file named in the settings. GetData checks the path, reads all
 * lines, then offers the same lines to each parser named by the CSVTransformers enumeration until
 * one returns a non-null array. A layout that every parser rejects gives an empty list. Failures
 * are ArgumentExceptions carrying numeric message codes, which the factory passes on.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

using BelnoZo.Data.Enumerations;
using BelnoZo.Data.BO;
using BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer;


namespace BelnoZo.Business.AddressBook.AddressBooks.CSV
{
    public class Database : IDatabase 
    {
        #region Declarations
        private string _strName;
        private int _intOrder;
        private AddressBookSettings _absSettings;
        #endregion

        #region Properties
        public string Name { get { return _strName; } set { _strName = value; } }
        public int Order { get { return _intOrder; } set { _intOrder = value; } }
        public AddressBookSettings Settings { get { return _absSettings; } set { _absSettings = value; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Defaults are an empty name, order 0 and fresh CSV settings. GetData reads its parameter,
        /// not this Settings property.
        /// </summary>
        public Database()
        {
            _strName = "";
            _intOrder = 0;
            _absSettings = new CSV.DBSettings();
        }
        #endregion

        #region IAddressBook Members

        public List<AddressBookEntry> GetData(AddressBookSettings pSettings)
        {
            List<AddressBookEntry> Arr = new List<AddressBookEntry>();
            // Settings of another source's type make this cast throw InvalidCastException.
            DBSettings dbs = (DBSettings)pSettings;
            string FilePath = dbs.FilePath;
            if (String.IsNullOrEmpty(FilePath))
            {
                throw new ArgumentException("1613");
            }

            if (File.Exists(FilePath))
            {
                // The extension test ignores case, so "List.CSV" passes. It runs only after the
                // file is known to exist, so a missing file reports 1615 rather than 1614.
                if (!Path.GetExtension(FilePath).ToLower().Equals(".csv"))
                {
                    throw new ArgumentException("1614");
                }
                FileInfo fi = new FileInfo(FilePath);
                // The length is converted to an Int32; a file over Int32.MaxValue bytes makes
                // Parse throw OverflowException.
                string[] s = ReadFile(FilePath, Int32.Parse(fi.Length.ToString()));

                // Enum.GetNames lists names in order of their values, which sets the order in
                // which parsers are tried. A name N maps to the class
                // CSVTransformer.NCSVTransformer in this assembly.
                foreach (string CSVTransformerName in System.Enum.GetNames(typeof(CSVTransformers)))
                {
                    ICSVTransformer ICT = getTransformer("BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer." + CSVTransformerName + "CSVTransformer");
                    AddressBookEntry[] ABEArr = ICT.Parse(s);
                    // The first parser that recognises the layout wins, and the rest are not
                    // tried.
                    if (ABEArr != null)
                    {
                        Arr.AddRange(ABEArr);
                        break;
                    }
                }

            }
            else
            {
                throw new ArgumentException("1615");
            }
            return Arr;
        }
        #endregion

        #region Private Functions

        private string[] ReadFile(string FileName, int FileSize)
        {
            List<string> l = new List<string>();
            // The reader decodes as UTF-8 unless a byte-order mark says otherwise. Closing it also
            // closes this FileStream.
            FileStream fs = new FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            string buffer;
            while ((buffer = sr.ReadLine()) != null)
            {
                l.Add(buffer);
            }
            sr.Close();
            sr.Dispose();
            return l.ToArray();
        }

        private ICSVTransformer getTransformer(string TypeName)
        {
            // Assembly.GetType returns null for an unknown name, and CreateInstance then throws,
            // so every enum name needs a matching class here.
            Type objType = Assembly.GetExecutingAssembly().GetType(TypeName);
            return (ICSVTransformer)Activator.CreateInstance(objType);

        }
        #endregion
    }
}
