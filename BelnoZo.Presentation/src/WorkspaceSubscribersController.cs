/*
 * Lists a workspace's subscribers with their names, emails and statuses, and keeps the list
 * current while the dialog is open. The list is built on load and rebuilt from scratch whenever
 * the user factory reports users updated, deleted or all deleted. The factory events are unhooked
 * on close along with the form events.
 */
using System.Collections.Generic;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation
{
    public class WorkspaceSubscribersController : BaseController<IWorkspaceSubscribers, WorkspaceSubscribersFormInfo>
    {
        public WorkspaceSubscribersController(IWorkspaceSubscribers pGuiInterface)
            : base(pGuiInterface)
        {
        }

        public WorkspaceSubscribersController(IWorkspaceSubscribers pGuiInterface, WorkspaceSubscribersFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        protected override void initialise()
        {
            _GuiInterface.closeClicked += new ClickEventHandler(_GuiInterface_closeClicked);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);

            // Deleted and updated share one handler, which ignores the changed users it is passed
            // and re-reads the workspace's users instead.
            UserFactory.ObjectsDeleted += new CachedFactory<User>.ObjectsDeletedEventHandler(UserFactory_ObjectsChanged);
            UserFactory.ObjectsUpdated += new CachedFactory<User>.ObjectsUpdatedEventHandler(UserFactory_ObjectsChanged);
            UserFactory.AllObjectsDeleted += new CachedFactory<User>.AllObjectsDeletedEventHandler(UserFactory_AllObjectsDeleted);
        }

        private void _GuiInterface_closed(IForm sender)
        {
            UserFactory.ObjectsDeleted -= new CachedFactory<User>.ObjectsDeletedEventHandler(UserFactory_ObjectsChanged);
            UserFactory.ObjectsUpdated -= new CachedFactory<User>.ObjectsUpdatedEventHandler(UserFactory_ObjectsChanged);
            UserFactory.AllObjectsDeleted -= new CachedFactory<User>.AllObjectsDeletedEventHandler(UserFactory_AllObjectsDeleted);
            _GuiInterface.closeClicked -= new ClickEventHandler(_GuiInterface_closeClicked);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_load()
        {
            FillList();
        }

        private void UserFactory_AllObjectsDeleted()
        {
            FillList();
        }

        private void UserFactory_ObjectsChanged(List<User> arrObjects)
        {
            FillList();
        }

        void _GuiInterface_closeClicked()
        {
            _GuiInterface.Close();
        }

        protected void FillList()
        {
            // Clearing first makes each refresh a full rebuild, so removed users disappear and
            // updated ones are not added twice.
            _GuiInterface.ClearSubscribers();
            // Users are re-read from the factory on each call instead of being kept in the
            // controller.
            List<User> arrUsers = UserFactory.getByWorkspace(_FormInfo.Workspace);
            for(int i=0; i < arrUsers.Count; i++)
            {
                GUISubscriberStatus objGUISubscriberStatus;
                // "Owner" and "Pending" have their own display statuses. "Guest", any other text
                // and null all show as GUEST, because a null string in a switch falls to default.
                switch(arrUsers[i].Status)
                {
                    case "Guest":
                        objGUISubscriberStatus = GUISubscriberStatus.GUEST;
                        break;
                    case "Owner":
                        objGUISubscriberStatus = GUISubscriberStatus.OWNER;
                        break;
                    case "Pending":
                        objGUISubscriberStatus = GUISubscriberStatus.PENDING;
                        break;
                    default:
                        objGUISubscriberStatus = GUISubscriberStatus.GUEST;
                        break;
                }
                _GuiInterface.AddSubscribers(arrUsers[i].Name, arrUsers[i].Email, objGUISubscriberStatus);
            }
        }
    }
}
