/*
 * Defines a parameterless function type that returns a Unity container.
 */
using Unity;

namespace Sync.Utilities {
    public delegate IUnityContainer UnitySetup();
}
