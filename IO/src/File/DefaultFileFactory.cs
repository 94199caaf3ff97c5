/*
 * Lazily builds one DefaultFile held in a static field, so all factory instances share it;
 * double-checked locking on syncRoot stops two threads that call at the same time from creating
 * two.
 */
using System;
using System.IO;
using IO;

namespace IO.File
{
    class DefaultFileFactory : IFileFactory
    {
        static private IFile file = null;
        static private readonly object syncRoot = new Object();

        public IFile File
        {
            get
            {
                if (file == null)
                {
                    lock (syncRoot)
                    {
                        if (file == null)
                        {
                            file = new DefaultFile();
                        }
                    }
                }
                return file;
            }
        }
    }
}
