/*
 * Lets arrow keys move focus along the other axis: the key handlers swap the arrow direction and
 * pass the sender to a shared helper, which moves focus from the selected DataGrid row or from the
 * element itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selnevel.IJ.Common.View.Views
{
    public class DirectionFocusUserControl : UserControl
    {
        public void DirectionFocusVertical(object sender, KeyEventArgs e)
        {
            // Left becomes Up and Right becomes Down; marking the event handled keeps the default
            // arrow handling from also running.
            if (e?.Key == Key.Left)
            {
                e.Handled = true;
                CustomMoveFocus(sender, FocusNavigationDirection.Up);
            }
            else if (e.Key == Key.Right)
            {
                e.Handled = true;
                CustomMoveFocus(sender, FocusNavigationDirection.Down);
            }
        }
        public void DirectionFocusHorizontal(object sender, KeyEventArgs e)
        {
            // Up becomes Left and Down becomes Right, the reverse of the vertical mapping.
            if (e?.Key == Key.Up)
            {
                e.Handled = true;
                CustomMoveFocus(sender, FocusNavigationDirection.Left);
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
                CustomMoveFocus(sender, FocusNavigationDirection.Right);
            }
        }

        private void CustomMoveFocus(
            object sender,
            FocusNavigationDirection focusNavigationDirection)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                // Focus moves from the selected row's container; if SelectedIndex is -1 or that
                // row has no generated container, nothing happens.
                if (dataGrid.ItemContainerGenerator?.ContainerFromIndex(
                        dataGrid.SelectedIndex) is DataGridRow row)
                {
                    row.MoveFocus(new TraversalRequest(focusNavigationDirection));
                }
            }
            else if (sender is FrameworkElement fe)
            {
                fe.MoveFocus(new TraversalRequest(focusNavigationDirection));
            }
        }
    }
}
