/*
 * Sends a request that changes per-user access settings of one workspace and, once the server
 * reports success, copies the same settings into the local workspace and user records. The
 * constructor turns its inputs into StringArguments and ArrayArguments, where each array entry
 * holds one value per email in the same order. runHandler later walks the stored lists by that
 * shared index. The lists passed in are kept by reference, so they must keep their length and
 * order until the response arrives.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.API
{
	public class ChangeAccessSettingsApiTask : BaseCtrllerApiTask<BaseApiResponse>
	{
		#region Fields

		/// <summary>
		/// Every array argument is a list parallel to Email: position i of each list describes the
		/// user at Email[i].
		/// </summary>
		private Dictionary<String, List<String>> _dicArrayArguments = new Dictionary<String, List<String>>();
		private Dictionary<String, String> _dicStringArguments = new Dictionary<String, String>();

		private List<String> _lstEmails = new List<String>();
		private List<WorkspaceAccessType> _lstAccessType = new List<WorkspaceAccessType>();
		private List<Boolean> _lstAllowInvite = new List<Boolean>();
		private List<Boolean> _lstAllowWidget = new List<Boolean>();
		private List<Boolean> _lstAllowFolderLink = new List<Boolean>();
		private List<Boolean> _lstOpenEmail2Folder = new List<Boolean>();
		private Boolean _blnGlobalOpenEmail2Folder = true;

		private Account _objAccount;
		private Workspace _objWorkspace;
		#endregion

		#region Constructors
		public ChangeAccessSettingsApiTask(Account pAccount, Workspace pWorkspace, bool pGlobalOpenEmail2Folder, List<String> pEmails, List<WorkspaceAccessType> pAccessType, List<Boolean> pAllowFolderLink, List<Boolean> pAllowWidget, List<Boolean> pAllowInvite, List<Boolean> pOpenEmail2Folder)
		{
			_objAccount = pAccount;
			_objWorkspace = pWorkspace;
			_lstEmails = pEmails;
			_blnGlobalOpenEmail2Folder = pGlobalOpenEmail2Folder;
			_lstAccessType = pAccessType;
			_lstOpenEmail2Folder = pOpenEmail2Folder;
			_lstAllowFolderLink = pAllowFolderLink;
			_lstAllowInvite = pAllowInvite;
			_lstAllowWidget = pAllowWidget;

			_dicStringArguments["Task"] = "ChangeAccessSettings";
			_dicStringArguments["Username"] = _objAccount.ServerUserName;
			_dicStringArguments["Password"] = _objAccount.Password;
			_dicStringArguments["LocationID"] = Settings.LocationID.ToString();
			_dicStringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
			_dicStringArguments["FileserverName"] = _objWorkspace.Name;
			// Boolean.ToString yields "True" or "False"; BoolToString gives the same capitalised
			// form for each flag list below.
			_dicStringArguments["GlobalOpenEmail2Folder"] = _blnGlobalOpenEmail2Folder.ToString();

			// Email is the caller's list itself, while the lists below are new string lists made
			// by ConvertAll at this point.
			_dicArrayArguments["Email"] = _lstEmails;
			// Enum values are sent by member name, e.g. WorkspaceAccessType.ReadWrite becomes
			// "ReadWrite".
			_dicArrayArguments["Access"] =
				_lstAccessType.ConvertAll<String>(new Converter<WorkspaceAccessType, String>(WorkspaceAccessTypeToString));
			_dicArrayArguments["AllowInvite"] =
				_lstAllowInvite.ConvertAll<String>(new Converter<Boolean, String>(BoolToString));
			_dicArrayArguments["OpenEmail2Folder"] =
				_lstOpenEmail2Folder.ConvertAll<String>(new Converter<Boolean, String>(BoolToString));
			_dicArrayArguments["AllowFolderLink"] =
				_lstAllowFolderLink.ConvertAll<String>(new Converter<Boolean, String>(BoolToString));
			_dicArrayArguments["AllowWidget"] =
				_lstAllowWidget.ConvertAll<String>(new Converter<Boolean, String>(BoolToString));
		}
		#endregion

		#region Properties
		public override Dictionary<string, string> StringArguments
		{
			get { return _dicStringArguments; }
		}

		public override Dictionary<string, List<string>> ArrayArguments
		{
			get { return _dicArrayArguments; }
		}
		#endregion

		#region implementation of abstract methods
		/// <summary>
		/// Nothing changes locally on failure. On success the workspace flag is stored inverted: a
		/// global value of true sets Email2FolderOnlyAllowTeamMembers to false, and false sets it
		/// to true.
		/// </summary>
		public override void runHandler(BaseApiResponse pResponse)
		{
			if (pResponse.Success)
			{
				_objWorkspace.Email2FolderOnlyAllowTeamMembers = !_blnGlobalOpenEmail2Folder;
				WorkspaceFactory.Update(_objWorkspace);

				// Each flag list is indexed by i, so each must have at least as many entries as
				// _lstEmails; otherwise an ArgumentOutOfRangeException is thrown part way through,
				// after earlier users have already been updated.
				for (int i = 0; i < _lstEmails.Count; i++)
				{
					User user = UserFactory.GetByEmailAndWorkspace(_lstEmails[i], _objWorkspace);
					// Emails with no matching user in this workspace are skipped without any
					// report.
					if (user != null)
					{
						user.AccessType = _lstAccessType[i];
						user.AllowEmail2Folder = _lstOpenEmail2Folder[i];
						user.AllowFolderLink = _lstAllowFolderLink[i];
						user.AllowInvite = _lstAllowInvite[i];
						user.AllowWidget = _lstAllowWidget[i];
						UserFactory.Update(user);
					}
				}
			}
		}
		#endregion
		#region Helpers	
		private static string WorkspaceAccessTypeToString(WorkspaceAccessType pValue)
		{
			return pValue.ToString();
		}
		private static string BoolToString(Boolean pValue)
		{
			return pValue.ToString();
		}
		/// <summary>
		/// Both factory properties fetch the singleton on every access rather than caching it.
		/// </summary>
		private IUserFactory UserFactory
		{
			get
			{
				return Business.UserFactory.getInstance();
			}
		}
		private IWorkspaceFactory WorkspaceFactory
		{
			get
			{
				return Business.WorkspaceFactory.getInstance();
			}
		}
		#endregion

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(InviteUserApiTask));
	}
}
