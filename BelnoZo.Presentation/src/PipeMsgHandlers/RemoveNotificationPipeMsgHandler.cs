/*
 * Deletes the notification that matches a pipe message's name, workspace name and storage node.
 * Nothing happens when none matches, and any exception, such as a failed cast of a message of
 * another type, is reported and swallowed.
 */
using System;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using Utilities.ErrorReporting;
using Utilities;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class RemoveNotificationPipeMsgHandler : BasePipeMsgHandler
    {
        RemoveNotificationPipeMsg _objPipeMsg;

        public RemoveNotificationPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }
        private INotificationFactory NotificationFactory { get { return (BelnoZo.Business.NotificationFactory.getInstance()); } }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (RemoveNotificationPipeMsg)PipeMsg;

                Notification objNotification = NotificationFactory.getByNameAndWorkspaceNameAndStorageNode(_objPipeMsg.Name, _objPipeMsg.WorkspaceName, _objPipeMsg.StorageNode);
                // A missing match is not treated as an error, so a repeated remove message is
                // harmless.
                if (objNotification != null)
                {
                    NotificationFactory.Delete(objNotification);
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.PipeMessage, "Error while running the RemoveNotificationPipeMsgHandler.", ex);
            }
        }       
    }
}
