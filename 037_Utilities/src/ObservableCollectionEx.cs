using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// Written from its caller (ShellDataContextOSX): an ObservableCollection that also reports property
    /// changes of the items it holds, with the item as sender.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (T item in e.OldItems) item.PropertyChanged -= Item_PropertyChanged;
            if (e.NewItems != null)
                foreach (T item in e.NewItems) item.PropertyChanged += Item_PropertyChanged;
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (T item in Items) item.PropertyChanged -= Item_PropertyChanged;
            base.ClearItems();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
