/*
 * Code-behind for the window that lists workspace subscribers. It makes a
 * WorkspaceSubscribersViewModel its DataContext. Outside code fills the list with AddSubscribers,
 * one row per call, and empties it with ClearSubscribers. Pressing OK raises closeClicked only
 * when a handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
   
namespace BelnoZo.Presentation.WPF
{
    public partial class WorkspaceSubscribers : BaseWindow, IWorkspaceSubscribers, IForm
    {
        private WorkspaceSubscribersViewModel _vwmWorkspaceSubscribers;

        public WorkspaceSubscribers()
        {
            _vwmWorkspaceSubscribers = new WorkspaceSubscribersViewModel();
            this.DataContext = _vwmWorkspaceSubscribers;
            InitializeComponent();
        }
        
        public event ClickEventHandler closeClicked;

        public void AddSubscribers(string pName, string pEmail, GUISubscriberStatus pStatus)
        {
            _vwmWorkspaceSubscribers.AddSubscriber(pName, pEmail, pStatus);
        }

        public void ClearSubscribers()
        {
            // Empties the current collection in place rather than replacing it, so the instance
            // bound to the list stays the same.
            _vwmWorkspaceSubscribers.Subscribers.Clear();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (closeClicked != null)
            {
                closeClicked();
            }
        }
    }
}
