using System;
using Container = Unity.IUnityContainer;
using Unity;

namespace SyncLib.Utils.Ioc {
  public static class SynclibContainer {
    private static readonly object _syncroot = new object();
    private static Container _container = null;


    /// <summary>
    /// Replaces any container already set, including one Get made by default, so call this at
    /// startup before the first Get.
    /// </summary>
    public static void Init(Func<Container> func) {
      _container = func.Invoke();
    }

    /// <summary>
    /// Get container known to SyncLib
    /// </summary>
    /// <returns></returns>
    /// <remarks>
    /// Container should be set on startup. if not a new container is created as a default.
    /// </remarks>
    public static Container Get() {
      //double check locking
      if (_container is null) {
        // The second null check under the lock keeps two racing first calls from each making a
        // container.
        lock (_syncroot) {
          if (_container is null) {
            _container = new Unity.UnityContainer();
          }
        }
      }
      return _container;
    }
  }
}
