/*
 * Wraps an IWorkspaceProperties form behind the same interface. The constructor hooks seven form
 * events, six clicks plus closed. Each click passes through MainSwitcher and is then raised as
 * this invoker's own event, and closed removes all seven hooks. Setters and property writes reach
 * the form through an async switcher on GuiSwitcher. Getters use the synchronous
 * TypeSafeThreadSwitcher so they can return the form's value to the caller.
 */
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class WorkspacePropertiesInvoker : BaseFormInvoker<IWorkspaceProperties>, IWorkspaceProperties
    {
        public event ClickEventHandler synchronizeClicked;
        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler resizeClicked;
        public event ClickEventHandler compactClicked;
        public event ClickEventHandler reindexClicked;

        /// <summary>
        /// The getter builds two switchers: one to test SwitchRequired, and a second to run the
        /// lambda. The lambda reads IsDirectory again and so takes the direct branch once no switch
        /// is required. The setter instead captures value in a lambda and hands it to runAsync.
        /// </summary>
        public bool IsDirectory { get => new TypeSafeThreadSwitcher<bool>(GuiSwitcher).SwitchRequired ? new TypeSafeThreadSwitcher<bool>(GuiSwitcher).run(() => IsDirectory) : _objGuiInterface.IsDirectory; set { var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher); if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(v => { IsDirectory = v; }, value);  } else { _objGuiInterface.IsDirectory = value; } } }

        /// <summary>
        /// Each event hooked here is unhooked again in _objGuiInterface_closed, so adding an event
        /// means adding it to both lists.
        /// </summary>
        public WorkspacePropertiesInvoker(IWorkspaceProperties pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
            _objGuiInterface.synchronizeClicked += _objGuiInterface_synchronizeClicked;
            _objGuiInterface.okClicked += _objGuiInterface_okClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
            _objGuiInterface.resizeClicked += _objGuiInterface_resizeClicked;
            _objGuiInterface.compactClicked += _objGuiInterface_compactClicked;
            _objGuiInterface.reindexClicked += _objGuiInterface_reindexClicked;
        }

        /// <summary>
        /// Runs once the form reports closed and removes all seven handlers, including this one, so
        /// later events from the form reach none of them.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
            _objGuiInterface.synchronizeClicked -= _objGuiInterface_synchronizeClicked;
            _objGuiInterface.okClicked -= _objGuiInterface_okClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;
            _objGuiInterface.resizeClicked -= _objGuiInterface_resizeClicked;
            _objGuiInterface.compactClicked -= _objGuiInterface_compactClicked;
            _objGuiInterface.reindexClicked -= _objGuiInterface_reindexClicked;
        }

        /// <summary>
        /// Every click handler follows this pattern: if MainSwitcher needs a switch, the handler
        /// re-queues itself via runAsync and returns; otherwise it raises okClicked, skipping it
        /// when nothing is subscribed.
        /// </summary>
        private void _objGuiInterface_okClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_okClicked); return; }
            if (okClicked != null) { okClicked(); }
        }

        /// <summary>
        /// Raised only after the MainSwitcher check, like okClicked; no argument travels with the
        /// event.
        /// </summary>
        private void _objGuiInterface_synchronizeClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_synchronizeClicked); return; }
            if (synchronizeClicked != null) { synchronizeClicked(); }
        }

        private void _objGuiInterface_cancelClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_cancelClicked); return; }
            if (cancelClicked != null) { cancelClicked(); }
        }

        /// <summary>
        /// Resize, compact and reindex follow the same check-then-raise shape; their enabling is
        /// set through EnableResize and EnableCompact below, but these handlers do not read those
        /// flags.
        /// </summary>
        private void _objGuiInterface_resizeClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_resizeClicked); return; }
            if (resizeClicked != null) { resizeClicked(); }
        }
        private void _objGuiInterface_compactClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_compactClicked); return; }
            if (compactClicked != null) { compactClicked(); }
        }

        private void _objGuiInterface_reindexClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_reindexClicked); return; }
            if (reindexClicked != null) { reindexClicked(); }
        }

        /// <summary>
        /// All setters share one shape: the value is captured by the generic async switcher on
        /// GuiSwitcher, and the re-issued call passes it unchanged to the form; the method returns
        /// nothing, so the caller gets no result back.
        /// </summary>
        public void setFileserverLabel(string pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setFileserverLabel, pValue); return; }
            _objGuiInterface.setFileserverLabel(pValue);
        }

        public void setUserName(string pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setUserName, pValue); return; }
            _objGuiInterface.setUserName(pValue);
        }

        public void setDataLocation(string pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setDataLocation, pValue); return; }
            _objGuiInterface.setDataLocation(pValue);
        }

        /// <summary>
        /// Bool and int setters use the matching generic switcher type, so the argument keeps its
        /// type through runAsync.
        /// </summary>
        public void setDirectServerLink(bool pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setDirectServerLink, pValue); return; }
            _objGuiInterface.setDirectServerLink(pValue);
        }

        public void setAutoLogon(bool pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setAutoLogon, pValue); return; }
            _objGuiInterface.setAutoLogon(pValue);
        }

        public void setSyncInterval(int pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setSyncInterval, pValue); return; }
            _objGuiInterface.setSyncInterval(pValue);
        }

        /// <summary>
        /// In the direct branch the caller's List is forwarded as is; a null list is passed through
        /// without checks.
        /// </summary>
        public void SetUnusedDriveLetters(List<string> pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(SetUnusedDriveLetters, pValue); return; }
            _objGuiInterface.SetUnusedDriveLetters(pValue);
        }

        /// <summary>
        /// Two arguments need the two-parameter switcher, TypeSafeAsyncThreadSwitcher&lt;string,
        /// bool&gt;, which carries both pValue and pFixed into the re-issued call.
        /// </summary>
        public void setSelectedDriveLetter(string pValue, bool pFixed)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setSelectedDriveLetter, pValue, pFixed); return; }
            _objGuiInterface.setSelectedDriveLetter(pValue, pFixed);
        }

        /// <summary>
        /// Forwards one letter string with the same async pattern; the method does no validation of
        /// the letter's format.
        /// </summary>
        public void SetReservedDriveLetter(string pLetter)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(SetReservedDriveLetter, pLetter); return; }
            _objGuiInterface.SetReservedDriveLetter(pLetter);
        }

        /// <summary>
        /// Getters use TypeSafeThreadSwitcher, whose run returns the value from the re-issued call,
        /// so the caller receives the form's sync interval whether or not a switch was needed.
        /// </summary>
        public int getSyncInterval()
        {
            var lobjSwitcher = new TypeSafeThreadSwitcher<int>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { return lobjSwitcher.run(getSyncInterval); }
            return _objGuiInterface.getSyncInterval();
        }

        /// <summary>
        /// Returns the form's auto-connect flag; the related setter is setAutoLogon, so reading and
        /// writing go through differently named form members.
        /// </summary>
        public bool getAutoConnect()
        {
            var lobjSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { return lobjSwitcher.run(getAutoConnect); }
            return _objGuiInterface.getAutoConnect();
        }

        public string getDataLocation()
        {
            var lobjSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { return lobjSwitcher.run(getDataLocation); }
            return _objGuiInterface.getDataLocation();
        }

        /// <summary>
        /// Returns the form's current selection as a string, using the same synchronous switch as
        /// the other getters.
        /// </summary>
        public string getSelectedDriveLetter()
        {
            var lobjSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (lobjSwitcher.SwitchRequired) { return lobjSwitcher.run(getSelectedDriveLetter); }
            return _objGuiInterface.getSelectedDriveLetter();
        }

        /// <summary>
        /// EnableResize, EnableCompact and NewDiskSize copy the IsDirectory pattern: a synchronous
        /// read through a second switcher instance, and an asynchronous write via a value-capturing
        /// lambda that re-assigns the property.
        /// </summary>
        public bool EnableResize { get => new TypeSafeThreadSwitcher<bool>(GuiSwitcher).SwitchRequired ? new TypeSafeThreadSwitcher<bool>(GuiSwitcher).run(() => EnableResize) : _objGuiInterface.EnableResize; set { var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher); if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(v => { EnableResize = v; }, value); } else { _objGuiInterface.EnableResize = value; } } }
        public bool EnableCompact { get => new TypeSafeThreadSwitcher<bool>(GuiSwitcher).SwitchRequired ? new TypeSafeThreadSwitcher<bool>(GuiSwitcher).run(() => EnableCompact) : _objGuiInterface.EnableCompact; set { var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher); if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(v => { EnableCompact = v; }, value); } else { _objGuiInterface.EnableCompact = value; } } }
        /// <summary>
        /// NewDiskSize is an int read from and written to the form unchanged; no range is checked
        /// here, so zero or negative sizes pass straight through.
        /// </summary>
        public int NewDiskSize { get => new TypeSafeThreadSwitcher<int>(GuiSwitcher).SwitchRequired ? new TypeSafeThreadSwitcher<int>(GuiSwitcher).run(() => NewDiskSize) : _objGuiInterface.NewDiskSize; set { var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher); if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(v => { NewDiskSize = v; }, value); } else { _objGuiInterface.NewDiskSize = value; } } }
    }
}
