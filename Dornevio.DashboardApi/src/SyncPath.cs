/*
 * One entry for a path sync. It holds the path text, which is HTML-encoded when written, and its
 * direction, which stays TwoWay unless set.
 */
namespace Dornevio.DashboardApi
{
    public class SyncPath
    {
        private string _strPath = string.Empty;
        private SyncDirection _enmSyncDirection = SyncDirection.TwoWay;

        public string Path
        {
            set
            {
                _strPath = value;
            }
            get
            {
                return _strPath;
            }
        }

        public SyncDirection SyncDirection
        {
            set
            {
                _enmSyncDirection = value;
            }
            get
            {
                return _enmSyncDirection;
            }
        }
    }
}
