/*
 * Holds one process-wide Unity container. Init stores the container built by a caller-supplied
 * function, and Get returns it, creating an empty UnityContainer on first use if none was stored.
 */
using System;
using Unity;

namespace Sync.Utilities {
    public static class SynclibContainer {
        static readonly object _syncroot = new object();
        static IUnityContainer _container = null;

        public static void Init(Func<IUnityContainer> func)
        {
            _container = func.Invoke();
        }

        public static IUnityContainer Get() {
            if (_container == null)
            {
                lock(_syncroot)
                {
                    // Checked again inside the lock so that only one waiting thread creates the
                    // default container.
                    if (_container == null)
                    {
                        _container = new UnityContainer();
                    }
                }
            }

            return _container;
        }
    }
}
