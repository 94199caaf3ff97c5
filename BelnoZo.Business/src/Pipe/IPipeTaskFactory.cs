/*
 * Builds pipe tasks, one factory method per request kind, each returning a task typed by the
 * response it expects. Most return IBasePipeTask over DefaultPipeMsgResponse; those that need a
 * specific result use a dedicated response type. The account-confirmation check returns its own
 * ICheckAccountConfirmedPipeTask, which also exposes the Account. Callers drive each returned task
 * through the IBasePipeTask members, such as SendAsync and the OnPipeMsgHandled event.
 */
using System.Collections.Generic;
using BelnoZo.Business;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe.PipeTasks;

namespace BelnoZo.Business.Pipe {
    public interface IPipeTaskFactory {
        IBasePipeTask<AddExistingAccountPipeMsgResponse> CreateAddExistingAccountPipeTask(string pEmail, string pPassword);
        IBasePipeTask<DefaultPipeMsgResponse> CreateCancelUsersPipeTask(Account pAccount, Workspace pWorkspace, List<User> pUsers);
        IBasePipeTask<WorkspaceAvailablePipeMsgResponse> CreateWorkspaceAvailablePipeTask(string pWorkspaceLabel);
        IBasePipeTask<DefaultPipeMsgResponse> CreateUpgradeWorkspacePipeTask(Account pAccount, Workspace pWorkspace, WorkspaceType pType);
        IBasePipeTask<DefaultPipeMsgResponse> CreateUpdateComputerDescriptionPipeTask(Account pAccount, string pDescription);
        IBasePipeTask<DefaultPipeMsgResponse> CreateTheftGuardSuccessPipeTask();
        /// <summary>
        /// Marketing answers are passed as string-to-string pairs.
        /// </summary>
        IBasePipeTask<DefaultPipeMsgResponse> CreateSendMarketingQuestionsPipeTask(Account pAccount, Dictionary<string, string> pMarketingQuestions);
        IBasePipeTask<DefaultPipeMsgResponse> CreateResendInvitePipeTask(string pEmail);
        IBasePipeTask<DefaultPipeMsgResponse> CreateResendConfirmationEmailPipeTask(string pEmail);
        IBasePipeTask<DefaultPipeMsgResponse> CreateReInviteUsersPipeTask(Account pAccount, string pWorkspaceName, string pMessage, List<User> pReInvitedUsers);
        IBasePipeTask<GetAccountStatusPipeMsgResponse> CreateGetAccountStatusPipeTask(string pEmail);
        IBasePipeTask<CreateNewWorkspacePipeMsgResponse> CreateCreateNewWorkspacePipeTask(Account pAccount, string pWorkspaceLabel, WorkspaceType pType);
        /// <summary>
        /// Besides the account details, takes a dictionary of string keys each paired with a
        /// WorkspaceType, so several workspaces can be requested in one task.
        /// </summary>
        IBasePipeTask<CreateNewAccountAndWorkspacePipeMsgResponse> CreateCreateNewAccountAndWorkspacePipeTask(string pEmail, string pNewPassword, string pLocationName, string pFirstName, string pLastName, string pPhone, Dictionary<string, WorkspaceType> pNewWorkspaces);
        IBasePipeTask<CheckAccountStatusPipeMsgResponse> CreateCheckAccountStatusPipeTask(string pEmail);
        ICheckAccountConfirmedPipeTask CreateCheckAccountConfirmedPipeTask(Account pAccount);
    }
}
