/*
 * Keeps an element selected while keyboard focus is inside it. The attached bool property
 * subscribes to the element's IsKeyboardFocusWithinChanged when set true and unsubscribes when set
 * false. Each time focus enters the element or any descendant, the element's Selector.IsSelected
 * is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Behaviours
{
    public class AutoSelectWhenAnyChildGetsFocus
    {
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached(
            "Enabled",
            typeof(bool),
            typeof(AutoSelectWhenAnyChildGetsFocus),
            new UIPropertyMetadata(
                false,
                Enabled_Changed));

        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// The sender is cast to UIElement, so attaching the property to any other DependencyObject
        /// throws. The handler is static, so removing it matches the delegate that was added.
        /// </summary>
        static void Enabled_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            bool enabled = (bool)e.NewValue;
            var targetUiElement = (UIElement) sender;
            if (enabled)
                targetUiElement.IsKeyboardFocusWithinChanged += TargetUiElement_IsKeyboardFocusWithinChanged;
            else
                targetUiElement.IsKeyboardFocusWithinChanged -= TargetUiElement_IsKeyboardFocusWithinChanged;
        }

        static void TargetUiElement_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = (UIElement)sender;

            // The event fires when focus enters and when it leaves, but only entry changes
            // anything: losing focus never clears the selection.
            if (uiElement.IsKeyboardFocusWithin)
                Selector.SetIsSelected(uiElement, true);
        }
    }
}
