/*
 * Declares group box controls that hold header image, tooltip and state settings as dependency
 * properties for templates and bindings to read. CustomGroupBox adds a header image path and a
 * flag for showing it. StateGroupBox extends it with separate active and inactive images and
 * tooltips, an IsActive state and a CanEdit flag. Nothing in these classes chooses between the
 * active and inactive values; the properties only store them.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.CustomGroupBox
{
    using System.Windows;
    using System.Windows.Controls;

    public class CustomGroupBox : GroupBox
    {
        /// <summary>
        /// The registered names must match the wrapper property names for XAML and bindings to
        /// resolve them. HeaderImage defaults to null and ShowHeaderImage to true.
        /// </summary>
        public static readonly DependencyProperty HeaderImageProperty = DependencyProperty.Register("HeaderImage", typeof(string), typeof(CustomGroupBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ShowHeaderImageProperty = DependencyProperty.Register("ShowHeaderImage", typeof(bool), typeof(CustomGroupBox), new UIPropertyMetadata(true));

        /// <summary>
        /// Bindings, styles and XAML set the value through SetValue directly, so logic added to
        /// these wrappers would not run in those cases.
        /// </summary>
        public string HeaderImage
        {
            get
            {
                return (string)this.GetValue(HeaderImageProperty);
            }

            set
            {
                this.SetValue(HeaderImageProperty, value);
            }
        }

        public bool ShowHeaderImage
        {
            get
            {
                return (bool)this.GetValue(ShowHeaderImageProperty);
            }

            set
            {
                this.SetValue(ShowHeaderImageProperty, value);
            }
        }
    }

    /// <summary>
    /// Inherits HeaderImage and ShowHeaderImage, so a StateGroupBox carries a plain header image as
    /// well as the active and inactive ones.
    /// </summary>
    public class StateGroupBox :  CustomGroupBox
    {
        public static readonly DependencyProperty ActiveHeaderImageProperty = DependencyProperty.Register("ActiveHeaderImage", typeof(string), typeof(StateGroupBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty InactiveHeaderImageProperty = DependencyProperty.Register("InactiveHeaderImage", typeof(string), typeof(StateGroupBox), new UIPropertyMetadata(null));
        /// <summary>
        /// IsActive and CanEdit both default to false, and the images and tooltips default to null.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(StateGroupBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ActiveHeaderTooltipProperty = DependencyProperty.Register("ActiveHeaderTooltip", typeof(string), typeof(StateGroupBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty InactiveHeaderTooltipProperty = DependencyProperty.Register("InactiveHeaderTooltip", typeof(string), typeof(StateGroupBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register("CanEdit", typeof(bool), typeof(StateGroupBox), new UIPropertyMetadata(false));

        public string ActiveHeaderImage
        {
            get
            {
                return (string)this.GetValue(ActiveHeaderImageProperty);
            }

            set
            {
                this.SetValue(ActiveHeaderImageProperty, value);
            }
        }
        public string InactiveHeaderImage
        {
            get
            {
                return (string)this.GetValue(InactiveHeaderImageProperty);
            }

            set
            {
                this.SetValue(InactiveHeaderImageProperty, value);
            }
        }
        /// <summary>
        /// Registered without a change callback, so setting IsActive runs no code in this class;
        /// any visual response has to come from bindings or triggers that read it.
        /// </summary>
        public bool IsActive 
        { 
            get
            {
                return (bool)this.GetValue(IsActiveProperty);
            }

            set
            {
                this.SetValue(IsActiveProperty, value);
            }
        }
        public string ActiveHeaderTooltip
        {
            get
            {
                return (string)this.GetValue(ActiveHeaderTooltipProperty);
            }

            set
            {
                this.SetValue(ActiveHeaderTooltipProperty, value);
            }
        }
        public string InactiveHeaderTooltip
        {
            get
            {
                return (string)this.GetValue(InactiveHeaderTooltipProperty);
            }

            set
            {
                this.SetValue(InactiveHeaderTooltipProperty, value);
            }
        }
        public bool CanEdit
        {
            get
            {
                return (bool)this.GetValue(CanEditProperty);
            }

            set
            {
                this.SetValue(CanEditProperty, value);
            }
        }
        
    }
}
