// Written from its caller 068 GUIManager (new MessageProvider().Load(assembly names)) and the users of its registry
// (MessageFactory, MessageHandler): finds the message classes and the actions that handle them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Logging;
using Messaging.Action;
using Messaging.Enum;
using Messaging.Event;
using Messaging.Notification;
using Messaging.Response;
using Messaging.Subscribe;
using Messaging.UnSubscribe;

namespace Messaging
{
    /// <summary>
    /// The registry is static, so every instance and every Load call add to the same tables, and
    /// lookups need no instance; an instance's only member is Load.
    /// </summary>
    public class MessageProvider
    {
        private static readonly ILog Log = LogManager.GetClassLogger(typeof(MessageProvider));

        /// <summary>
        /// One message class per (kind, name) pair; an EventMessage subclass appears under two
        /// keys, its own kind and Event.
        /// </summary>
        private static readonly ConcurrentDictionary<(MessageType, MessageName), Type> Messages = new ConcurrentDictionary<(MessageType, MessageName), Type>();

        /// <summary>Action per request class.</summary>
        private static readonly ConcurrentDictionary<Type, ActionInfo> Actions = new ConcurrentDictionary<Type, ActionInfo>();

        /// <summary>
        /// Full names of the assemblies already scanned; guarded by its own lock, while the two
        /// dictionaries are concurrent.
        /// </summary>
        private static readonly HashSet<string> Scanned = new HashSet<string>();

        /// <summary>
        /// Runs before the class is first used, so the Messaging assembly's own messages and
        /// actions are registered even if Load is never called.
        /// </summary>
        static MessageProvider()
        {
            Register(typeof(Message).Assembly);
        }

        /// <summary>
        /// Registers the messages and actions of the given assemblies, of the caller's assembly and of every assembly
        /// they reference that builds on Messaging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load(List<AssemblyName> pAssemblies)
        {
            // The Queue constructor enumerates the Select at once, so a given name that fails to
            // load throws out of Load, while failing references below are only logged.
            var lQueue = new Queue<Assembly>(pAssemblies.Select(Assembly.Load));
            // NoInlining keeps Load as its own frame, so GetCallingAssembly returns the assembly
            // that called Load and not one that Load was inlined into.
            lQueue.Enqueue(Assembly.GetCallingAssembly());
            while (lQueue.Count > 0)
            {
                var lAssembly = lQueue.Dequeue();
                // Register returns false for an assembly seen before, which ends cycles and
                // repeated walks of shared references.
                if (!Register(lAssembly))
                    continue;
                foreach (var lReference in lAssembly.GetReferencedAssemblies())
                {
                    try
                    {
                        var lReferenced = Assembly.Load(lReference);
                        // Only references that themselves reference the Messaging assembly are
                        // queued; for example, a framework assembly is loaded, checked and
                        // dropped, and its own references are never walked.
                        if (lReferenced.GetReferencedAssemblies().Any(r => r.Name == typeof(Message).Assembly.GetName().Name))
                            lQueue.Enqueue(lReferenced);
                    }
                    catch (Exception e)
                    {
                        Log.Debug("Skipping assembly " + lReference.Name + ": " + e.Message);
                    }
                }
            }
        }

        internal static Type FindMessage(MessageType pType, MessageName pName)
        {
            return Messages.TryGetValue((pType, pName), out var lType) ? lType : null;
        }

        internal static ActionInfo FindAction(Type pRequestType)
        {
            return Actions.TryGetValue(pRequestType, out var lInfo) ? lInfo : null;
        }

        /// <summary>False when the assembly was registered before.</summary>
        private static bool Register(Assembly pAssembly)
        {
            lock (Scanned)
            {
                // Claiming the name under the lock means two concurrent calls scan an assembly
                // once; the scan itself runs outside the lock.
                if (!Scanned.Add(pAssembly.FullName))
                    return false;
            }
            Type[] lTypes;
            try
            {
                lTypes = pAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load come back as null entries; the remaining types are
                // still registered.
                lTypes = e.Types.Where(t => t != null).ToArray();
            }
            foreach (var lType in lTypes.Where(t => t.IsClass && !t.IsAbstract))
            {
                // A type for which MessageFactory.NameOf returns 0 is not registered as a message
                // and falls through to the action check.
                if (typeof(Message).IsAssignableFrom(lType) && MessageFactory.NameOf(lType) != 0)
                {
                    AddMessage(KindOf(lType), lType);
                    // An event message is sent with the Request type of its base; Event finds it as well.
                    if (typeof(EventMessage).IsAssignableFrom(lType))
                        AddMessage(MessageType.Event, lType);
                }
                else if (typeof(IAction).IsAssignableFrom(lType))
                {
                    AddAction(lType);
                }
            }
            return true;
        }

        /// <summary>
        /// The checks run in this order and the first match wins; a type that matches none is a
        /// Request.
        /// </summary>
        private static MessageType KindOf(Type pType)
        {
            if (typeof(ResponseMessage).IsAssignableFrom(pType)) return MessageType.Response;
            if (typeof(NotificationMessage).IsAssignableFrom(pType)) return MessageType.Notification;
            if (typeof(SubscribeMessage).IsAssignableFrom(pType)) return MessageType.Subscribe;
            if (typeof(UnSubscribeMessage).IsAssignableFrom(pType)) return MessageType.UnSubscribe;
            return MessageType.Request;
        }

        private static void AddMessage(MessageType pKind, Type pType)
        {
            var lKey = (pKind, MessageFactory.NameOf(pType));
            // TryAdd keeps the first type registered under a key; a later, different type is only
            // logged, and the same type again is accepted silently.
            if (!Messages.TryAdd(lKey, pType) && Messages[lKey] != pType)
                Log.Warn($"Message {lKey} is {Messages[lKey]}; {pType} is not used");
        }

        private static void AddAction(Type pType)
        {
            // Only the first of the four action interfaces met is registered, because of the
            // return below; any further ones on the type are ignored.
            foreach (var lInterface in pType.GetInterfaces().Where(i => i.IsGenericType))
            {
                var lDefinition = lInterface.GetGenericTypeDefinition();
                var lArguments = lInterface.GetGenericArguments();
                if (lDefinition == typeof(IRequestAction<,>) || lDefinition == typeof(IAsyncRequestAction<,>)
                    || lDefinition == typeof(IEventAction<>) || lDefinition == typeof(INotificationAction<>))
                {
                    // The first generic argument is the request type and the key; the
                    // single-argument IEventAction and INotificationAction get IResponseMessage as
                    // their response type. MessageHandler looks this up by the message's exact
                    // runtime type, so a subclass of the request finds no action unless it has its
                    // own.
                    var lInfo = new ActionInfo(lArguments[0], lArguments.Length > 1 ? lArguments[1] : typeof(IResponseMessage), pType);
                    // When an unequal ActionInfo (by its Equals) arrives for the same request
                    // type, it is logged and dropped, and the first one stays.
                    if (!Actions.TryAdd(lArguments[0], lInfo) && !Actions[lArguments[0]].Equals(lInfo))
                        Log.Warn($"Action {Actions[lArguments[0]]} is used; {lInfo} is not");
                    return;
                }
            }
        }
    }
}
