/*
 * Wraps an IInviteNewGuest form so that it can be driven from any thread, forwarding each call to
 * the wrapped form held in _objGuiInterface. Setters and the void commands build an async switcher
 * on GuiSwitcher; if SwitchRequired is true they hand themselves to it and return, so the form
 * call only happens on a pass where no switch is needed. Getters use the synchronous
 * TypeSafeThreadSwitcher, so a value comes back to the caller. In the other direction, the form's
 * OK and cancel clicks are re-raised as this class's own events after a switch on MainSwitcher.
 * The constructor subscribes to the form's events, and the closed handler removes those
 * subscriptions.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Implements IInviteNewGuest as well as wrapping one, so it can stand in wherever that
    /// interface is expected.
    /// </summary>
    public class InviteNewGuestInvoker : BaseFormInvoker<IInviteNewGuest>, IInviteNewGuest
    {
        public InviteNewGuestInvoker(IInviteNewGuest pGuiInterface)
            : base(pGuiInterface)
        {
            // These subscriptions keep this instance reachable from the form's event lists until
            // _objGuiInterface_closed detaches them.
            _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
            _objGuiInterface.okClicked += _objGuiInterface_okClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Runs on the form's closed event and removes all three handlers added in the constructor,
        /// including itself, so a closed form no longer calls back into this wrapper. Subscribers
        /// of this class's own okClicked and cancelClicked are left attached.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
            _objGuiInterface.okClicked -= _objGuiInterface_okClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        /// <summary>
        /// Re-raised versions of the form's clicks. Listeners attach here rather than to the form
        /// so that they are called after the MainSwitcher switch.
        /// </summary>
        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;


        /// <summary>
        /// Forwards the form's OK click. When a switch is needed, the method queues itself on
        /// MainSwitcher and returns at once, so the raise below only happens on a pass where
        /// SwitchRequired is false.
        /// </summary>
        private void _objGuiInterface_okClicked()
        {
            var ats = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(_objGuiInterface_okClicked);
                return;
            }

            // With no subscribers the event is null and the click is dropped.
            if (okClicked != null)
                okClicked();
        }

        /// <summary>
        /// Follows the same pattern as the OK handler, but for the cancel click.
        /// </summary>
        private void _objGuiInterface_cancelClicked()
        {
            var ats = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(_objGuiInterface_cancelClicked);
                return;
            }

            if (cancelClicked != null)
                cancelClicked();
        }


        /// <summary>
        /// Each setter below follows one pattern: build a switcher for GuiSwitcher typed to the
        /// argument. If a switch is needed, queue this same method with the same argument and
        /// return. Because runAsync is used and nothing is returned, the caller gets no sign of
        /// when the form is updated.
        /// </summary>
        public void SetFileserverLabel(string pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetFileserverLabel, pValue);
                return;
            }

            // Reached directly when no switch is needed, or on the queued pass.
            _objGuiInterface.SetFileserverLabel(pValue);
        }

        public void SetTo(string pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetTo, pValue);
                return;
            }

            _objGuiInterface.SetTo(pValue);
        }

        public void SetMessage(string pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetMessage, pValue);
                return;
            }

            _objGuiInterface.SetMessage(pValue);
        }

        public void setReadOnly(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setReadOnly, pValue);
                return;
            }

            _objGuiInterface.setReadOnly(pValue);
        }

        public void setEmail2Folder(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setEmail2Folder, pValue);
                return;
            }

            _objGuiInterface.setEmail2Folder(pValue);
        }

        public void setAllowInvite(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setAllowInvite, pValue);
                return;
            }

            _objGuiInterface.setAllowInvite(pValue);
        }

        public void setAllowFolderLink(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setAllowFolderLink, pValue);
                return;
            }

            _objGuiInterface.setAllowFolderLink(pValue);
        }

        public void setAllowWidget(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setAllowWidget, pValue);
                return;
            }

            _objGuiInterface.setAllowWidget(pValue);
        }

        /// <summary>
        /// The setCanChange family is separate from the value setters above. Each one forwards only
        /// its own flag and does not touch the matching value.
        /// </summary>
        public void setCanChangeReadOnly(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setCanChangeReadOnly, pValue);
                return;
            }

            _objGuiInterface.setCanChangeReadOnly(pValue);
        }

        public void setCanChangeEmail2Folder(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setCanChangeEmail2Folder, pValue);
                return;
            }

            _objGuiInterface.setCanChangeEmail2Folder(pValue);
        }

        public void setCanChangeAllowInvite(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setCanChangeAllowInvite, pValue);
                return;
            }

            _objGuiInterface.setCanChangeAllowInvite(pValue);
        }

        public void setCanChangeAllowFolderLink(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setCanChangeAllowFolderLink, pValue);
                return;
            }

            _objGuiInterface.setCanChangeAllowFolderLink(pValue);
        }

        public void setCanChangeAllowWidget(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setCanChangeAllowWidget, pValue);
                return;
            }

            _objGuiInterface.setCanChangeAllowWidget(pValue);
        }

        /// <summary>
        /// Getters use the synchronous TypeSafeThreadSwitcher and return what run gives back. This
        /// lets a value read from the form reach a caller on another thread, which the async
        /// setters cannot do.
        /// </summary>
        public string GetTo()
        {
            var ats = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(GetTo);
            }

            // Read straight from the form when no switch is needed.
            return _objGuiInterface.GetTo();
        }

        public string GetMessage()
        {
            var ats = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(GetMessage);
            }

            return _objGuiInterface.GetMessage();
        }

        public bool getReadOnly()
        {
            var ats = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(getReadOnly);
            }

            return _objGuiInterface.getReadOnly();
        }

        public bool getEmail2Folder()
        {
            var ats = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(getEmail2Folder);
            }

            return _objGuiInterface.getEmail2Folder();
        }

        public bool getAllowInvite()
        {
            var ats = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(getAllowInvite);
            }

            return _objGuiInterface.getAllowInvite();
        }

        public bool getAllowFolderLink()
        {
            var ats = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(getAllowFolderLink);
            }

            return _objGuiInterface.getAllowFolderLink();
        }

        public bool getAllowWidget()
        {
            var ats = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                return ats.run(getAllowWidget);
            }

            return _objGuiInterface.getAllowWidget();
        }

        /// <summary>
        /// The three-argument generic switcher carries pWorkspaceLabel, pAccountName and isFolder
        /// together into the queued call, so they reach the form in one call.
        /// </summary>
        public void SetDefaultMessage(string pWorkspaceLabel, string pAccountName, bool isFolder)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<string, string, bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetDefaultMessage, pWorkspaceLabel, pAccountName, isFolder);
                return;
            }

            _objGuiInterface.SetDefaultMessage(pWorkspaceLabel, pAccountName, isFolder);
        }

        /// <summary>
        /// The non-generic switcher serves methods without arguments, as the click handlers use it,
        /// but here it is bound to GuiSwitcher instead of MainSwitcher.
        /// </summary>
        public void ClearAutoCompleteEntries()
        {
            var ats = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(ClearAutoCompleteEntries);
                return;
            }

            _objGuiInterface.ClearAutoCompleteEntries();
        }

        /// <summary>
        /// Hide flags are forwarded as given. The wrapper stores none of these settings itself, so
        /// later reads go to the form.
        /// </summary>
        public void setHideEmail2FolderSettings(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setHideEmail2FolderSettings, pValue);
                return;
            }

            _objGuiInterface.setHideEmail2FolderSettings(pValue);
        }

        public void setHideAllowInviteSettings(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setHideAllowInviteSettings, pValue);
                return;
            }

            _objGuiInterface.setHideAllowInviteSettings(pValue);
        }

        public void setHideAllowWidgetSettings(bool pValue)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(setHideAllowWidgetSettings, pValue);
                return;
            }

            _objGuiInterface.setHideAllowWidgetSettings(pValue);
        }

        /// <summary>
        /// The path reaches the form unchanged; this wrapper does not check it for null or empty
        /// values.
        /// </summary>
        public void SetFolderPath(string pPath)
        {
            var ats = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (ats.SwitchRequired)
            {
                ats.runAsync(SetFolderPath, pPath);
                return;
            }

            _objGuiInterface.SetFolderPath(pPath);
        }
    }
}
