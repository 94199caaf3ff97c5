/*
 * Unity extension mapping IPersistentConnectionManager to PersistentConnectionManager; resolving
 * it also needs IConnectionFactory, IProxySettingsProvider and IClientInfoProvider registered.
 */
using Unity;
using Unity.Extension;

namespace Connection.Manager
{
    public class ExternalPersistentConnectionManager : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IPersistentConnectionManager, PersistentConnectionManager>();
        }
    }
}
