/*
 * Turns a poll reply's Messages/PipeMsg nodes into typed pipe messages. The class for each node is
 * chosen by the text of its header Task element, and the node is passed to that class's
 * constructor that takes an XML node.
 */
using System;
using System.Collections.Generic;
using ClientAPI.Response.Pipe;
using System.Xml;
using Logging;

namespace ClientAPI.Response {
    public class Poll : TokenResponse {

        private  static readonly ILog log = LogManager.GetClassLogger(typeof(Poll));

        public List<IPipeMessage> Messages { get; } = new List<IPipeMessage>();
        public Dictionary<string, string> Settings = new Dictionary<string, string>();

        public Poll(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public Poll(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml) {
            // This catch only sees failures outside ToPollMessage, such as a null node, and it
            // drops them silently; any messages already added stay in the list.
            try {
                // Get messages
                XmlNodeList messages = pXml.SelectNodes("Messages/PipeMsg");
                for (int i = 0; i < messages.Count; i++) {
                    Messages.Add(ToPollMessage(messages[i]));
                }

            } catch (Exception) {
            }
        }

        // Converts the xml to a clientmessage if applicable.
        // Returns a null if the xml wasn't of a valid PipeMessage type.
        private IPipeMessage ToPollMessage(XmlNode pipeMsg) {

            PipeMessage msg = null;

            try {
                string task = pipeMsg.SelectSingleNode(PipeMessage.HeaderTag + "/" + PipeMessage.TaskTag).InnerText;

                // For the task "UpdateUserList", this looks up
                // ClientAPI.Response.Pipe.UpdateUserList in this assembly. A name with no matching
                // type gives null, and that null is returned and added to Messages.
                Type tTypetype = Type.GetType("ClientAPI.Response.Pipe." + task);

                // Creates an object of type PipeMessage with the generic constructor.
                if (tTypetype != null) {
                    return (PipeMessage)Activator.CreateInstance(tTypetype, new object[] {pipeMsg});
                }
            } catch (Exception e) {
                // Failures while building a message are logged and null is returned, so Messages
                // can also contain nulls from this path.
                log.Error("Failed creating poll message: " + e.Message);
                log.Error(pipeMsg);
            }

            return msg;
        }

    }
}
