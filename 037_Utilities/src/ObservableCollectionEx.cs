using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// Written from its caller (ShellDataContextOSX): an ObservableCollection that also reports property
    /// changes of the items it holds (those that raise PropertyChanged), with the item as sender.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var item in e.OldItems.OfType<INotifyPropertyChanged>()) item.PropertyChanged -= Item_PropertyChanged;
            if (e.NewItems != null)
                foreach (var item in e.NewItems.OfType<INotifyPropertyChanged>()) item.PropertyChanged += Item_PropertyChanged;
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var item in Items.OfType<INotifyPropertyChanged>()) item.PropertyChanged -= Item_PropertyChanged;
            base.ClearItems();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
