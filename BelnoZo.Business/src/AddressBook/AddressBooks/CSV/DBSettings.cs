/*
 * Settings for the CSV source: only the path of the file to import. It is empty by default, and
 * Database.GetData requires an existing, non-empty .csv path.
 */
namespace BelnoZo.Business.AddressBook.AddressBooks.CSV
{
    public class DBSettings : AddressBookSettings
    {
        #region Declarations
        private string _srtFilePath;
        #endregion

        #region Properties
        public string FilePath { get { return _srtFilePath; } set { _srtFilePath = value; } }
        #endregion

        #region Constructors
        public DBSettings()
        {
            _srtFilePath = "";
        }
        #endregion	
    }
}
