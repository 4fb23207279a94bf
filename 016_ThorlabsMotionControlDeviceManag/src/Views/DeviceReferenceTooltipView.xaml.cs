/*
 * Code-behind for a tooltip view that registers an ImageSize double property, with default 100,
 * for its XAML. Static accessors read and write that size on any dependency object.
 */
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DeviceReferenceTooltipView.xaml
    /// </summary>
    public partial class DeviceReferenceTooltipView : UserControl
    {
        /// <summary>
        /// An element without its own value gets 100.
        /// </summary>
        public static readonly DependencyProperty ImageSizeProperty =
       DependencyProperty.Register("ImageSize", typeof(double), typeof(DeviceReferenceTooltipView), new FrameworkPropertyMetadata((double)100));

        public DeviceReferenceTooltipView()
        {
            InitializeComponent();
        }
        public static double GetImageSize(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageSizeProperty);
        }

        /// <summary>
        /// The cast in GetImageSize needs a double here.
        /// </summary>
        public static void SetImageSize(DependencyObject obj, double value)
        {
            obj.SetValue(ImageSizeProperty, value);
        }
    }
}
