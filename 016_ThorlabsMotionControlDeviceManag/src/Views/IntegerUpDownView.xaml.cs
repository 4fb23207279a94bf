/*
 * Code-behind for an integer up-down view exposing Title, TitleAlignment and MaxLength as WPF
 * dependency properties. Title and TitleAlignment use static Get/Set helpers that take any
 * DependencyObject, while MaxLength is an instance property. Unlike the decimal and double views,
 * it has no decimal-place or format-string settings.
 */
using System.Windows;
using System.Windows.Controls;


namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for IntegerUpDownView.xaml
    /// </summary>
    public partial class IntegerUpDownView
    {
        // Using a DependencyProperty as the backing store for Title.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Title1Property =
            DependencyProperty.Register("Title", typeof (string), typeof (IntegerUpDownView),
                new UIPropertyMetadata(""));

        public IntegerUpDownView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to HorizontalAlignment.Right.
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty =
        DependencyProperty.Register("TitleAlignment", typeof (HorizontalAlignment), typeof (IntegerUpDownView),
            new UIPropertyMetadata(HorizontalAlignment.Right));

        public static string GetTitle(DependencyObject obj)
        {
            return (string) obj.GetValue(Title1Property);
        }

        /// <summary>
        /// Writes the value under the "Title" registration on whichever object is passed, not only
        /// on this view.
        /// </summary>
        public static void SetTitle(DependencyObject obj, string value)
        {
            obj.SetValue(Title1Property, value);
        }

        public static HorizontalAlignment GetTitleAlignment(DependencyObject obj)
        {
            return (HorizontalAlignment)obj.GetValue(TitleAlignmentProperty);
        }

        public static void SetTitleAlignment(DependencyObject obj, HorizontalAlignment value)
        {
            obj.SetValue(TitleAlignmentProperty, value);
        }

        /// <summary>
        /// Defaults to 0, with no validation, so any int is accepted.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(IntegerUpDownView), new PropertyMetadata(0));

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }
    }
}
