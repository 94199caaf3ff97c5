/*
 * Turns a successful poll reply into pipe messages. Each child of the root's Messages element is
 * mapped by its Header/Task text to a class named <Task>PipeMsg, which is built from the element's
 * XML by reflection. Unknown tasks and construction failures give a null entry, so Messages can
 * contain nulls.
 */
using Logging;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BelnoZo.Business.API.ApiResponses
{
    public class PollApiResponse : BaseApiResponse
    {
        /// <summary>
        /// Empty when the reply is unsuccessful; the string constructor replaces it with the mapped
        /// list.
        /// </summary>
        public List<BasePipeMsg> Messages { get; } = new List<BasePipeMsg>();

        #region Logging

        private static readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(PollApiResponse));

        #endregion

        public PollApiResponse(int pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public PollApiResponse(string pXml) : base(pXml)
        {
            if (Success)
            {
                Messages = new List<BasePipeMsg>(
                    XDocument.Parse(pXml).Root.Element("Messages").Elements().Select(ToPollMessage));
            }
        }

        private BasePipeMsg ToPollMessage(XElement pPipeMsg)
        {
            BasePipeMsg pipeMsg = null;

            try
            {
                string task = pPipeMsg.Element("Header").Element("Task").Value;
                // Type.GetType with a namespace-qualified name searches only the calling assembly
                // and the core library. Example: Task "UpdateSettings" resolves to
                // UpdateSettingsPipeMsg in this namespace.
                Type classType =
                    Type.GetType("BelnoZo.Business.API.ApiResponses.PipeMsgs." + task + "PipeMsg")
                    // The messages only the older pipe namespace holds (SendLogFiles, ReportedStolen, ...) read the same XML.
                    ?? Type.GetType("BelnoZo.Business.Pipe.PipeMsgs.Receive." + task + "PipeMsg");

                if (classType != null)
                {
                    // Calls the constructor that takes one string. A constructor that throws shows
                    // up here as TargetInvocationException and is caught below.
                    return (BasePipeMsg)Activator.CreateInstance(classType, pPipeMsg.ToString());
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed creating poll message: " + ex.Message);
                // Only the copy is masked, not the original element. A missing Header or Password
                // is skipped by the ?. chain.
                var loggedPipeMsg = new XElement(pPipeMsg);
                loggedPipeMsg.Element("Header")?.Element("Password")?.SetValue("***");
                log.Error(loggedPipeMsg);
            }

            return pipeMsg;
        }
    }
}
