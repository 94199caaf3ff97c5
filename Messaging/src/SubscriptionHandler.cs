/*
 * Keeps one shared handler instance for each handler type, creating it on first request. Creation
 * uses Activator.CreateInstance, so each handler type needs a public parameterless constructor.
 */
using Messaging.Event.Handlers;
using System;
using System.Collections.Concurrent;
using System.Threading;
using Logging;
using System.Reflection;

namespace Messaging
{
    public class SubscriptionHandler
    {
        private static readonly ILog Log = LogManager.GetClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static ConcurrentDictionary<System.Type, MessageEventHandler> _dicHandlers = new ConcurrentDictionary<Type, MessageEventHandler>();

        public static T GetHandler<T>() where T : MessageEventHandler
        {
            MessageEventHandler handler;

            Type type = typeof(T);
            // The loop retries if the key is seen but the lookup misses. It returns the cached
            // instance without taking the lock.
            while (_dicHandlers.ContainsKey(type))
                if (_dicHandlers.TryGetValue(type, out handler))

                    return (T)handler;

            // If two threads both miss, the lock makes them create handlers one after the other.
            // The second TryAdd fails, and the recursive call returns the first instance, so the
            // extra instance is discarded.
            lock (_dicHandlers)
            {
                Log.Debug("Creating subscription handler for type " + type.ToString());
                handler = (T)Activator.CreateInstance(type);
                _dicHandlers.TryAdd(type, handler);

                return GetHandler<T>();
            }

        }
    }
}
