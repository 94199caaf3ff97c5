/*
 * Tracks sync failures per path, separately for local and remote changes, and counts how many
 * times each response code was recorded. Each entry in pathErrors is keyed by a path's Key string
 * plus a local/remote flag and holds a per-code counter. AddError creates or increments an entry,
 * and RemoveError drops one side's entry. The query methods scan every entry, so a path-only query
 * combines both sides. Their results are new dictionaries or lists built at call time.
 */
using Messaging.Enum;
using Sync.Replica;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IO.Path;

namespace Sync
{
    public class SyncErrors
    {
        public static int MAX_ERROR_COUNT = 3;

        /// <summary>
        /// Equality compares the path's Key string and the LocalChange flag, not the IPath object,
        /// so two IPath instances with the same Key share one entry.
        /// </summary>
        internal class SyncErrorKey
        {

            internal IPath Path { get; private set; }
            internal bool LocalChange { get; private set; }

            internal string PathKey { get { return Path.Key; } }

            public SyncErrorKey(IPath Path, bool localChange)
            {
                this.Path = Path;
                this.LocalChange = localChange;
            }


            public override bool Equals(object obj)
            {
                // Only an object of exactly the same runtime type can be equal.
                if (obj == null || !this.GetType().Equals(obj.GetType()))
                {
                    return false;
                }

                var key = obj as SyncErrorKey;

                return this.PathKey == key.PathKey && this.LocalChange == key.LocalChange;
            }

            public override int GetHashCode()
            {
                // Uses only the two fields that Equals compares, so equal keys always hash alike.
                return (LocalChange.GetHashCode() << 2) ^ PathKey.GetHashCode();
            }

            public override string ToString()
            {
                return $"{PathKey}LocalChange={LocalChange}";
            }
        }

        /// <summary>
        /// Per-code counters for one path and one side, held in a ConcurrentDictionary so
        /// increments from several threads go through AddOrUpdate.
        /// </summary>
        internal class SyncError
        {
            public IPath Path { get; private set; }
            private readonly ConcurrentDictionary<ResponseCode, int> condAndCount = new ConcurrentDictionary<ResponseCode, int>();

            public List<ResponseCode> GetCodes()
            {
                return condAndCount.Select(kv => kv.Key).ToList();
            }

            public Dictionary<ResponseCode, int> GetCodesWithCount()
            {
                return condAndCount.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
            public bool ContainsErrorCode(ResponseCode code)
            {
                return condAndCount.Any(kv => kv.Key == code);
            }

            /// <summary>
            /// Returns 0 for a code that was never recorded.
            /// </summary>
            public int GetErrorCount(ResponseCode code)
            {
                if (!condAndCount.ContainsKey(code))
                {
                    return 0;
                }

                int count;
                if (condAndCount.TryGetValue(code, out count))
                {
                    return count;
                }

                return 0;
            }

            public void AddError(ResponseCode code)
            {
                // The first occurrence of a code stores 1 and each later one adds 1, so a code
                // added three times reads 3.
                condAndCount.AddOrUpdate(code, 1, (k, v) => v = v + 1);
            }

            public SyncError(IPath Path, ResponseCode code)
            {
                this.Path = Path;
                // A new entry starts with its first code already counted once.
                this.AddError(code);
            }
        }

        private readonly ILocalReplica localReplica;
        private readonly IRemoteReplica remoteReplica;
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<ResponseCode, int>> errorsOnPath =
            new ConcurrentDictionary<string, ConcurrentDictionary<ResponseCode, int>>();

        /// <summary>
        /// Main store: one SyncError for each pair of path Key and side.
        /// </summary>
        private readonly ConcurrentDictionary<SyncErrorKey, SyncError> pathErrors =
            new ConcurrentDictionary<SyncErrorKey, SyncError>();


        public SyncErrors(ILocalReplica localReplica, IRemoteReplica remoteReplica)
        {
            this.localReplica = localReplica;
            this.remoteReplica = remoteReplica;
        }

        public bool AddError(IPath path, ResponseCode error, bool LocalChange)
        {
            try
            {
                // If the key already exists, the update delegate increments the stored SyncError
                // and the newly built one is discarded. If the key is new, that SyncError is
                // stored with a count of 1.
                pathErrors.AddOrUpdate(new SyncErrorKey(path, LocalChange), new SyncError(path, error), (k, v) =>
                {
                    v.AddError(error);
                    return v;
                });
            }
            catch (Exception)
            {
                // Any exception, such as one raised while hashing a key whose path is null, is
                // reported as false instead of being thrown.
                return false;
            }           

            return true;
        }

        public bool RemoveError(IPath path, bool LocalChange)
        {
            SyncError temp;
            try
            {
                // Removes all counts for one path and side and leaves the other side's entry
                // alone. It returns false when nothing was stored.
                return pathErrors.TryRemove(new SyncErrorKey(path, LocalChange), out temp);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the local and remote count maps for the path. Either one is empty rather than
        /// null when that side has no entry. Key equality makes each scan match at most one entry.
        /// </summary>
        public (Dictionary<ResponseCode, int>, Dictionary<ResponseCode, int>) GetErrorCodesForPath(IPath path)
        {
            var localError = pathErrors.Where(kv => kv.Key.Equals(new SyncErrorKey(path, true)))
                .Select(kv => kv.Value.GetCodesWithCount()).FirstOrDefault();

            var remoteError = pathErrors.Where(kv => kv.Key.Equals(new SyncErrorKey(path, false)))
                .Select(kv => kv.Value.GetCodesWithCount()).FirstOrDefault();

            if (localError == null)
            {
                localError = new Dictionary<ResponseCode, int>();
            }
            if (remoteError == null)
            {
                remoteError = new Dictionary<ResponseCode, int>();
            }

            return (localError, remoteError);
        }

        public (List<IPath>, List<IPath>) GetPathsForError(ResponseCode error)
        {
            // A path recorded on both sides for this code appears in both lists.
            var lPaths = pathErrors.Where(kv => kv.Key.LocalChange && kv.Value.ContainsErrorCode(error)).Select(kv => kv.Key.Path).ToList();
            var rPaths = pathErrors.Where(kv => !kv.Key.LocalChange && kv.Value.ContainsErrorCode(error)).Select(kv => kv.Key.Path).ToList();

            if (lPaths == null)
            {
                lPaths = new List<IPath>();
            }
            if (rPaths == null)
            {
                rPaths = new List<IPath>();
            }

            return (lPaths, rPaths);
        }

        public bool ContainsErrorCode(ResponseCode code)
        {
            return pathErrors.Any(kv => kv.Value.ContainsErrorCode(code));
        }

        public bool ContainsErrorCodeForPath(IPath path, ResponseCode code)
        {
            // Matches by path Key on either side, so it is true if the code was recorded for the
            // local change or the remote change.
            return pathErrors.Any(kv => kv.Key.PathKey == path.Key && kv.Value.ContainsErrorCode(code));
        }

        public int GetErrorCount(ResponseCode code)
        {
            // Totals the code's count over every path and both sides. For example, 2 local and 1
            // remote occurrences on one path plus 1 on another path give 4.
            return pathErrors.Where(kv => kv.Value.ContainsErrorCode(code)).Sum(kv => kv.Value.GetErrorCount(code));
        }

        public int GetErrorCountForPath(IPath path, ResponseCode code)
        {
            // Gives the same total limited to entries whose path Key matches, so local and remote
            // counts for that path are added together.
            return pathErrors.Where(kv => kv.Key.PathKey == path.Key && kv.Value.ContainsErrorCode(code)).Sum(kv => kv.Value.GetErrorCount(code));
        }
    }
}
