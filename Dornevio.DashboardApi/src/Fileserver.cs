/*
 * Holds the data for one fileserver as listed by GetActiveFileserversDashboardApiResponse: name,
 * label, path, read-only flag and type. Each property reads and writes its own field with no
 * checks, so null can be stored.
 */
using System;

namespace Dornevio.DashboardApi
{
    public class Fileserver
    {
        /// <summary>
        /// The strings start empty, not null.
        /// </summary>
        private string _strName = string.Empty;
        private string _strLabel = string.Empty;
        private string _strCurrentPath = string.Empty;
        /// <summary>
        /// A new object is a team fileserver until Type is set. The response parser sets it for
        /// every entry it reads.
        /// </summary>
        private FileserverType _enmType = FileserverType.TeamFileserver;
        private bool _blnReadOnly = false;

        public string Name
        {
            set
            {
                _strName = value;
            }
            get
            {
                return _strName;
            }
        }

        public string Label
        {
            set
            {
                _strLabel = value;
            }
            get
            {
                return _strLabel;
            }
        }

        public string Path
        {
            set
            {
                _strCurrentPath = value;
            }
            get
            {
                return _strCurrentPath;
            }
        }

        public bool ReadOnly
        {
            set
            {
                _blnReadOnly = value;
            }
            get
            {
                return _blnReadOnly;
            }
        }

        public FileserverType Type
        {
            set
            {
                _enmType = value;
            }
            get
            {
                return _enmType;
            }
        }
    }
}
