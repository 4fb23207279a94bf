/*
 * Picks the content template for a more-bar item by its type, looking up the template as a
 * resource from the container.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views.Support_Classes
{
    public class MoreBarContentDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((container is FrameworkElement element) && (item is MoreBarItemBase))
            {
                // Checked first because extended items are also MoreBarItemBase.
                if (item is ExtMoreItemBase)
                    return element.FindResource("extendedMoreBarContentTemplate") as DataTemplate;

                return element.FindResource("standardMoreBarContentTemplate") as DataTemplate;
            }

            // Non-items, or containers that are not framework elements, get no template.
            return null;
        }
    }
}
