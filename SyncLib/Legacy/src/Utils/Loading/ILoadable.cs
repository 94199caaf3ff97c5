/*
 * Contract for objects that load synchronously or asynchronously, exposing their load state and a
 * Loaded event.
 */
using System;

namespace SyncLib.Utils.Loading
{
    public interface ILoadable
    {
        event EventHandler<LoadedEventArgs> Loaded;

        bool IsLoaded { get; }

        void Load();

        System.Threading.Tasks.Task LoadAsync();
    }
}
