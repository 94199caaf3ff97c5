using System;
using System.Collections.Generic;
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

        // Clear removes the items one at a time, so each removal names its item (a Reset names none),
        // ShellDataContextOSX records it for deleting and OnCollectionChanged unhooks it.
        protected override void ClearItems()
        {
            while (Count > 0) RemoveAt(Count - 1);
        }

        // Written from the shell's writer (066 DBWriter), which uses the collections of ShellDataContextOSX as it uses
        // tables: a new row to fill in, and rows added or removed in a batch (the batch is read first, so it may be a
        // query over this collection).
        public T Create() => Activator.CreateInstance<T>();

        public void AddRange(IEnumerable<T> pItems)
        {
            foreach (T item in pItems.ToList()) Add(item);
        }

        public void RemoveRange(IEnumerable<T> pItems)
        {
            foreach (T item in pItems.ToList()) Remove(item);
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
