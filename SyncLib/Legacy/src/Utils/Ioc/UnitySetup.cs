/*
 * Declares a delegate type that takes no arguments and returns a Unity dependency injection
 * container.
 */
using Unity;
using Unity.Lifetime;
using SyncLib.Database;
using SyncLib.Database.DbSync;
using SyncLib.Database.DbReplica;
using Unity.Injection;
using System.Runtime.Caching;
using SyncLib.DbBl;

namespace SyncLib.Utils.Ioc
{
	public delegate IUnityContainer UnitySetup();  
}
