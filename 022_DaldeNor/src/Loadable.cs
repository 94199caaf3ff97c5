using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DaldeNor
{
    // Loading contract of the current generation, written from its users (020, 027, 048, 065, 068);
    // 091 holds an older SyncLib.Utils.Loading copy without load states.

    /// <summary>
    /// Object whose content is loaded on demand; LoadingState reports the state of it and of its parts.
    /// </summary>
    public interface ILoadable
    {
        event EventHandler<LoadedEventArgs> Loaded;

        bool IsLoaded { get; }

        IEnumerable<LoadStateResult> LoadingState { get; }

        void Load();

        Task LoadAsync();
    }

    /// <summary>
    /// How long a load took and the error that ended it (null after a successful load).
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

    public enum LoadState
    {
        NotLoaded,
        Loading,
        Loaded,
        Ready,
        Exception,
        Error,
        LoadingFailed
    }

    /// <summary>
    /// The load state of one loadable type.
    /// </summary>
    public class LoadStateResult
    {
        public Type Type { get; set; }
        public LoadState State { get; set; }
    }
}
