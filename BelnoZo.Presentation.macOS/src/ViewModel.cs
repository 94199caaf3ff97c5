/*
 * Defines plain data holders for the macOS presentation layer. One class holds a workspace's
 * display, state and permission values together with the commands offered for it. Another pairs a
 * command's Enabled flag with its action, and a third holds an account's logon and trial details.
 * They contain no logic; DashboardWorkspaceTable computes each Enabled flag from these values
 * before showing a menu.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{


	public class WorkspaceViewModel	{
		public string Email { get;set; }
		public string Label { get;set; }
		public string Name { get; set; }

		public string MainImportDescription { get; set; }
		
		public GUISyncState SyncState { get;set; }
		public GUIImportType ImportType { get;set; }
		public DateTime LastUpdated { get;set; }
		public byte Progress { get;set; }
		public GUIWorkspaceInitializeState InitalizeState { get; set; }
		
		/// <summary>
		/// Internal setters here and on the commands mean only code in this assembly can assign
		/// them.
		/// </summary>
		public string TimeLeft { get; internal set; }
		public string TimeLeftTooltip { get; internal set; }
		
		public bool HasSyncProblems { get; set; }
		public bool RenameEnabled { get; set; }
		public bool RemovalEnabled { get; set; }
		public bool SuspendEnabled { get; set; }
		public bool InviteGuestsEnabled { get; set; }
		public bool AllowImporting { get; set; }
		public bool AllowImportAsWebDrive { get; set; }
		public bool AllowImportAsSynchronizedFolder { get; set; }
		public bool QuotaExceeded { get; set; }

		/// <summary>
		/// QuickIgnores has no setter and returns this same dictionary each time, so callers edit
		/// it in place. Each key becomes a menu title and is passed back to ToggleIgnore with the
		/// new on/off value.
		/// </summary>
		Dictionary<string,bool> _dicQuickIgnores=new System.Collections.Generic.Dictionary<string, bool>();
		public Dictionary<string,bool> QuickIgnores {get{return _dicQuickIgnores;}}
		
		#region commands
		public Command OpenCommand { get; internal set; }
		public Command MainImportVaultCommand { get; internal set; }
		public Command ImportAsSyncedVaultCommand { get; internal set; }
		public Command ImportAsWebDriveCommand { get; internal set; }
		public Command ImportAsSyncedFolderCommand { get; internal set; }
		public Command GetHelpCommand { get; internal set; }
		public Command OpenWebInterfaceCommand { get; internal set; }
		public Command RetryCommand { get; internal set; }
		public Command SyncNowCommand { get; internal set; }
		public Command ConnectCommand { get; internal set; }
		public Command DisconnectCommand { get; internal set; }
		public Command InviteGuestsCommand { get; internal set; }
		public Command UsersAndPermissionsCommand { get; internal set; }
		public Command HandleSyncProblemsCommand { get; internal set; }
		public Command HandleQuotaExceededCommand { get; internal set; }
		public Command RenameCommand { get; internal set; }
		public Command RemoveCommand { get; internal set; }
		public Command SuspendCommand { get; internal set; }
		public Command ShowActivityLogCommand { get; internal set; }
		public Command PropertiesCommand { get; internal set; }
		public Command ManageIgnoreCommand { get; internal set; }
		/// <summary>
		/// Takes the ignore name and whether it should now be on; the context menu calls it when a
		/// quick-ignore entry is chosen.
		/// </summary>
		public Action<string,bool> ToggleIgnore{get;internal set;}
		#endregion
	}
	/// <summary>
	/// UpdateMenuState writes Enabled, which decides whether the menu item is shown. CommandAction
	/// is invoked when that item is chosen.
	/// </summary>
	public class Command	{
		public bool Enabled { get; set; }
		public Action CommandAction { get; set; }
	}

	public class AccountViewModel {
		public string Email { get; set; }
		public bool TrialEnabled { get; set; }
		public int DaysRemaining { get; set; }
		public bool ShowPurchaseLink { get; set; }
		public GUILogonState LogonStatus { get; set; }
	}
	

}
