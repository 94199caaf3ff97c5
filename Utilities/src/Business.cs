using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Utilities
{
    /// <summary>
    /// Written from its callers (065 Workspace, Permission, Notification, LocalSetting, SystemIgnore):
    /// a business object kept as the column/value row that Table stores and reads.
    /// </summary>
    public abstract class Business : INotifyPropertyChanged
    {
        protected Business(Dictionary<string, string> pData)
        {
            Data = pData ?? new Dictionary<string, string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The row: column name to value.</summary>
        public Dictionary<string, string> Data { get; }

        /// <summary>The row's "ID" column.</summary>
        public Guid ID
        {
            get { return new Guid(Data["ID"]); }
            set { Data["ID"] = value.ToString(); }
        }

        /// <summary>Raises PropertyChanged for the property named by the lambda, e.g. () => Progress.</summary>
        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> pProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)pProperty.Body).Member.Name));
        }
    }

    /// <summary>
    /// Written from IFactory&lt;T&gt;: the handler types of the factory events.
    /// </summary>
    public abstract class Factory<T> where T : Business
    {
        public delegate void ObjectsUpdatedEventHandler(List<T> arrObjects);
        public delegate void ObjectsDeletedEventHandler(List<T> arrObjects);
        public delegate void AllObjectsDeletedEventHandler();
    }
}
