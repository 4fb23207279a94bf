/*
 * Picks the tab template for a more-bar item by its type, looking up the template as a resource
 * from the container.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views.Support_Classes
{
    public class MoreBarTabDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((container is FrameworkElement element) && (item is MoreBarItemBase))
            {
                // Checked first because extended items are also MoreBarItemBase.
                if (item is ExtMoreItemBase)
                    return element.FindResource("extendedMoreBarTabTemplate") as DataTemplate;

                return element.FindResource("standardMoreBarTabTemplate") as DataTemplate;
            }

            // Anything else gets no template.
            return null;
        }
    }
}
