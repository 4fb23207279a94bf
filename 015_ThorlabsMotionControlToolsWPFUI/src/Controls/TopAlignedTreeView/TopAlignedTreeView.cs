/*
 * A TreeView whose top-level item containers are all TopAlignedTreeViewItem: an item already of
 * that type serves as its own container, and any other item gets a new one.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Tools.WPF.UI.Controls.TopAlignedTreeView;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.TopAlignedTreeView
{
    public class TopAlignedTreeView : TreeView
    {
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TopAlignedTreeViewItem;
        }

        /// <summary>
        /// WPF calls this only for items that the check above rejected.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TopAlignedTreeViewItem();
        }
    }
}
