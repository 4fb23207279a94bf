/*
 * Makes a button's pressed state bindable: a new IsPressed dependency property, two-way by
 * default, shadows the inherited read-only one and is kept in step with it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.ToggleSplitButton
{
    public class BindableButton : Button
    {
        // Declare a custom dependency property
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register(
            nameof(IsPressed), 
            typeof(Boolean), 
            typeof(BindableButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        // CLR property wrapper
        public bool IsPressed
        {
            get { return (Boolean)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            // Each change of the inherited press state is copied into the new property, so a
            // binding on IsPressed sees every press and release.
            this.IsPressed = (Boolean)e.NewValue;
        }

    }

}
