using System.Collections.ObjectModel;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Node of the sync problem tree (written for the build from its callers): a header (workspace label or
    /// file name) and the problems below it.
    /// </summary>
    public class SyncProblemHandlerItemViewModelBase : ViewModel
    {
        private string _strHeader;

        public string Header
        {
            get { return _strHeader; }
            set { _strHeader = value; onPropertyChanged("Header"); }
        }

        public ObservableCollection<SyncProblemHandlerItemViewModel> Items { get; } = new ObservableCollection<SyncProblemHandlerItemViewModel>();
    }
}
