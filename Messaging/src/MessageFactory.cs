// Written from its users 083 SyncClient and MessageSender: turns bytes off the wire into the message class they
// name, and builds the status reply for a request. Wire form: one UTF-8 JSON object, payload properties under their
// [JsonPropertyName] or camelCase names, enums as numbers unless a property says otherwise, and the envelope keys
// "id", "taskId", "name" (MessageName) and "type" (MessageType); the class is found by (type, name).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Logging;
using Messaging.Enum;
using Messaging.Request;
using Messaging.Response;

namespace Messaging
{
    public static class MessageFactory
    {
        private static readonly ILog Log = LogManager.GetClassLogger(typeof(MessageFactory));

        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };

        /// <summary>The MessageName spelled like the class name; 0 for a class without one.</summary>
        public static MessageName NameOf(Type pType)
        {
            return System.Enum.TryParse(pType.Name, out MessageName lName) ? lName : 0;
        }

        internal static string Serialize(Message pMessage, bool pWithID)
        {
            var lNode = JsonSerializer.SerializeToNode(pMessage, pMessage.GetType(), Options).AsObject();
            if (!pWithID)
                lNode.Remove("id");
            return lNode.ToJsonString();
        }

        /// <summary>The message the bytes describe, or null when they are no message of a known class.</summary>
        public static IMessage Create(byte[] pData)
        {
            try
            {
                using (var lDoc = JsonDocument.Parse(pData))
                {
                    var lRoot = lDoc.RootElement;
                    var lType = (MessageType)lRoot.GetProperty("type").GetInt32();
                    var lName = (MessageName)lRoot.GetProperty("name").GetInt32();
                    var lClass = MessageProvider.FindMessage(lType, lName);
                    if (lClass == null)
                    {
                        Log.Warn("No message class for " + lType + " " + lName);
                        return null;
                    }
                    var lMessage = Construct(lClass);
                    Populate(lMessage, lRoot);
                    return lMessage;
                }
            }
            catch (Exception e)
            {
                Log.Warn("Invalid message data: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The reply to a request with only a status: the response class of the request's name, else an ACK,
        /// carrying the request's ID so the requester matches it.
        /// </summary>
        public static IResponseMessage GetResponseMessage(RequestMessage pRequest, ResponseCode pStatus)
        {
            var lResponse = (ResponseMessage)Construct(MessageProvider.FindMessage(MessageType.Response, pRequest.Name) ?? typeof(ACK));
            lResponse.Type = MessageType.Response;
            lResponse.ID = pRequest.ID;
            lResponse.TaskID = pRequest.TaskID;
            lResponse.Status = pStatus;
            return lResponse;
        }

        /// <summary>
        /// Runs the constructor with the fewest parameters (given their defaults), so field initialisers and base
        /// constructors run; a class whose constructors refuse defaults is created without one.
        /// </summary>
        private static Message Construct(Type pClass)
        {
            foreach (var lCtor in pClass.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                                        .OrderBy(c => c.GetParameters().Length))
            {
                try
                {
                    return (Message)lCtor.Invoke(lCtor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
                }
                catch (TargetInvocationException)
                {
                }
            }
            return (Message)FormatterServices.GetUninitializedObject(pClass);
        }

        /// <summary>Sets every serialised property found in the JSON, the most derived declaration first.</summary>
        private static void Populate(Message pMessage, JsonElement pRoot)
        {
            var lValues = pRoot.EnumerateObject().GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First().Value, StringComparer.OrdinalIgnoreCase);
            var lSeen = new System.Collections.Generic.HashSet<string>();
            for (var lType = pMessage.GetType(); lType != null; lType = lType.BaseType)
            {
                foreach (var lProp in lType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!lSeen.Add(lProp.Name) || lProp.GetSetMethod(true) == null || lProp.GetIndexParameters().Length > 0
                        || lProp.IsDefined(typeof(JsonIgnoreAttribute)))
                        continue;
                    var lKey = lProp.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name ?? Options.PropertyNamingPolicy.ConvertName(lProp.Name);
                    if (lValues.TryGetValue(lKey, out var lValue))
                        lProp.SetValue(pMessage, JsonSerializer.Deserialize(lValue.GetRawText(), lProp.PropertyType, Options));
                }
            }
        }
    }
}
