/*
 * Tree item whose expander toggle is moved to the top of its row, and which creates its child
 * containers as the same type so every nested level gets the same alignment.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class TopAlignedTreeViewItem : TreeViewItem
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (Template != null)
            {
                // Only a ToggleButton named Expander in the applied template is changed; without
                // one, the item keeps its templated look.
                var toggleButton = Template.FindName("Expander", this) as ToggleButton;
                if (toggleButton != null)
                {
                    toggleButton.VerticalAlignment = VerticalAlignment.Top;
                }
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TopAlignedTreeViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TopAlignedTreeViewItem();
        }
    }
}
