/*
 * Contract for label-keyed disk space monitoring of paths, reporting changes through
 * LocalDiskSpaceChanged.
 */
using System;

namespace BelnoZo.Business
{
    public interface ILocalDiskSpaceMonitor
    {
        event EventHandler<LocalDiskSpaceChangedEventArgs> LocalDiskSpaceChanged;
        void startMonitoring(string label, string path);
        void stopMonitoring(string label);
        void check();
    }
}
