/*
 * Wraps a workspace-import wizard view so that its events and the calls made to it each cross to
 * the right thread. The constructor subscribes to the view's import, cancel and closed events.
 * Import and cancel are re-raised to this invoker's own listeners after passing through
 * MainSwitcher. The five methods that update the view go the other way, through GuiSwitcher,
 * before reaching the wrapped view. Because the class implements the same interface it wraps,
 * callers can hold it in place of the view. The closed handler detaches all three subscriptions,
 * so later view events no longer reach this invoker.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class AddExistingAccountWizardImportWorkspacesInvoker : BaseFormInvoker<IAddExistingAccountWizardImportWorkspaces>, IAddExistingAccountWizardImportWorkspaces
    {
        /// <summary>
        /// The handlers below reach the view through _objGuiInterface. Every subscription added
        /// here has a matching removal in _objGuiInterface_closed, so the two lists must be changed
        /// together.
        /// </summary>
        public AddExistingAccountWizardImportWorkspacesInvoker(IAddExistingAccountWizardImportWorkspaces pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.importClicked += new genericEventHandler<Dictionary<string, string>>(_objGuiInterface_importClicked);
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Unhooks all three handlers, this one included. A freshly built delegate works for
        /// removal because C# delegates compare equal when they wrap the same method on the same
        /// instance.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.importClicked -= new genericEventHandler<Dictionary<string, string>>(_objGuiInterface_importClicked);
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Forwards the workspace-to-drive-letter map from the view. When SwitchRequired is true,
        /// the method hands itself and the same dictionary to runAsync and returns. The event is
        /// raised only on a pass where no switch is required.
        /// </summary>
        void _objGuiInterface_importClicked(Dictionary<string, string> pDicWorkspaceDriveLetters)
        {
            TypeSafeAsyncThreadSwitcher<Dictionary<string, string>> objSwitcher = new TypeSafeAsyncThreadSwitcher<Dictionary<string, string>>(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<Dictionary<string, string>>.func(_objGuiInterface_importClicked), pDicWorkspaceDriveLetters);
                return;
            }
            // With no subscribers the click is dropped without any effect.
            if (importClicked != null)
                importClicked(pDicWorkspaceDriveLetters);
        }

        /// <summary>
        /// Uses the same re-entry pattern as the import handler, with no argument to carry.
        /// </summary>
        void _objGuiInterface_cancelClicked()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_cancelClicked));
                return;
            }
            if (cancelClicked != null)
                cancelClicked();
        }

        #region IAddExistingAccountWizardImportWorkspaces Members

        /// <summary>
        /// Outside code subscribes to these events rather than to the view's own, so that handlers
        /// run on the MainSwitcher side.
        /// </summary>
        public event genericEventHandler<Dictionary<string, string>> importClicked;
        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// Calls toward the view use GuiSwitcher rather than MainSwitcher. All six arguments are
        /// passed unchanged to the re-entered call. The view is touched only on a pass where
        /// SwitchRequired is false.
        /// </summary>
        public void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pImportAllowed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace)
        {
            TypeSafeAsyncThreadSwitcher<string, string, bool, GUIMessageCode, GUIWorkspaceType, long> objSwitcher = new TypeSafeAsyncThreadSwitcher<string, string, bool, GUIMessageCode, GUIWorkspaceType, long>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string, string, bool, GUIMessageCode, GUIWorkspaceType, long>.func(AddWorkspace), pLabel, pReservedDriveLetter, pImportAllowed, pMessage, pTypeWorkspace, pRequiredDiskSpace);
                return;
            }
            _objGuiInterface.AddWorkspace(pLabel, pReservedDriveLetter, pImportAllowed, pMessage, pTypeWorkspace, pRequiredDiskSpace);
        }

        /// <summary>
        /// Same hand-off as AddWorkspace, carrying only the label.
        /// </summary>
        public void RemoveWorkspace(string pLabel)
        {
            TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(RemoveWorkspace), pLabel);
                return;
            }
            _objGuiInterface.RemoveWorkspace(pLabel);
        }

        /// <summary>
        /// Only the list reference is passed on through the switcher to the view.
        /// </summary>
        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            TypeSafeAsyncThreadSwitcher<List<string>> objSwitcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<List<string>>.func(SetUnusedDriveLetters), pDriveLetters);
                return;
            }
            _objGuiInterface.SetUnusedDriveLetters(pDriveLetters);
        }

        /// <summary>
        /// The single long value is carried through the switch unchanged.
        /// </summary>
        public void SetAvailableDiskSpace(long pDiskSpace)
        {
            TypeSafeAsyncThreadSwitcher<long> objSwitcher = new TypeSafeAsyncThreadSwitcher<long>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<long>.func(SetAvailableDiskSpace), pDiskSpace);
                return;
            }
            _objGuiInterface.SetAvailableDiskSpace(pDiskSpace);
        }

        /// <summary>
        /// The label and size pair keeps its order through the re-entered call.
        /// </summary>
        public void SetRequiredDiskSpace(string pLabel, long pRequiredSpace)
        {
            TypeSafeAsyncThreadSwitcher<string, long> objSwitcher = new TypeSafeAsyncThreadSwitcher<string, long>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string, long>.func(SetRequiredDiskSpace), pLabel, pRequiredSpace);
                return;
            }
            _objGuiInterface.SetRequiredDiskSpace(pLabel, pRequiredSpace);
        }

        #endregion
    }
}
