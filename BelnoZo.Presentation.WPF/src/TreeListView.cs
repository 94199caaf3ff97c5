using System;
using System.Windows.Controls;
using System.Windows;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Represents a <see cref="TreeView"/>, that supports multiple columns (similar to <see cref="ListView"/>).
    /// </summary>
    public class TreeListView : TreeView
    {
        /// <summary>
        /// Identifies the <see cref="Columns"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty;
        /// <summary>
        /// Identifies the <see cref="AllowsColumnReorder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowsColumnReorderProperty;

        /// <summary>
        /// Initialize static dependency properties.
        /// </summary>
        static TreeListView()
        {
            AllowsColumnReorderProperty = DependencyProperty.Register("AllowsColumnReorder", typeof(Boolean),
                typeof(TreeListView), new UIPropertyMetadata(null));

            // Columns is a dependency property so it can be set or bound from XAML.
            ColumnsProperty = DependencyProperty.Register("Columns", typeof(GridViewColumnCollection),
                typeof(TreeListView), new UIPropertyMetadata(null));

            // Without this override the control would take the TreeView style; it now looks up a
            // style keyed on TreeListView, which must supply the column layout.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeListView"/> class.
        /// </summary>
        public TreeListView()
        {
            // The metadata default is null, so each instance creates its own collection here
            // rather than sharing a single default object across all tree lists.
            this.Columns = new GridViewColumnCollection();
        }

        /// <summary>
        /// Gets or sets the columns for the tree view.
        /// </summary>
        /// <value>The columns.</value>
        public GridViewColumnCollection Columns
        {
            get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
            set
            {
                SetValue(ColumnsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the columns can be reordered.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allows column reorder]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowsColumnReorder
        {
            get { return (Boolean)GetValue(AllowsColumnReorderProperty); }
            set { SetValue(AllowsColumnReorderProperty, value); }
        }
    }
}
