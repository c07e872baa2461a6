/*
 * Gives item containers alternating styles from their zero-based index in the owning ItemsControl.
 * It falls back to the base selection when there is no owner, no index or no matching Style
 * resource.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Common.StyleSelectors
{
    internal class StripesItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            var index = itemsControl?.ItemContainerGenerator.IndexFromContainer(container);
            if (itemsControl == null || !index.HasValue)
            {
                return base.SelectStyle(item, container);
            }
            // The first item, at index 0, counts as even and gets evenRowStyle; index 3 gets
            // oddRowStyle.
            if (index % 2 == 0)
            {
                if (itemsControl.FindResource("evenRowStyle") is Style evenColumnStyle)
                {
                    return evenColumnStyle;
                }
            }
            else
            {
                if (itemsControl.FindResource("oddRowStyle") is Style oddColumnStyle)
                {
                    return oddColumnStyle;
                }
            }
            return base.SelectStyle(item, container);
        }
    }
}
