/*
 * Contract for a disposable watcher: init sets path and delay, then events report changes.
 */
using System;

namespace Utilities.Interfaces
{
    public interface IFileSystemWatcher : IDisposable
    {
        event EventHandler error;
        event FilesChangedEventHandler filesChanged;
        bool init(string pWatchPath, int pDelay);


        void Flush();
    }
}
