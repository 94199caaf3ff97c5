using BelnoZo.Business.Pipe.PipeTasks;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using System.Collections.Generic;

namespace BelnoZo.Business.Pipe
{
	/// <summary>
	/// The single place where pipe tasks are created. Callers get them through the interface, so
	/// another factory can be assigned to _objFactory.
	/// </summary>
	public class PipeTaskFactory : IPipeTaskFactory
	{
		/// <summary>
		/// Public and writable, so another IPipeTaskFactory can be set before or instead of the
		/// lazy default.
		/// </summary>
		public static IPipeTaskFactory _objFactory;

		/// <summary>
		/// Get (and create if not created already) a single instance of PipeTaskFactory
		/// </summary>
		/// <returns>Instance of the PipeTaskFactory.</returns>
		public static IPipeTaskFactory getInstance()
		{
			// The check has no locking, so two threads arriving at the same time could each create
			// an instance.
			if (_objFactory == null)
			{
				_objFactory = new PipeTaskFactory();
			}
			return _objFactory;
		}

		/// <summary>
		/// Private constructor
		/// </summary>
		private PipeTaskFactory()
		{
		}

		/// <summary>
		/// Creates and returns an AddExistingAccountPipeTask
		/// </summary>
		public IBasePipeTask<AddExistingAccountPipeMsgResponse> CreateAddExistingAccountPipeTask(string pEmail, string pPassword)
		{
			return new AddExistingAccountPipeTask(pEmail, pPassword);
		}

		/// <summary>
		/// Creates and returns an CancelUsersPipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateCancelUsersPipeTask(Account pAccount, Workspace pWorkspace, List<User> pUsers)
		{
			return new CancelUsersPipeTask(pAccount, pWorkspace, pUsers);
		}

		/// <summary>
		/// Creates and returns an WorkspaceAvailablePipeTask
		/// </summary>
		public IBasePipeTask<WorkspaceAvailablePipeMsgResponse> CreateWorkspaceAvailablePipeTask(string pWorkspaceLabel)
		{
			return new WorkspaceAvailablePipeTask(pWorkspaceLabel);
		}

		/// <summary>
		/// Creates and returns an UpgradeWorkspacePipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateUpgradeWorkspacePipeTask(Account pAccount, Workspace pWorkspace, WorkspaceType pType)
		{
			return new UpgradeWorkspacePipeTask(pAccount, pWorkspace, pType);
		}

		/// <summary>
		/// Creates and returns an CreateUpdateComputerDescriptionPipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateUpdateComputerDescriptionPipeTask(Account pAccount, string pDescription)
		{
			return new UpdateComputerDescriptionPipeTask(pAccount, pDescription);
		}

		/// <summary>
		/// Creates and returns an TheftGuardSuccessPipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateTheftGuardSuccessPipeTask()
		{
			return new TheftGuardSuccessPipeTask();
		}
		
		/// <summary>
		/// Creates and returns an SendMarketingQuestionsPipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateSendMarketingQuestionsPipeTask(Account pAccount, Dictionary<string, string> pMarketingQuestions)
		{
			return new SendMarketingQuestionsPipeTask(pAccount, pMarketingQuestions);
		}

		/// <summary>
		/// Creates and returns an ResendInvitePipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateResendInvitePipeTask(string pEmail)
		{
			return new ResendInvitePipeTask(pEmail);
		}

		/// <summary>
		/// Creates and returns an ResendConfirmationEmailPipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateResendConfirmationEmailPipeTask(string pEmail)
		{
			return new ResendConfirmationEmailPipeTask(pEmail);
		}

		/// <summary>
		/// Creates and returns an ReInviteUsersPipeTask
		/// </summary>
		public IBasePipeTask<DefaultPipeMsgResponse> CreateReInviteUsersPipeTask(Account pAccount, string pWorkspaceName, string pMessage, List<User> pReInvitedUsers)
		{
			return new ReInviteUsersPipeTask(pAccount, pWorkspaceName, pMessage, pReInvitedUsers);
		}

		/// <summary>
		/// Creates and returns an GetAccountStatusPipeTask
		/// </summary>
		public IBasePipeTask<GetAccountStatusPipeMsgResponse> CreateGetAccountStatusPipeTask(string pEmail)
		{
			return new GetAccountStatusPipeTask(pEmail);
		}

		/// <summary>
		/// Creates and returns an CreateNewWorkspacePipeTask
		/// </summary>
		public IBasePipeTask<CreateNewWorkspacePipeMsgResponse> CreateCreateNewWorkspacePipeTask(Account pAccount, string pWorkspaceLabel, WorkspaceType pType)
		{
			return new CreateNewWorkspacePipeTask(pAccount, pWorkspaceLabel, pType);
		}

		/// <summary>
		/// Creates and returns an CreateNewAccountAndWorkspacePipeTask
		/// </summary>
		public IBasePipeTask<CreateNewAccountAndWorkspacePipeMsgResponse> CreateCreateNewAccountAndWorkspacePipeTask(string pEmail, string pNewPassword, string pLocationName, string pFirstName, string pLastName, string pPhone, Dictionary<string, WorkspaceType> pNewWorkspaces)
		{
			return new CreateNewAccountAndWorkspacePipeTask(pEmail, pNewPassword, pLocationName, pFirstName, pLastName, pPhone, pNewWorkspaces);
		}


		/// <summary>
		/// Creates and returns an CheckAccountStatusPipeTask
		/// </summary>
		public IBasePipeTask<CheckAccountStatusPipeMsgResponse> CreateCheckAccountStatusPipeTask(string pEmail)
		{
			return new CheckAccountStatusPipeTask(pEmail);
		}

		/// <summary>
		/// Creates and returns an CheckAccountConfirmedPipeTask
		/// </summary>
		public ICheckAccountConfirmedPipeTask CreateCheckAccountConfirmedPipeTask(Account pAccount)
		{
			// This is the only method that returns a task-specific interface rather than
			// IBasePipeTask of a response type.
			return new CheckAccountConfirmedPipeTask(pAccount);
		}
	}
}
