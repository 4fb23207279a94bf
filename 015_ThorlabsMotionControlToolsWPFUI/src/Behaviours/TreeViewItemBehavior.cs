/*
 * Adds an attachable true/false property to TreeViewItem that scrolls the item into view when it
 * is selected. Setting the property to true subscribes a handler to the item's Selected event, and
 * setting it to false unsubscribes it. Whenever the value changes, an item that is already
 * expanded is also brought into view straight away. The handler ignores Selected events that
 * bubbled up from descendant items.
 */
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Behaviours
{
    //adapted from http://stackoverflow.com/questions/6957509/wpf-treeview-bringintoview
    public static class TreeViewItemBehavior
    {
        #region IsBroughtIntoViewWhenSelected

        /// <summary>
        /// The default is false, so no handler is attached until true is set. WPF calls the change
        /// callback only when the value actually differs, so setting true again does not subscribe
        /// a second time.
        /// </summary>
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty =
            DependencyProperty.RegisterAttached("IsBroughtIntoViewWhenSelected",
                                                typeof(bool),
                                                typeof(TreeViewItemBehavior),
                                                new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        public static bool GetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        public static void SetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }

        public static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = depObj as TreeViewItem;
            if (item == null)
            {
                return;
            }

            if (item.IsExpanded == true)
            {
                item.BringIntoView();
            }

            // The type check protects the unbox below. Removing a handler that was never added has
            // no effect.
            if (e.NewValue is bool == true)
            {
                if ((bool)e.NewValue == true)
                {
                    item.Selected += OnTreeViewItemSelected;
                }
                else
                {
                    item.Selected -= OnTreeViewItemSelected;
                }
            }
        }

        private static void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            if (sender != e.OriginalSource)
            {
                return;
            }
            // Only react to the Selected event raised by the TreeViewItem whose IsSelected property was modified.  Ignore all ancestors who are merely reporting that a descendant's Selected fired.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                item.BringIntoView();
            }
        }

        #endregion
    }
}
