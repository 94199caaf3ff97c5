/*
 * Builds the right-click context menu for rows of the dashboard's workspace table. MenuForEvent
 * maps the click to a row, finds that row's WorkspaceViewModel through the DashboardRef controller
 * and hands it to CreateMenu. CreateMenu first runs UpdateMenuState, which recomputes each
 * command's Enabled flag from the workspace's initialize state, sync state, import type and
 * permission flags. It then builds a fresh NSMenu whose items appear only when their command is
 * enabled and run the command's action when chosen. The static allowFolderSync field carries one
 * flag from UpdateMenuState to CreateMenu, so the two must run in that order.
 */
using System.Collections.Generic;
using System;
using Foundation;
using AppKit;
using BelnoZo.Presentation.Interfaces.Properties;
using System.Linq;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// The Register name lets nib files and the Objective-C runtime refer to this class as
	/// DashboardWorkspaceTable.
	/// </summary>
	[Register ("DashboardWorkspaceTable")]
	public class DashboardWorkspaceTable:BRABERIATable
	{
		#region Construct
		/// <summary>
		/// Used by the runtime when it wraps an existing native table; Initialize has an empty
		/// body.
		/// </summary>
		public DashboardWorkspaceTable (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		/// <summary>
		/// Called when the table is loaded from a nib or storyboard, through the exported
		/// initWithCoder: selector.
		/// </summary>
		[Export ("initWithCoder:")]
		public DashboardWorkspaceTable (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		public DashboardWorkspaceTable () : base ()
		{
		}
		
		private void Initialize ()
		{
		}
		
		#endregion
		Dictionary<NSMenuItem,EventHandler> _currentHandler=new Dictionary<NSMenuItem,EventHandler>();

		/// <summary>
		/// Must be set before the first right-click. MenuForEvent reads its _workspaces collection;
		/// if this is null, the exception is swallowed and no menu appears.
		/// </summary>
		public DashboardController DashboardRef{get;set;}
		/// <summary>
		/// AppKit calls this on a context click to ask which menu to show; returning null shows
		/// none.
		/// </summary>
		public override NSMenu MenuForEvent (NSEvent theEvent)
		{
			try{
				// ConvertPointFromView with null turns window coordinates into table coordinates
				// before GetRow looks up the row. GetRow returns -1 for a point below the last
				// row; Count is never below zero, so the check still passes, ElementAt(-1) throws,
				// and the catch turns that into no menu.
				int clickedRow=int.Parse(GetRow(ConvertPointFromView (theEvent.LocationInWindow, null)).ToString());
				// Rows are matched to workspaces by position, so the table's row order must follow
				// the order of _workspaces. Example: with 3 workspaces, a click on row 1 gives the
				// second one.
				if (DashboardRef._workspaces.Count>clickedRow)
				    	return	CreateMenu(DashboardRef._workspaces.ElementAt(clickedRow));

				
			}
			catch{}
			// Reached when the row is out of range or any step above throws; AppKit then shows no
			// context menu.
			return null;

		}

		/// <summary>
		/// Written by UpdateMenuState and read by CreateMenu right after. Because it is static, it
		/// holds the value from the most recently updated workspace.
		/// </summary>
		static Boolean allowFolderSync;
		
		/// <summary>
		/// Sets Enabled on the workspace's commands from its current state and stores
		/// allowFolderSync; nothing on screen changes here. Example: Initialized with SyncState
		/// Error and a non-UNCShare import enables Retry, GetHelp, SyncNow and Disconnect, but not
		/// Connect. With Disconnected instead, SyncNow turns off and Connect turns on. With
		/// NoConnection, Disconnect also turns off.
		/// </summary>
		static void UpdateMenuState(WorkspaceViewModel vwmWorkspace){
			allowFolderSync = vwmWorkspace.AllowImportAsSynchronizedFolder;
			vwmWorkspace.OpenCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized);
			vwmWorkspace.OpenWebInterfaceCommand.Enabled=true;
			// The three import commands need InitalizeState Import and AllowImporting; web drive
			// and synced folder each also need their own permission flag.
			vwmWorkspace.MainImportVaultCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Import)&&vwmWorkspace.AllowImporting;
			vwmWorkspace.ImportAsSyncedVaultCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Import)&&vwmWorkspace.AllowImporting;
			vwmWorkspace.ImportAsWebDriveCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Import)&&vwmWorkspace.AllowImporting&&vwmWorkspace.AllowImportAsWebDrive;
			vwmWorkspace.ImportAsSyncedFolderCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Import)&&vwmWorkspace.AllowImporting&&vwmWorkspace.AllowImportAsSynchronizedFolder;
			vwmWorkspace.RetryCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.ImportFailed)||((vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized)&&vwmWorkspace.SyncState==BelnoZo.Presentation.Interfaces.GUISyncState.Error);
			vwmWorkspace.GetHelpCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.ImportFailed)||((vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized)&&(vwmWorkspace.SyncState==BelnoZo.Presentation.Interfaces.GUISyncState.Error||vwmWorkspace.SyncState==BelnoZo.Presentation.Interfaces.GUISyncState.NotSynced));
			vwmWorkspace.HandleSyncProblemsCommand.Enabled=vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized&&vwmWorkspace.HasSyncProblems;
			vwmWorkspace.HandleQuotaExceededCommand.Enabled=vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized&&vwmWorkspace.QuotaExceeded;
			// A UNCShare import gets none of the sync-now, connect, disconnect or ignore commands,
			// whatever its sync state.
			vwmWorkspace.SyncNowCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized)&&vwmWorkspace.ImportType!=BelnoZo.Presentation.Interfaces.GUIImportType.UNCShare&&vwmWorkspace.SyncState!=BelnoZo.Presentation.Interfaces.GUISyncState.NoAccess&&vwmWorkspace.SyncState!=BelnoZo.Presentation.Interfaces.GUISyncState.Syncing&&vwmWorkspace.SyncState!=BelnoZo.Presentation.Interfaces.GUISyncState.NoConnection&&vwmWorkspace.SyncState!=BelnoZo.Presentation.Interfaces.GUISyncState.Disconnected;
			vwmWorkspace.ConnectCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized)&&vwmWorkspace.ImportType!=BelnoZo.Presentation.Interfaces.GUIImportType.UNCShare&&(vwmWorkspace.SyncState==BelnoZo.Presentation.Interfaces.GUISyncState.Disconnected||vwmWorkspace.SyncState==BelnoZo.Presentation.Interfaces.GUISyncState.NoConnection);
			vwmWorkspace.DisconnectCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized)&&vwmWorkspace.ImportType!=BelnoZo.Presentation.Interfaces.GUIImportType.UNCShare&&vwmWorkspace.SyncState!=BelnoZo.Presentation.Interfaces.GUISyncState.NoConnection;
			vwmWorkspace.InviteGuestsCommand.Enabled=vwmWorkspace.InviteGuestsEnabled;
			vwmWorkspace.UsersAndPermissionsCommand.Enabled=true;
			vwmWorkspace.ManageIgnoreCommand.Enabled=(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized)&&vwmWorkspace.ImportType!=BelnoZo.Presentation.Interfaces.GUIImportType.UNCShare;
			// Rename is allowed in every state except StoppedImporting. Remove needs Initialized
			// or ImportFailed, and Suspend needs an initialized Vault.
			vwmWorkspace.RenameCommand.Enabled=vwmWorkspace.RenameEnabled&&vwmWorkspace.InitalizeState!=BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.StoppedImporting;
			vwmWorkspace.RemoveCommand.Enabled=vwmWorkspace.RemovalEnabled&&(vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized||vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.ImportFailed);
			vwmWorkspace.SuspendCommand.Enabled=vwmWorkspace.SuspendEnabled && vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized && vwmWorkspace.ImportType==BelnoZo.Presentation.Interfaces.GUIImportType.Vault;
			vwmWorkspace.ShowActivityLogCommand.Enabled=true;
			vwmWorkspace.PropertiesCommand.Enabled=vwmWorkspace.InitalizeState==BelnoZo.Presentation.Interfaces.GUIWorkspaceInitializeState.Initialized;
		}
		
		/// <summary>
		/// Public and static, so a menu can be built for any workspace without a table instance.
		/// Each call creates new items and handlers, so nothing carries over from earlier menus.
		/// </summary>
		public static NSMenu CreateMenu(WorkspaceViewModel dwm){
			// Must run first: every ProgressItem call below reads the Enabled flags it sets, and
			// both allowFolderSync checks read the flag it stores.
			UpdateMenuState(dwm);
			NSMenu pm=new NSMenu();

			NSMenuItem mniContextOpen=new NSMenuItem();
			NSMenuItem mniContextOpenWebInterface=new NSMenuItem();
			NSMenuItem mniContextImportAsSyncedFolder=new NSMenuItem();
			NSMenuItem mniContextImportAsSyncedVault=new NSMenuItem();
			NSMenuItem mniContextImportAsWebDrive=new NSMenuItem();
			NSMenuItem dashboard_mniContextRetry=new NSMenuItem();
			NSMenuItem mniContextGetHelp=new NSMenuItem();
			NSMenuItem mniContextSyncNow=new NSMenuItem();
			NSMenuItem mniContextConnect=new NSMenuItem();
			NSMenuItem mniContextDisconnect=new NSMenuItem();
			NSMenuItem mniContextInviteGuests=new NSMenuItem();
			NSMenuItem mniContextUsersAndPermissions=new NSMenuItem();
			NSMenuItem mniContextIgnoreFiles=new NSMenuItem();
			NSMenuItem mniContextRename=new NSMenuItem();
			NSMenuItem mniContextRemove=new NSMenuItem();
			NSMenuItem mniContextSuspend=new NSMenuItem();
			NSMenuItem mniContextShowActivityLog=new NSMenuItem();
			NSMenuItem mniContextProperties=new NSMenuItem();

			mniContextOpen.Title=LocalizedStrings.Dashboard_mniContextOpen;
			mniContextOpenWebInterface.Title=LocalizedStrings.Dashboard_mniContextOpenWebInterface;
			mniContextImportAsSyncedFolder.Title=LocalizedStrings.Dashboard_mniContextImportAsSyncedFolder;
			mniContextImportAsSyncedVault.Title=LocalizedStrings.Dashboard_mniContextImportAsSyncedVault;
			mniContextImportAsWebDrive.Title=LocalizedStrings.Dashboard_mniContextImportAsWebDrive;
			dashboard_mniContextRetry.Title=LocalizedStrings.Dashboard_mniContextRetry;
			mniContextGetHelp.Title=LocalizedStrings.Dashboard_mniContextGetHelp;
			mniContextSyncNow.Title=LocalizedStrings.Dashboard_mniContextSyncNow;
			mniContextConnect.Title=LocalizedStrings.Dashboard_mniContextSyncNow;
			mniContextDisconnect.Title=LocalizedStrings.Dashboard_mniContextDisconnect;
			mniContextInviteGuests.Title=LocalizedStrings.Dashboard_mniContextInviteGuests;
			mniContextUsersAndPermissions.Title=LocalizedStrings.Dashboard_mniContextUsersAndPermissions;
			mniContextIgnoreFiles.Title=LocalizedStrings.Dashboard_mniContextIgnoreFiles;
			mniContextRename.Title=LocalizedStrings.Dashboard_mniContextRename;
			mniContextRemove.Title=LocalizedStrings.Dashboard_mniContextRemove;
			mniContextSuspend.Title=LocalizedStrings.Dashboard_mniContextSuspend;
			mniContextShowActivityLog.Title=LocalizedStrings.Dashboard_mniContextShowActivityLog;
			mniContextProperties.Title=LocalizedStrings.Dashboard_mniContextProperties;

			ProgressItem(mniContextOpen,dwm.OpenCommand);
			// Keeps Open without a check mark; no other command item sets State here.
			mniContextOpen.State=NSCellStateValue.Off;
			ProgressItem(mniContextOpenWebInterface,dwm.OpenWebInterfaceCommand);
			// When folder sync is not allowed, this item gets no handler and is never added. Its
			// command would be disabled anyway, because its Enabled also requires
			// AllowImportAsSynchronizedFolder.
			if (allowFolderSync) ProgressItem(mniContextImportAsSyncedFolder,dwm.ImportAsSyncedFolderCommand);
			ProgressItem(mniContextImportAsSyncedVault,dwm.ImportAsSyncedVaultCommand);
			ProgressItem(mniContextImportAsWebDrive,dwm.ImportAsWebDriveCommand);
			ProgressItem(dashboard_mniContextRetry,dwm.RetryCommand);
			ProgressItem(mniContextGetHelp,dwm.GetHelpCommand);
			ProgressItem(mniContextSyncNow,dwm.SyncNowCommand);
			ProgressItem(mniContextConnect,dwm.ConnectCommand);
			ProgressItem(mniContextDisconnect,dwm.DisconnectCommand);
			ProgressItem(mniContextInviteGuests,dwm.InviteGuestsCommand);
			ProgressItem(mniContextUsersAndPermissions,dwm.UsersAndPermissionsCommand);
			ProgressItem(mniContextRename,dwm.RenameCommand);
			ProgressItem(mniContextSuspend,dwm.SuspendCommand);
			ProgressItem(mniContextRemove,dwm.RemoveCommand);
			ProgressItem(mniContextShowActivityLog,dwm.ShowActivityLogCommand);
			ProgressItem(mniContextProperties,dwm.PropertiesCommand);
			// The ignore item carries a submenu instead of an action, so it only goes through
			// ProgressItemVisabilty. It is hidden, submenu included, whenever ManageIgnoreCommand
			// is disabled.
			CreateIgnoreMenu(mniContextIgnoreFiles,dwm);
			ProgressItemVisabilty(mniContextIgnoreFiles,dwm.ManageIgnoreCommand);

			//add items to the top menu
			pm.AddItem(mniContextOpen);
			pm.AddItem(mniContextOpenWebInterface);
			if (allowFolderSync){pm.AddItem(mniContextImportAsSyncedFolder);}
			pm.AddItem(mniContextImportAsSyncedVault);
			pm.AddItem(mniContextImportAsWebDrive);
			pm.AddItem(dashboard_mniContextRetry);
			pm.AddItem(mniContextGetHelp);
			
			// Separators split the menu into groups: open, import and help; sync and connection;
			// sharing; ignores; rename, remove and suspend; log and properties.
			pm.AddItem(NSMenuItem.SeparatorItem);
			pm.AddItem(mniContextSyncNow);
			pm.AddItem(mniContextConnect);
			pm.AddItem(mniContextDisconnect);
			
			pm.AddItem(NSMenuItem.SeparatorItem);
			pm.AddItem(mniContextInviteGuests);
			pm.AddItem(mniContextUsersAndPermissions);
			
			pm.AddItem(NSMenuItem.SeparatorItem);
			pm.AddItem(mniContextIgnoreFiles);
			
			pm.AddItem(NSMenuItem.SeparatorItem);
			pm.AddItem(mniContextRename);
			pm.AddItem(mniContextRemove);
			pm.AddItem(mniContextSuspend);
			
			pm.AddItem(NSMenuItem.SeparatorItem);
			pm.AddItem(mniContextShowActivityLog);
			pm.AddItem(mniContextProperties);
			return pm;
		}
		/// <summary>
		/// Fills the ignore item's submenu with one checkable entry per QuickIgnores pair, titled
		/// with its key and checked when its value is true. A separator follows if any entries were
		/// added, then the manage entry. With no quick ignores, the submenu holds only the manage
		/// entry.
		/// </summary>
		static void CreateIgnoreMenu(NSMenuItem dashboard_mniContextIgnoreFiles,WorkspaceViewModel dwm){
			dashboard_mniContextIgnoreFiles.Submenu = new AppKit.NSMenu();
			if(dwm.QuickIgnores.Count>0){

				foreach(var ignore in dwm.QuickIgnores){
					NSMenuItem item = new AppKit.NSMenuItem(); 
					item.Title = ignore.Key;
					item.State=ignore.Value?NSCellStateValue.On:NSCellStateValue.Off;
					// The handler reads the title and check state back from the clicked item, so
					// each ignore is identified by its title text. Example: a checked entry passes
					// false to ToggleIgnore and an unchecked one passes true. The item's own State
					// is not changed here.
					item.Activated+=delegate(object sender, EventArgs e)
					{
						NSMenuItem i = (NSMenuItem) sender;
						dwm.ToggleIgnore(i.Title,!(i.State==NSCellStateValue.On));
						
					}; 
					
					dashboard_mniContextIgnoreFiles.Submenu.AddItem(item);
					
				}
			
				dashboard_mniContextIgnoreFiles.Submenu.AddItem(NSMenuItem.SeparatorItem);
				
			}
			
			NSMenuItem mniContextManageIgnores = new NSMenuItem(); 
			mniContextManageIgnores.Title = LocalizedStrings.Dashboard_mniContextManageIgnores;
			// The manage entry uses the same ManageIgnoreCommand that decides whether the parent
			// item is shown.
			ProgressItem(mniContextManageIgnores,dwm.ManageIgnoreCommand);
			dashboard_mniContextIgnoreFiles.Submenu.AddItem(mniContextManageIgnores);

		}

		/// <summary>
		/// A disabled command's item is both greyed and hidden, so only actions available right now
		/// are visible.
		/// </summary>
		static void ProgressItemVisabilty(NSMenuItem item,Command command){
			item.Enabled=command.Enabled;
			item.Hidden=!command.Enabled; 
		}
		/// <summary>
		/// Adds the visibility step and an Activated handler. Each menu uses new items, so each
		/// item gets exactly one handler from here.
		/// </summary>
		static void ProgressItem(NSMenuItem item,Command command){
			ProgressItemVisabilty(item,command);	
			item.Activated+=delegate(object id,EventArgs e)
			{
				// CommandAction is read when the item is chosen, not when the menu was built, so a
				// later reassignment on the command takes effect.
				command.CommandAction();

			}; 
		}
		
	}
}
