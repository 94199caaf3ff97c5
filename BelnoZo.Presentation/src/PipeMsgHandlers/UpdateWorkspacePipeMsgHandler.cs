/*
 * Handles a workspace-update pipe message: it finds the workspace by name, overwrites label,
 * storage API URL and the team-members-only flag with whichever values in the message are not
 * empty, and saves it. An unknown workspace is ignored and exceptions are reported.
 */
using System;
using DaldeNor;
using ErrorHandling;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;


namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public class UpdateWorkspacePipeMsgHandler : BasePipeMsgHandler
    {
        private UpdateWorkspacePipeMsg _objPipeMsg = null;
        
        /// <summary>
        /// Typed as the concrete factory, unlike the interface-typed factories in the other
        /// handlers.
        /// </summary>
        private WorkspaceFactory WorkspaceFactory { get { return BelnoZo.Business.WorkspaceFactory.getInstance(); } }

        public UpdateWorkspacePipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg) { }

        protected override void ProcessMessage()
        {
            try
            {
                _objPipeMsg = (UpdateWorkspacePipeMsg)PipeMsg;

                Workspace objWorkspace = WorkspaceFactory.getByName(_objPipeMsg.WorkspaceName);

                // A workspace name unknown on this client ends processing without a report.
                if (objWorkspace != null)
                {
                    // Update workspace attributes
                    if (!string.IsNullOrEmpty(_objPipeMsg.Label))
                    {
                        objWorkspace.Label = _objPipeMsg.Label;
                    }
                    if (!string.IsNullOrEmpty(_objPipeMsg.StorageApiUrl))
                    {
                        objWorkspace.StorageApiUrl = _objPipeMsg.StorageApiUrl;
                    }
                    // The flag arrives as text; bool.TryParse accepts "true" or "false" in any
                    // letter case, so "True" sets it, while an unparsable value such as "yes"
                    // leaves isTrueSet false and clears the flag.
                    if (!string.IsNullOrEmpty(_objPipeMsg.OnlyAllowTeamMembers))
                    {
                        bool isTrueSet;
                        bool.TryParse(_objPipeMsg.OnlyAllowTeamMembers, out isTrueSet);
                        objWorkspace.Email2FolderOnlyAllowTeamMembers = isTrueSet;
                    }
        
                    // Saved even when every field in the message was empty and nothing changed.
                    WorkspaceFactory.Update(objWorkspace);


                }

            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PIPEMSG_HANDLER_ERROR, "Error while running the UpdateWorkspacePipeMsgHandler.", ex);
            }
        }
    }
}
