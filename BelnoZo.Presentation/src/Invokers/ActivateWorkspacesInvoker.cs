/*
 * Wraps an IActivateWorkspaces form behind the same interface, moving calls and events between
 * threads with the switchers from BaseFormInvoker. The form's activate and cancel clicks travel
 * through MainSwitcher and reappear as this invoker's activateClicked and cancelClicked events,
 * the activate click carrying its dictionary along. Workspace list, drive-letter and disk-space
 * updates go the other way through GuiSwitcher as asynchronous calls. The constructor's three
 * subscriptions last until the form raises closed.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
	public class ActivateWorkspacesInvoker : BaseFormInvoker<IActivateWorkspaces>, IActivateWorkspaces
	{

        /// <summary>
        /// Raised with the same dictionary object the form passed with its activate click.
        /// </summary>
        public event genericEventHandler<Dictionary<string, string>> activateClicked;
		public event ClickEventHandler cancelClicked;

        public ActivateWorkspacesInvoker(IActivateWorkspaces pGuiInterface) : base(pGuiInterface) {
			// The form's activateClicked is handled by _objGuiInterface_importClicked, which
			// re-raises it as this invoker's activateClicked.
			this._objGuiInterface.activateClicked += new genericEventHandler<Dictionary<string, string>>(_objGuiInterface_importClicked);
			this._objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
			this._objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

		private void _objGuiInterface_closed(IForm sender)
		{
			// Each removal uses a new delegate for the same method and target, which matches the
			// one added in the constructor, so no handler is left attached after closed.
			this._objGuiInterface.activateClicked -= new genericEventHandler<Dictionary<string, string>>(_objGuiInterface_importClicked);
			this._objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
			this._objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
		}

		private void _objGuiInterface_importClicked(Dictionary<string, string> pDicWorkspaceDriveLetters)
		{
			// If a switch to MainSwitcher is needed, the same dictionary is handed to the switcher
			// and this call returns; only a call needing no switch raises the event.
			TypeSafeAsyncThreadSwitcher<Dictionary<string, string>> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<Dictionary<string, string>>(MainSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
                lThreadSwitcher.runAsync(this._objGuiInterface_importClicked, pDicWorkspaceDriveLetters);
				return;
			}
			if (activateClicked != null)
			{
                activateClicked(pDicWorkspaceDriveLetters);
			}		
		}

		private void _objGuiInterface_cancelClicked()
		{
			TypeSafeAsyncThreadSwitcher lThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this._objGuiInterface_cancelClicked);
				return;
			}
			if (cancelClicked != null)
			{
				cancelClicked();
			}
		}

		/// <summary>
		/// All six arguments travel together through the async GuiSwitcher so the form receives
		/// them in a single AddWorkspace call; pRequiredSpace is a long, as in
		/// SetAvailableDiskSpace and SetRequiredDiskSpace.
		/// </summary>
		public void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredSpace)
		{
			TypeSafeAsyncThreadSwitcher<string, string, bool, GUIMessageCode, GUIWorkspaceType, long> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string, string, bool, GUIMessageCode, GUIWorkspaceType, long>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
                lThreadSwitcher.runAsync(this.AddWorkspace, pLabel, pReservedDriveLetter, pFixed, pMessage, pTypeWorkspace, pRequiredSpace);
				return;
			}
            this._objGuiInterface.AddWorkspace(pLabel, pReservedDriveLetter, pFixed, pMessage, pTypeWorkspace, pRequiredSpace);
		}

		public void RemoveWorkspace(string pLabel)
		{
			TypeSafeAsyncThreadSwitcher<string> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.RemoveWorkspace, pLabel);
				return;
			}
			this._objGuiInterface.RemoveWorkspace(pLabel);
		}

		public void SetUnusedDriveLetters(List<string> pDriveLetters)
		{
			TypeSafeAsyncThreadSwitcher<List<string>> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.SetUnusedDriveLetters, pDriveLetters);
				return;
			}
			this._objGuiInterface.SetUnusedDriveLetters(pDriveLetters);
		}

		public void SetAvailableDiskSpace(long pDiskSpace)
		{
			TypeSafeAsyncThreadSwitcher<long> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<long>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.SetAvailableDiskSpace, pDiskSpace);
				return;
			}
			this._objGuiInterface.SetAvailableDiskSpace(pDiskSpace);
		}

		/// <summary>
		/// Updates the required space of one workspace, picked by its label as in RemoveWorkspace.
		/// </summary>
		public void SetRequiredDiskSpace(string pLabel, long pRequiredSpace)
		{
			TypeSafeAsyncThreadSwitcher<string, long> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string, long>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.SetRequiredDiskSpace, pLabel, pRequiredSpace);
				return;
			}
			this._objGuiInterface.SetRequiredDiskSpace(pLabel, pRequiredSpace);
		}

	}
}
