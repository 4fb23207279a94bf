/*
 * Code-behind for a view that shows a device image with optional short and extended descriptions.
 * It registers properties for the image, both description toggles, the image size and two font
 * sizes. Static Get and Set accessors read and write each property on a given dependency object,
 * so the XAML and callers can bind or set them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DeviceReferenceView.xaml
    /// </summary>
    public partial class DeviceReferenceView : UserControl
    {

        /// <summary>
        /// No metadata is given, so the default is null and no image is set until a caller provides
        /// one.
        /// </summary>
        public static readonly DependencyProperty SourceImageProperty =
            DependencyProperty.Register("SourceImage", typeof(BitmapImage), typeof(DeviceReferenceView),  null);

        /// <summary>
        /// Defaults to false, so the extended description stays hidden unless it is enabled.
        /// </summary>
        public static readonly DependencyProperty ShowExtendedDescriptionProperty =
            DependencyProperty.Register("ShowExtendedDescription", typeof(bool), typeof(DeviceReferenceView), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Also defaults to false, so the short description is hidden by default.
        /// </summary>
        public static readonly DependencyProperty ShowDescriptionProperty =
            DependencyProperty.Register("ShowDescription", typeof(bool), typeof(DeviceReferenceView),  new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Each element without its own value gets 100.
        /// </summary>
        public static readonly DependencyProperty ImageSizeProperty =
            DependencyProperty.Register("ImageSize", typeof(double), typeof(DeviceReferenceView), new FrameworkPropertyMetadata((double)100));


        /// <summary>
        /// The first font defaults to 12.
        /// </summary>
        public static readonly DependencyProperty Font1SizeProperty =
            DependencyProperty.Register("Font1Size", typeof(double), typeof(DeviceReferenceView), new FrameworkPropertyMetadata((double)12));

        /// <summary>
        /// The second font defaults to 10, smaller than the first.
        /// </summary>
        public static readonly DependencyProperty Font2SizeProperty =
            DependencyProperty.Register("Font2Size", typeof(double), typeof(DeviceReferenceView), new FrameworkPropertyMetadata((double)10));


        /// <summary>
        /// InitializeComponent loads the XAML layout that these properties feed.
        /// </summary>
        public DeviceReferenceView()
        {
            InitializeComponent();   
        }

        #region Attached Properties

        //SourceImage, ShowExtendedDescription,ShowDescription
        public static BitmapImage GetSourceImage(DependencyObject obj)
        {
            // Returns null when no image has been set, because the registered default is null.
            return (BitmapImage)obj.GetValue(SourceImageProperty);
        }

        public static void SetSourceImage(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(SourceImageProperty, value);
        }

        public static bool GetShowExtendedDescription(DependencyObject obj)
        {
            // Unboxing is safe because the registered default is a bool.
            return (bool)obj.GetValue(ShowExtendedDescriptionProperty);
        }

        public static void SetShowExtendedDescription(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowExtendedDescriptionProperty, value);
        }

        public static bool GetShowDescription(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowDescriptionProperty);
        }

        public static void SetShowDescription(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowDescriptionProperty, value);
        }

        public static double GetImageSize(DependencyObject obj)
        {
            // Returns 100 unless a value has been set on the object.
            return (double)obj.GetValue(ImageSizeProperty);
        }

        public static void SetImageSize(DependencyObject obj, double value)
        {
            obj.SetValue(ImageSizeProperty, value);
        }

        public static double GetFont1Size(DependencyObject obj)
        {
            // Returns 12 unless a value has been set on the object.
            return (double)obj.GetValue(Font1SizeProperty);
        }

        public static void SetFont1Size(DependencyObject obj, double value)
        {
            obj.SetValue(Font1SizeProperty, value);
        }

        public static double GetFont2Size(DependencyObject obj)
        {
            // Returns 10 unless a value has been set on the object.
            return (double)obj.GetValue(Font2SizeProperty);
        }

        public static void SetFont2Size(DependencyObject obj, double value)
        {
            obj.SetValue(Font2SizeProperty, value);
        }

        #endregion Attached Properties
    }

}
