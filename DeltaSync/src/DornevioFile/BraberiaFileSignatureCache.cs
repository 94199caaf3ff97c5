using System.Collections.Generic;
using System.Linq;

namespace DeltaSync.DornevioFile
{
    /// <summary>
    /// Keeps a record of all BraberiaFileSignature instances in the process.
    /// </summary>
    public class BraberiaFileSignatureCache
    {
        /// <summary>
        /// The singleton instance of BraberiaFileSignatureCache.
        /// </summary>
        public static BraberiaFileSignatureCache Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_SyncRoot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new BraberiaFileSignatureCache();
                        }
                    }
                }

                return _Instance;
            }
        }
        private static BraberiaFileSignatureCache _Instance = new BraberiaFileSignatureCache();

        /// <summary>
        /// Used to lock the singleton instance initialization process.
        /// </summary>
        private static readonly object _SyncRoot = new object();

        /// <summary>
        /// Internal list of saved signatures.
        /// </summary>
        private readonly Dictionary<string, BraberiaFileSignature> _Signatures = new Dictionary<string, BraberiaFileSignature>();

        private BraberiaFileSignatureCache()
        {
            // nothing to do
        }

        /// <summary>
        /// Adds a signature to the internal list. If the key already exists, it gets overridden.
        /// </summary>
        /// <param name="path">The file path (key).</param>
        /// <param name="signature">The BraberiaFileSignature instance.</param>
        public void AddToCache(string path, BraberiaFileSignature signature)
        {
            // Every member locks _Signatures, so adding, reading and removing entries from
            // different threads do not overlap.
            lock (this._Signatures)
            {
                // A new path is added. An existing path has its value replaced, so only the latest
                // signature for each path is kept.
                if (this._Signatures.Keys.Contains(path) == false)
                {
                    this._Signatures.Add(path, signature);
                    return;
                }

                this._Signatures[path] = signature;
            }
        }

        /// <summary>
        /// Removes the signature from cache.
        /// </summary>
        /// <param name="path">The file path (key).</param>
        public void RemoveFromCache(string path)
        {
            lock (this._Signatures)
            {
                if (this._Signatures.Keys.Contains(path))
                {
                    this._Signatures.Remove(path);
                }
            }
        }

        /// <summary>
        /// Gets a signature, if it exists in the internal dictionary.
        /// </summary>
        /// <param name="path">The file path (key).</param>
        /// <returns>The signature instance, if it exists in the cache, or null.</returns>
        public BraberiaFileSignature GetSignature(string path)
        {
            lock (this._Signatures)
            {
                if (this._Signatures.Keys.Contains(path))
                {
                    return this._Signatures[path];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Between Contains and a later GetSignature, another thread may remove the entry. Check
        /// for null instead.
        /// </summary>
        public bool Contains(string path)
        {
            lock (this._Signatures)
            {
                return this._Signatures.Keys.Contains(path);
            }
        }
    }
}
