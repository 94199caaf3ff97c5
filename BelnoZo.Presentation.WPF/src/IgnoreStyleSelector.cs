/*
 * Picks the container style for each item of a workspace ignore menu, looking it up by key from
 * the resources of the ItemsControl that owns the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelnoZo.Presentation.WPF
{
    public class IgnoreStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item != null)
            {
                ItemsControl g = ItemsControl.ItemsControlFromItemContainer(container);
                if (item is DashboardIgnoreFileViewModel)
                {
                    return g.TryFindResource("ignoreItemContainerStyle") as Style;
                }
                else if (item is IgnoreMenuItem)
                {
                    return g.TryFindResource("ignoreStringContainerStyle") as Style;
                }
            }

            // A null item or any other type, such as the menu's Separator, gets no style.
            return null;
        }
    }
}
