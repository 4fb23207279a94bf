/*
 * Code-behind for a decimal up-down view that exposes its settings as WPF dependency properties
 * for the XAML to bind to. Title and TitleAlignment are read and written through static Get/Set
 * helpers that accept any DependencyObject. MaxLength, MaxDP and FormatString are ordinary
 * instance properties that wrap GetValue and SetValue. No state is kept outside the dependency
 * property system, and no callback or validation runs when a value changes.
 */
using System.Windows;
using System.Windows.Controls;


namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DecimalUpDownView.xaml
    /// </summary>
    public partial class DecimalUpDownView
    {
        // Using a DependencyProperty as the backing store for Title.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Title1Property =
            DependencyProperty.Register("Title", typeof (string), typeof (DecimalUpDownView),
                new UIPropertyMetadata(""));

        public DecimalUpDownView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to HorizontalAlignment.Right when nothing sets it on the element.
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty =
        DependencyProperty.Register("TitleAlignment", typeof (HorizontalAlignment), typeof (DecimalUpDownView),
            new UIPropertyMetadata(HorizontalAlignment.Right));

        /// <summary>
        /// Reads the value registered under the name "Title" from the given object. When nothing
        /// was set, the metadata default makes it return an empty string rather than null.
        /// </summary>
        public static string GetTitle(DependencyObject obj)
        {
            return (string) obj.GetValue(Title1Property);
        }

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
        /// Defaults to 0. No coercion or validation is attached, so a negative value is stored as
        /// given.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(DecimalUpDownView), new PropertyMetadata(0));

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// Nullable with a null default, so an unset decimal-place count can be told apart from an
        /// explicit 0.
        /// </summary>
        public static readonly DependencyProperty MaxDPProperty =
            DependencyProperty.Register("MaxDP", typeof(int?), typeof(DecimalUpDownView), new PropertyMetadata(null));

        public int? MaxDP
        {
            get => (int?)GetValue(MaxDPProperty);
            set => SetValue(MaxDPProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so binding consumers always receive a
        /// string.
        /// </summary>
        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DecimalUpDownView), new PropertyMetadata(string.Empty));
        public string FormatString
        {
            get => (string)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

    }
}
