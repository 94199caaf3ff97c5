/*
 * Applies an edit message to an existing notification found by name, workspace name and storage
 * node, overwriting its type and storage node and saving it. A message with no match is ignored,
 * and errors are reported rather than thrown.
 */
using System;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using Utilities.ErrorReporting;
using Utilities;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class EditNotificationPipeMsgHandler : BasePipeMsgHandler
    {
        EditNotificationPipeMsg _objPipeMsg;

        public EditNotificationPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }
        private INotificationFactory NotificationFactory { get { return (BelnoZo.Business.NotificationFactory.getInstance()); } }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (EditNotificationPipeMsg)PipeMsg;

                Notification objNotification = NotificationFactory.getByNameAndWorkspaceNameAndStorageNode(_objPipeMsg.Name, _objPipeMsg.WorkspaceName, _objPipeMsg.StorageNode);
                if (objNotification != null)
                {
                    objNotification.Type = _objPipeMsg.Type;
                    // The storage node is also one of the lookup keys, so this assignment writes
                    // back the same value the match was made on.
                    objNotification.StorageNode = _objPipeMsg.StorageNode;
                    NotificationFactory.Update(objNotification); // Update to DB
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.PipeMessage, "Error while running the EditNotificationPipeMsgHandler.", ex);
            }
        }       
    }
}
