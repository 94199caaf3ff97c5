/*
 * Lazily creates one DefaultDirectory and keeps it in a static field, so every factory instance
 * shares it; double-checked locking on syncRoot stops two threads that arrive at the same time
 * from both creating one.
 */
using System;
using IO;

namespace IO.Directory
{
    class DefaultDirectoryFactory : IDirectoryFactory
    {
        static private IDirectory directory = null;
        static private readonly object syncRoot = new Object();

        public IDirectory Directory
        {
            get
            {
                if (directory == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (directory == null)
                        {
                            directory = new DefaultDirectory();
                        }
                    }
                }
                return directory;
            }
        }
    }
}
