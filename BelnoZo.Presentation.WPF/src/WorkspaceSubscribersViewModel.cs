/*
 * Keeps subscriber rows in an ObservableCollection, so list bindings see each add and clear.
 * AddSubscriber wraps its arguments in a new WorkspaceSubscriberViewModel and appends it, with no
 * check for duplicates.
 */
namespace BelnoZo.Presentation.WPF
{
    using System.Collections.ObjectModel;
    using BelnoZo.Presentation.Interfaces;

    public class WorkspaceSubscribersViewModel : ViewModel
    {
        private ObservableCollection<WorkspaceSubscriberViewModel> _lstSubscribers;

        public WorkspaceSubscribersViewModel()
        {
            _lstSubscribers = new ObservableCollection<WorkspaceSubscriberViewModel>();
        }

        public ObservableCollection<WorkspaceSubscriberViewModel> Subscribers
        {
            get
            {
                return _lstSubscribers;
            }

            set
            {
                // After a replacement, AddSubscriber writes into whichever collection was assigned
                // last.
                _lstSubscribers = value;
                onPropertyChanged("Subscribers");
            }
        }

        public void AddSubscriber(string pName, string pEmail, GUISubscriberStatus pStatus)
        {
            _lstSubscribers.Add(new WorkspaceSubscriberViewModel(pName, pEmail, pStatus));
        }
    }
}
