/*
 * Defines a Label that carries text to show before and after its content, exposed as the PreLabel
 * and PostLabel dependency properties.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.CustomLabel
{
    using System.Windows;
    using System.Windows.Controls;

    public class CustomLabel : Label
    {
        /// <summary>
        /// Registers both properties with empty-string defaults. It also overrides the default
        /// style key so that WPF looks up a theme style keyed by the CustomLabel type instead of
        /// the Label style.
        /// </summary>
        static CustomLabel()
        {
            PreLabelProperty = DependencyProperty.Register("PreLabel", typeof(string), typeof(CustomLabel), new UIPropertyMetadata(""));
            PostLabelProperty = DependencyProperty.Register("PostLabel", typeof(string), typeof(CustomLabel), new UIPropertyMetadata(""));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomLabel), new FrameworkPropertyMetadata(typeof(CustomLabel)));
        }

        /// <summary>
        /// Assigned only in the static constructor, which runs before any instance is created or
        /// any static member is used.
        /// </summary>
        public static readonly DependencyProperty PreLabelProperty;
        public static readonly DependencyProperty PostLabelProperty;

        public string PreLabel
        {
            get
            {
                return (string)GetValue(PreLabelProperty);
            }

            set
            {
                SetValue(PreLabelProperty, value);
            }
        }

        public string PostLabel
        {
            get
            {
                return (string)GetValue(PostLabelProperty);
            }

            set
            {
                SetValue(PostLabelProperty, value);
            }
        }
    }
}
