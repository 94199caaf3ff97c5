/*
 * Handles a pipe message that asks for a notification. It looks one up by name, workspace name and
 * storage node, and only when none exists does it create one from the message fields and save it.
 * Any failure, including a message of the wrong type failing the cast, is reported and swallowed.
 */
using System;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using Utilities.ErrorReporting;
using Utilities;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class CreateNotificationPipeMsgHandler : BasePipeMsgHandler
    {
        CreateNotificationPipeMsg _objPipeMsg;

        public CreateNotificationPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }
        /// <summary>
        /// The factory is fetched from the singleton on every access rather than cached.
        /// </summary>
        private INotificationFactory NotificationFactory { get { return (BelnoZo.Business.NotificationFactory.getInstance()); } }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (CreateNotificationPipeMsg)PipeMsg;

                Notification objNotification = NotificationFactory.getByNameAndWorkspaceNameAndStorageNode(_objPipeMsg.Name, _objPipeMsg.WorkspaceName, _objPipeMsg.StorageNode);
                // A match on the three keys turns a repeated message into a no-op, and an existing
                // notification is left unchanged.
                if (objNotification == null)
                {
                    objNotification = NotificationFactory.Create();
                    objNotification.Name = _objPipeMsg.Name;
                    objNotification.Type = _objPipeMsg.Type;
                    objNotification.Path = _objPipeMsg.Path;
                    objNotification.AccountName = _objPipeMsg.AccountName;
                    objNotification.WorkspaceName = _objPipeMsg.WorkspaceName;
                    objNotification.StorageNode = _objPipeMsg.StorageNode;
                    NotificationFactory.Update(objNotification); // Update to DB
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.PipeMessage, "Error while running the CreateNotificationPipeMsgHandler.", ex);
            }
        }       
    }
}
