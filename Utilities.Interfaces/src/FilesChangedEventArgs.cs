/*
 * Event data that carries the list of file system events reported in one change notification.
 */
using System;
using System.Collections.Generic;

namespace Utilities.Interfaces
{
    public class FilesChangedEventArgs : EventArgs
    {
        public FilesChangedEventArgs(List<IFilesystemEvent> pChangedPaths)
        {
            // The caller's list is kept by reference, so later changes to it show through
            // ChangedPaths.
            ChangedPaths = pChangedPaths;
        }


        public List<IFilesystemEvent> ChangedPaths { get; private set; }


    }
}
