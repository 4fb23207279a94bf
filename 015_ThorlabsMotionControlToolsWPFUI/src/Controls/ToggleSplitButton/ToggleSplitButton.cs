/*
 * A drop-down button whose template also holds a separate action button, looked up by the
 * PART_ActionButton name. The static constructor keys the default style on this type, so the
 * template comes from a style that should define that part. After the base class applies the
 * template, OnApplyTemplate puts the action button into the inherited Button member.
 * IsActionButtonPressed is a bool dependency property, false by default, whose changes reach a
 * virtual hook that does nothing here and is meant for subclasses to override.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.ToggleSplitButton
{
    [TemplatePart(Name = PART_ActionButton, Type = typeof(Button))]
    public class ToggleSplitButton : DropDownButton
    {
        #region Template Parts
        private const string PART_ActionButton = "PART_ActionButton";
        #endregion

        #region IsActionButtonPressed
        /// <summary>
        /// Register the IsActionButtonPressed dependency property
        /// </summary>
        public static readonly DependencyProperty IsActionButtonPressedProperty =
          DependencyProperty.Register(
            "IsActionButtonPressed",
            typeof(bool),
            typeof(ToggleSplitButton),
            new UIPropertyMetadata(false, OnIsActionButtonPressedChanged));

        /// <summary>
        /// Gets or sets the IsActionButtonPressed property.  
        /// </summary>
        public bool IsActionButtonPressed
        {
            get { return (bool)GetValue(IsActionButtonPressedProperty); }
            set { SetValue(IsActionButtonPressedProperty, value); }
        }

        /// <summary>
        /// Adds handling code when the dependency property has changed.
        /// </summary>
        private static void OnIsActionButtonPressedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The static callback passes the old and new values on to the virtual instance hook;
            // the type check skips any object that isn't a ToggleSplitButton.
            ToggleSplitButton toggleSplitButton = o as ToggleSplitButton;
            if (toggleSplitButton != null)
            {
                toggleSplitButton.OnIsActionButtonPressedChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }

        /// <summary>
        /// Called when IsActionButtonPressed changes.
        /// </summary>
        protected virtual void OnIsActionButtonPressedChanged(bool oldValue, bool newValue)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Defines the StyleKey to load for generic.xaml
        /// </summary>
        static ToggleSplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleSplitButton), new FrameworkPropertyMetadata(typeof(ToggleSplitButton)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Runs after the base call, so it replaces whatever that call stored in Button; a
            // missing part, or one that isn't a Button, leaves Button null.
            Button = GetTemplateChild(PART_ActionButton) as Button;
        }
        #endregion
    }
}
