using System;
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.LED
{
    /// <summary>
    /// LED control that has an presentation of 'on again off' when the IsLEDBlinking property is true.
    /// </summary>
    public class LEDBlink : UserControl
    {
        /// <summary>
        /// Creates an instance of a LED control that is capable of blinking when the IsLEDBlinking property is true.
        /// </summary>
        public LEDBlink()
        {
            // The rethrow keeps the original stack trace, so this block adds no handling of its
            // own.
            try
            {
                // Both images start on the default so that bindings have a valid URI before any
                // colour is set.
                SetValue(DisplayImagePropertyKey, "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_default_64.png");
                SetValue(BlinkingImagePropertyKey, "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_default_64.png");
                // The tooltip starts empty because the metadata defaults of the text properties
                // are empty strings and no callback runs for them until they change.
                SetValue(LEDTooltipTextPropertyKey, "");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets or sets the LED colour.
        /// </summary>
        public LEDColours LEDColour
        {
            get
            {
                return (LEDColours)GetValue(LEDColourProperty);
            }
            set
            {
                SetValue(LEDColourProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the LED to turned on or off.
        /// </summary>
        public bool IsLEDChecked
        {
            get
            {
                return (bool)GetValue(IsLEDCheckedProperty);
            }
            set
            {
                SetValue(IsLEDCheckedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the LED to blink with the present state.
        /// </summary>
        public bool IsLEDBlinking
        {
            get
            {
                return (bool)GetValue(IsLEDBlinkingProperty);
            }
            set
            {
                SetValue(IsLEDBlinkingProperty, value);
            }
        }

        /// <summary>
        /// Gets the image of the LED to display as the standard image.
        /// </summary>
        public string DisplayImage
        {
            get
            {
                return (string)GetValue(DisplayImageProperty);
            }
        }

        /// <summary>
        /// Gets the image of the LED to display as the blinking image.
        /// </summary>
        public string BlinkingImage
        {
            get
            {
                return (string)GetValue(BlinkingImageProperty);
            }
        }

        /// <summary>
        /// Gets or sets the tool tip for when the LED is on / sets the tooltip for the on state.
        /// </summary>
        public string CheckedTooltipText
        {
            get
            {
                return (string)GetValue(CheckedTooltipTextProperty);
            }
            set
            {
                SetValue(CheckedTooltipTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tool tip for when the LED is off / sets the tooltip for the off state.
        /// </summary>
        public string UncheckedTooltipText
        {
            get
            {
                return (string)GetValue(UncheckedTooltipTextProperty);
            }
            set
            {
                SetValue(UncheckedTooltipTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tool tip for when the LED is blinking / sets the tooltip for the blinking state.
        /// </summary>
        public string BlinkingTooltipText
        {
            get
            {
                return (string)GetValue(BlinkingTooltipTextProperty);
            }
            set
            {
                SetValue(BlinkingTooltipTextProperty, value);
            }
        }

        /// <summary>
        /// Gets the tooltip text for the LED.
        /// </summary>
        public string LEDTooltipText
        {
            get
            {
                return (string)GetValue(LEDTooltipTextProperty);
            }
        }

        /// <summary>
        /// The dependency property for setting the LED colour.
        /// </summary>
        public static readonly DependencyProperty LEDColourProperty =
            DependencyProperty.Register("LEDColour", typeof(LEDColours), typeof(LEDBlink), new UIPropertyMetadata(LEDColours.Undefined, (sender, e) =>
            {
                // The colour callback sets only the images. The tooltip depends only on the
                // checked, blinking and text properties.
                var led = sender as LEDBlink;
                if (led != null)
                {
                    //set the image
                    led.SetValue(DisplayImagePropertyKey, (led.IsLEDChecked) ? LEDImages.OnImage(led.LEDColour) : LEDImages.OffImage(led.LEDColour));
                    // The blinking image is the inverse of the current state: checked shows on
                    // then off, unchecked shows off then on.
                    led.SetValue(BlinkingImagePropertyKey, (!led.IsLEDChecked) ? LEDImages.OnImage(led.LEDColour) : LEDImages.OffImage(led.LEDColour));

                }
            }));

        /// <summary>
        /// The dependency property for setting the LED state: on / off.
        /// </summary>
        public static readonly DependencyProperty IsLEDCheckedProperty =
            DependencyProperty.Register("IsLEDChecked", typeof(bool), typeof(LEDBlink), new UIPropertyMetadata(false, (sender, e) =>
            {
                // Changing the state updates both the images and the tooltip, since both depend on
                // IsLEDChecked.
                var led = sender as LEDBlink;
                if (led != null)
                {
                    //set the image
                    led.SetValue(DisplayImagePropertyKey, (led.IsLEDChecked) ? LEDImages.OnImage(led.LEDColour) : LEDImages.OffImage(led.LEDColour));
                    led.SetValue(BlinkingImagePropertyKey, (!led.IsLEDChecked) ? LEDImages.OnImage(led.LEDColour) : LEDImages.OffImage(led.LEDColour));

                    //set the tooltiptext
                    led.SetValue(LEDTooltipTextPropertyKey, led.IsLEDBlinking ? led.BlinkingTooltipText : ((led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText));
                }
            }));

        /// <summary>
        /// The dependency property for setting the LED state: Blinking.  (Blinking because the state swaps from the Checked to the unchecked state.)
        /// </summary>
        public static readonly DependencyProperty IsLEDBlinkingProperty =
            DependencyProperty.Register("IsLEDBlinking", typeof(bool), typeof(LEDBlink), new UIPropertyMetadata(false, (sender, e) =>
            {
                // The images do not depend on IsLEDBlinking; they are recomputed here so they stay
                // in step, and only the tooltip actually changes.
                var led = sender as LEDBlink;
                if (led != null)
                {
                    //set the image
                    led.SetValue(DisplayImagePropertyKey, (led.IsLEDChecked) ? LEDImages.OnImage(led.LEDColour) : LEDImages.OffImage(led.LEDColour));
                    led.SetValue(BlinkingImagePropertyKey, (!led.IsLEDChecked) ? LEDImages.OnImage(led.LEDColour) : LEDImages.OffImage(led.LEDColour));

                    //set the tooltiptext
                    led.SetValue(LEDTooltipTextPropertyKey, led.IsLEDBlinking ? led.BlinkingTooltipText : ((led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText));
                }
            }));

        /// <summary>
        /// A Read Only Property that will set the image of the LED to display as the standard image in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey DisplayImagePropertyKey = DependencyProperty.RegisterReadOnly("DisplayImage", typeof(string), typeof(LEDBlink), null);

        /// <summary>
        /// The dependency property for the standard image of the LED.
        /// </summary>
        public static readonly DependencyProperty DisplayImageProperty = DisplayImagePropertyKey.DependencyProperty;

        /// <summary>
        /// A Read Only Property that will set the image of the LED to display as the blinking image in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey BlinkingImagePropertyKey = DependencyProperty.RegisterReadOnly("BlinkingImage", typeof(string), typeof(LEDBlink), null);

        /// <summary>
        /// The dependency property for the blinking image of the LED.
        /// </summary>
        public static readonly DependencyProperty BlinkingImageProperty = BlinkingImagePropertyKey.DependencyProperty;

        /// <summary>
        /// The dependency property for the tooltip text for LEDs that are on.
        /// </summary>
        public static readonly DependencyProperty CheckedTooltipTextProperty =
            DependencyProperty.Register("CheckedTooltipText", typeof(string), typeof(LEDBlink), new UIPropertyMetadata("", (sender, e) =>
            {
                // Each tooltip text callback reapplies the full precedence of blinking, then
                // checked, then unchecked, so setting texts in any order gives the same result.
                var led = sender as LEDBlink;
                if (led != null)
                {
                    led.SetValue(LEDTooltipTextPropertyKey, led.IsLEDBlinking ? led.BlinkingTooltipText : ((led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText));
                }
            }));

        /// <summary>
        /// The dependency property for the tooltip text for LEDs that are off.
        /// </summary>
        public static readonly DependencyProperty UncheckedTooltipTextProperty =
            DependencyProperty.Register("UncheckedTooltipText", typeof(string), typeof(LEDBlink), new UIPropertyMetadata("", (sender, e) =>
            {
                // The result is the same precedence as the other text callbacks; change all of
                // them together.
                var led = sender as LEDBlink;
                if (led != null)
                {
                    led.SetValue(LEDTooltipTextPropertyKey, led.IsLEDBlinking ? led.BlinkingTooltipText : ((led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText));
                }
            }));

        /// <summary>
        /// The dependency property for the LEDs that are Blinking. (Blinking because the state swaps from on to off, indicated a third state)
        /// </summary>
        public static readonly DependencyProperty BlinkingTooltipTextProperty =
           DependencyProperty.Register("BlinkingTooltipText", typeof(string), typeof(LEDBlink), new UIPropertyMetadata("", (sender, e) =>
           {
               // This text shows only while IsLEDBlinking is true; setting it otherwise leaves the
               // tooltip unchanged.
               var led = sender as LEDBlink;
               if (led != null)
               {
                   led.SetValue(LEDTooltipTextPropertyKey, led.IsLEDBlinking ? led.BlinkingTooltipText : ((led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText));
               }
           }));

        /// <summary>
        /// A Read Only Property that will display the appropriate tooltiptext for the LED in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey LEDTooltipTextPropertyKey = DependencyProperty.RegisterReadOnly("LEDTooltipText", typeof(string), typeof(LEDBlink), null);

        /// <summary>
        /// The dependency property for the LED tooltip.
        /// </summary>
        public static readonly DependencyProperty LEDTooltipTextProperty = LEDTooltipTextPropertyKey.DependencyProperty;
    }
}
