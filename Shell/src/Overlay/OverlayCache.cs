using System.Collections.Concurrent;

namespace Shell.Overlay
{
    /// <summary>
    /// Cached of Workspacestatus
    /// </summary>
    internal class OverlayCache
    {
        /// <summary>
        /// Stores
        /// </summary>
        private ConcurrentDictionary<string, Overlay> _dicCache = new ConcurrentDictionary<string, Overlay>();
        /// <summary>
        /// The workspace root status is kept apart from the per-path entries and starts as InSync.
        /// </summary>
        private Overlay _enuMountPointStatus = Overlay.InSync;

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <param name="pRelativePath"></param>
        /// <returns></returns>
        public Overlay GetStatus(string pRelativePath)
        {
            // If another thread removes the entry between ContainsKey and TryGetValue, the lookup
            // falls through to InSync.
            Overlay l_enuReturn;

            if (_dicCache.ContainsKey(pRelativePath))
            {
                if (_dicCache.TryGetValue(pRelativePath, out l_enuReturn))
                {
                    return l_enuReturn;
                }
            }

            // An unknown path counts as InSync, which is why InSync entries are removed rather
            // than stored.
            return Overlay.InSync;
        }

        /// <summary>
        /// Set status
        /// </summary>
        /// <param name="pRelativePath">Relative Path of the file</param>
        /// <param name="pStatus">Current status of the path</param>
        /// <returns></returns>
        public bool SetStatus(string pRelativePath, Overlay pStatus)
        {
            //do nothing if the status is not set
            if (pStatus == Overlay.None)
            {
                return false;
            }

            // The return value means the view needs refreshing. It is true for an add, a changed
            // value, a removal, and always for Locked, which is never stored here. It is false for
            // None and when nothing changed.
            if (pStatus == Overlay.Locked)
            {
                //return true cause, this has nothing to do with lock status shell extension at this moment
                return true;
            }
            else if (pStatus == Overlay.InSync)
            {
                //remove the current item from the dichashtable and update the view                
                if (_dicCache.ContainsKey(pRelativePath))
                {
                    //remove the item from the dictionary
                    _dicCache.TryRemove(pRelativePath, out Overlay l_enuStatus);
                    return true;
                }

                return false;
            }
            else
            {
                if (_dicCache.ContainsKey(pRelativePath))
                {
                    //update if the item value is different 
                    if (_dicCache[pRelativePath] != pStatus)
                    {
                        _dicCache[pRelativePath] = pStatus;
                        return true;
                    }

                    return false;
                }
                else
                {
                    //add item to the dictionary
                    _dicCache.TryAdd(pRelativePath, pStatus);
                    return true;
                }
            }
        }

        public Overlay GetMountPointStatus()
        {
            return _enuMountPointStatus;
        }

        public void SetMountPointStatus(Overlay pStatus)
        {
            _enuMountPointStatus = pStatus;
        }
    }
}
