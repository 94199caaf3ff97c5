/*
 * ListBox whose items are drawn as check boxes, where checking an item selects it. After every
 * selection change, the checked items are copied as strings into a bindable SelectedItems property
 * for the view model to read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// List of check boxes (written for the build from RemoveGuests and ReinvitePendingGuests, its callers: the
    /// tree has none). The checked items go to SelectedItems, which binds two-way.
    /// </summary>
    public class CheckBoxList : ListBox
    {
        /// <summary>
        /// The new keyword hides ListBox.SelectedItems, which is read-only and cannot be bound,
        /// with a dependency property that binds two-way by default.
        /// </summary>
        public static new readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems",
            typeof(IList), typeof(CheckBoxList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public CheckBoxList()
        {
            // Multiple mode lets each click toggle one item without clearing the others.
            SelectionMode = SelectionMode.Multiple;
            var fefCheckBox = new FrameworkElementFactory(typeof(CheckBox));
            // A Binding with no path makes the check box's content the item itself.
            fefCheckBox.SetBinding(ContentControl.ContentProperty, new Binding());
            // IsChecked follows the IsSelected of the enclosing ListBoxItem in both directions, so
            // checking a box and selecting a row are the same action.
            fefCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1),
                Mode = BindingMode.TwoWay
            });
            ItemTemplate = new DataTemplate { VisualTree = fefCheckBox };
        }

        public new IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Builds a new list of strings each time, in the order base.SelectedItems gives, with
        /// ToString of each item and null for a null item. SetCurrentValue writes that list without
        /// replacing the two-way binding on the property.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var lstChecked = new List<string>();
            foreach (object objItem in base.SelectedItems)
                lstChecked.Add(objItem?.ToString());
            SetCurrentValue(SelectedItemsProperty, lstChecked);
        }
    }
}
