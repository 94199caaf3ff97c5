/*
 * Unity extension that maps IAuthConnectionManager to AuthConnectionManager with Unity's default,
 * per-resolve lifetime.
 */
using Unity;
using Unity.Extension;

namespace Connection.Manager
{
    public class ExternalAuthConnectionManager : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IAuthConnectionManager, AuthConnectionManager>();
        }
    }
}
