/*
 * Shared base for form controllers. It holds a typed GUI object and a typed form-info object, and
 * it exposes the business factory singletons to subclasses. When the GUI is an IForm, it wires the
 * form's close and escape events. Each constructor stores the GUI, subscribes those handlers,
 * calls the subclass's initialise, and then sets right-to-left layout from the current language.
 * When the form closes, GuiInterfaceClosed is raised for listeners and the handlers are removed
 * again.
 */
using System;
using System.Linq;
using System.Net.Http;

using BelnoZo.Business;
using BelnoZo.Branding;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation
{
    public abstract class BaseController<I, FI> : IController
        where FI : FormInfo.FormInfo
    {
        protected I _GuiInterface;
        private FI m_MyFormInfo;
        /// <summary>
        /// Called from each constructor after the GUI field is assigned, and in the two-argument
        /// constructor after the form info too. Overrides may therefore use MyGui there, but they
        /// run before right-to-left layout is applied.
        /// </summary>
        protected abstract void initialise();
        public event ControllerClosedEventHandler GuiInterfaceClosed;

        /// <summary>
        /// Each factory property returns the business layer's getInstance singleton on every read.
        /// Being virtual, any of them can be given a different instance by a subclass.
        /// </summary>
        protected virtual IAccountFactory AccountFactory
        {
            get { return BelnoZo.Business.AccountFactory.getInstance(); }
        }
        protected virtual IAclFactory AclFactory
        {
            get { return BelnoZo.Business.AclFactory.getInstance(); }
        }

        protected virtual ILocalReplicaFactory LocalReplicaFactory
        {
            get { return BelnoZo.Business.LocalReplicaFactory.getInstance(); }
        }

        protected virtual ISettingFactory SettingFactory
        {
            get { return BelnoZo.Business.SettingFactory.getInstance(); }
        }
        protected virtual ISynchronizerFactory SynchronizerFactory
        {
            get { return BelnoZo.Business.SynchronizerFactory.getInstance(); }
        }

        protected virtual IPermissionFactory PermissionFactory
        {
            get { return BelnoZo.Business.PermissionFactory.getInstance(); }
        }
        protected virtual IWorkspaceFactory WorkspaceFactory
        {
            get { return BelnoZo.Business.WorkspaceFactory.getInstance(); }
        }

        // The factories the guest, contact and proxy screens call by their class names (the property bears the class's
        // name, so those calls reach the instance).
        protected virtual UserFactory UserFactory => (UserFactory)BelnoZo.Business.UserFactory.getInstance();
        protected virtual ContactFactory ContactFactory => (ContactFactory)BelnoZo.Business.ContactFactory.getInstance();
        protected virtual ProxyCredentialFactory ProxyCredentialFactory => (ProxyCredentialFactory)BelnoZo.Business.ProxyCredentialFactory.getInstance();

        public BaseController(I pGuiInterface, FI pMyFormInfo)
        {
            this._GuiInterface = pGuiInterface;
            if (_GuiInterface is IForm)
            {
                ((IForm)_GuiInterface).closed += GuiInterface_Closed;
                ((IForm)_GuiInterface).escapePressed += BaseController_escapePressed;
            }

            // Assigned before initialise so that overrides can already read MyFormInfo.
            this.m_MyFormInfo = pMyFormInfo;
            initialise();

            // Applied after initialise, so it follows any setup the subclass did. The form is
            // right-to-left when the current language is in the configured right-to-left list.
            if (_GuiInterface is IForm)
            {
                ((IForm)_GuiInterface).setRighToLeft(Settings.RightToLeftLanguages.Contains(Settings.Language));
            }
        }

        /// <summary>
        /// Never assigns the form info, so MyFormInfo and FormInfo return null for controllers
        /// built this way.
        /// </summary>
        public BaseController(I pGuiInterface)
        {
            this._GuiInterface = pGuiInterface;
            if (_GuiInterface is IForm)
            {
                ((IForm)_GuiInterface).closed += GuiInterface_Closed;
                ((IForm)_GuiInterface).escapePressed += BaseController_escapePressed;
            }
            initialise();
            if (_GuiInterface is IForm)
            {
                ((IForm)_GuiInterface).setRighToLeft(Settings.RightToLeftLanguages.Contains(Settings.Language));
            }
        }

        public object GuiInterface
        {
            get { return this.MyGui; }
        }

        protected I MyGui
        {
            get { return _GuiInterface; }
        }

        public BelnoZo.Presentation.FormInfo.FormInfo FormInfo
        {
            get { return this.MyFormInfo; }
        }

        protected FI MyFormInfo
        {
            get { return m_MyFormInfo; }
        }

        // The name 15 controllers read the form info under.
        protected FI _FormInfo => m_MyFormInfo;

        /// <summary>
        /// Pressing escape closes the form, but only when the GUI is an IForm.
        /// </summary>
        private void BaseController_escapePressed()
        {
            if (_GuiInterface is IForm)
            {
                ((IForm)_GuiInterface).Close();
            }
        }

        /// <summary>
        /// Listeners are notified first. Then both handlers are removed, so the controller stops
        /// reacting to the closed form.
        /// </summary>
        private void GuiInterface_Closed(IForm sender)
        {
            if (GuiInterfaceClosed != null) GuiInterfaceClosed(this);
            if (_GuiInterface is IForm)
            {
                ((IForm)_GuiInterface).escapePressed -= BaseController_escapePressed;
                ((IForm)_GuiInterface).closed -= GuiInterface_Closed;
            }
        }

        /// <summary>
        /// These wrappers pass straight through to the GUI manager and browser helpers, and being
        /// virtual they can be replaced in a subclass.
        /// </summary>
        protected virtual void ExitApplication(bool pShowWarning)
        {
            GUIManager.exit(pShowWarning);
        }

        protected virtual void BrowseTo(string pUrl)
        {
            Utilities.Browser.go(pUrl);
        }

        protected virtual void Show(BelnoZo.Presentation.FormInfo.FormInfo pFormInfo)
        {
            BelnoZo.Presentation.GUIManager.show(pFormInfo);
        }
    }
}
