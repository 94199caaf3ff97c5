using System;
using Messaging.Enum;

namespace Messaging
{
    /// <summary>
    /// A message that may be transported over the sync connection.
    /// Each message is serializable and is resposible of the transporting of data over the network.
    /// </summary>
    public interface IMessage
    {
        /// <summary>Format this message will be sent and is received in..</summary>
        MessageFormat Format { get; set; }

        /// <summary>Unique id for this message.</summary>
        Guid ID { get; set; }

        /// <summary>Messagetype, used to identify this message.</summary>
        MessageName Name { get; }

        /// <summary>
        /// Separate from ID: ID pairs a request with its response, and this value is not used by
        /// the code shown here.
        /// </summary>
        Guid TaskID { get; set; }

        /// <summary>Kind of this message.</summary>
        MessageType Type { get; }

        /// <summary>Returns a byte array describing this object.</summary>
        /// <returns>Byte array describing this object.</returns>
        byte[] GetBytes();

        /// <summary>
        /// Returns a JSON string representation of this message. The Guid for this message will no longer be included, as this JSON representation is used within events.
        /// </summary>
        /// <returns></returns>
        string ToJson();

        /// <summary>Used by the debugger. Do not use to define the object to a string!</summary>
        /// <returns>Information about this message instance.</returns>
        string ToString();
    }
}
