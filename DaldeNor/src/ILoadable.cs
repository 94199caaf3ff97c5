using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DaldeNor
{
    /// <summary>
    /// Written from its callers (027 CachedArchive, 048 archives and replica events, 020 PathPermissionUpdater,
    /// 007 SyncBehavior, 068 WorkspaceTask): an object whose content is loaded on demand, reporting its state.
    /// </summary>
    public interface ILoadable
    {
        event EventHandler<LoadedEventArgs> Loaded;

        bool IsLoaded { get; }

        /// <summary>One entry per loaded part (the object itself or the parts it is made of).</summary>
        IEnumerable<LoadStateResult> LoadingState { get; }

        void Load();

        Task LoadAsync();
    }

    public enum LoadState
    {
        NotLoaded,
        Loading,
        Loaded,
        Ready,
        Error,
        Exception,
        LoadingFailed
    }

    public class LoadStateResult
    {
        public Type Type { get; set; }

        public LoadState State { get; set; }
    }

    /// <summary>
    /// How long a load took and the error it raised; Exception stays null when the load succeeded.
    /// </summary>
    public class LoadedEventArgs : EventArgs
    {
        public TimeSpan ElapsedTime { get; }

        public Exception Exception { get; }

        public LoadedEventArgs(TimeSpan elapsedTime, Exception exception = null)
        {
            ElapsedTime = elapsedTime;
            Exception = exception;
        }
    }
}
