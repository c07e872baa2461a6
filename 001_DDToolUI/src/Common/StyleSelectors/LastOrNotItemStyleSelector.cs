/*
 * Picks an item container style by position. The last item of the owning ItemsControl gets the
 * lastItemStyle resource and every other item gets notLastItemStyle. The base selection is used
 * when the container has no owner or index, or when no Style resource is found.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Common.StyleSelectors
{
    internal class LastOrNotItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            var index = itemsControl?.ItemContainerGenerator.IndexFromContainer(container);
            if (itemsControl == null || !index.HasValue)
            {
                return base.SelectStyle(item, container);
            }

            // The index is zero-based: with 5 items, the container at index 4 gives row 5, which
            // equals the count, so it is the last item.
            var rowIndex = index + 1;
            var processItemCount = itemsControl.Items.Count;
            if (rowIndex == processItemCount)
            {
                // If the lastItemStyle resource is not a Style, the last item falls through to
                // notLastItemStyle.
                if (itemsControl.FindResource("lastItemStyle") is Style style)
                {
                    return style;
                }
            }

            if (itemsControl.FindResource("notLastItemStyle") is Style notLastStyle)
            {
                return notLastStyle;
            }

            return base.SelectStyle(item, container);
        }
    }
}
