using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.LED
{
    /// <summary>
    /// Led user control.
    /// </summary>
    public class LED : UserControl
    {
        /// <summary>
        /// Creates an instance of an LED control
        /// </summary>
        public LED()
        {
            // Only the image is set here; LEDColour and IsLEDChecked keep their defaults, so no
            // callback runs until one of them changes.
            SetValue(DisplayImagePropertyKey, "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_default_64.png");
            SetValue(LEDTooltipTextPropertyKey, "");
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
        /// Virtual property that derived classes get to alter behaviour of the on colour image on LED colour change.
        /// </summary>
        protected virtual string OnColour { get { return LEDImages.OnImage(LEDColour); } }

        /// <summary>
        /// Virtual property that derived classes get to alter behaviour of the off colour image on LED colour change.        
        /// </summary>
        protected virtual string OffColour { get { return LEDImages.OffImage(LEDColour); } }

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
        /// Gets the image of the LED to display in the UI.
        /// </summary>
        public string DisplayImage
        {
            get
            {
                return (string)GetValue(DisplayImageProperty);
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
            DependencyProperty.Register("LEDColour", typeof(LEDColours), typeof(LED), new UIPropertyMetadata(LEDColours.Undefined, (sender, e) =>
            {
                // This uses the virtual OnColour and OffColour, so LED2State's off colour is
                // respected when the main colour changes.
                var led = sender as LED;
                //set the image
                led?.SetValue(DisplayImagePropertyKey, (led.IsLEDChecked) ? led.OnColour : led.OffColour);
            }));

        /// <summary>
        /// The dependency property for setting the LED state: on / off.
        /// </summary>
        public static readonly DependencyProperty IsLEDCheckedProperty =
            DependencyProperty.Register("IsLEDChecked", typeof(bool), typeof(LED), new UIPropertyMetadata(false, (sender, e) =>
            {
                var led = sender as LED;

                //set the image
                led?.SetValue(DisplayImagePropertyKey, (led.IsLEDChecked) ? led.OnColour : led.OffColour);
                
                //set the tooltiptext
                led?.SetValue(LEDTooltipTextPropertyKey, (led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText);
            }));

        /// <summary>
        /// A Read Only Property that will set the image of the LED to display in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey DisplayImagePropertyKey = DependencyProperty.RegisterReadOnly("DisplayImage", typeof(string), typeof(LED), null);

        /// <summary>
        /// The dependency property for the displayed image of the LED.
        /// </summary>
        public static readonly DependencyProperty DisplayImageProperty = DisplayImagePropertyKey.DependencyProperty;

        /// <summary>
        /// The dependency property for the tooltip text for LEDs that are on.
        /// </summary>
        public static readonly DependencyProperty CheckedTooltipTextProperty =
            DependencyProperty.Register("CheckedTooltipText", typeof(string), typeof(LED), new UIPropertyMetadata("", (sender, e) =>
            {
                var led = sender as LED;
                // The state decides which text shows, so setting the off-state text while the LED
                // is on updates nothing visible.
                led?.SetValue(LEDTooltipTextPropertyKey, (led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText);
            }));

        /// <summary>
        /// The dependency property for the tooltip text for LEDs that are off.
        /// </summary>
        public static readonly DependencyProperty UncheckedTooltipTextProperty =
            DependencyProperty.Register("UncheckedTooltipText", typeof(string), typeof(LED), new UIPropertyMetadata("", (sender, e) =>
            {
                var led = sender as LED;
                led?.SetValue(LEDTooltipTextPropertyKey, (led.IsLEDChecked) ? led.CheckedTooltipText : led.UncheckedTooltipText);
            }));

        /// <summary>
        /// A Read Only Property that will display the appropriate tooltiptext for the LED in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey LEDTooltipTextPropertyKey = DependencyProperty.RegisterReadOnly("LEDTooltipText", typeof(string), typeof(LED), null);

        /// <summary>
        /// The dependency property for the LED tooltip.
        /// </summary>
        public static readonly DependencyProperty LEDTooltipTextProperty = LEDTooltipTextPropertyKey.DependencyProperty;
    }

    /// <summary>
    /// Led user control for two states - ON state is drawn in LEDColour color, OFF in LEDOffColour color.
    /// </summary>
    public class LED2State : LED
    {
        /// <summary>
        /// Gets or sets the LED 'Off' colour.
        /// </summary>
        public LEDColours LEDOffColour
        {
            get
            {
                return (LEDColours)GetValue(LEDOffColourProperty);
            }

            set
            {
                SetValue(LEDOffColourProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for setting the LED 'Off' colour.
        /// </summary>
        public static readonly DependencyProperty LEDOffColourProperty =
            DependencyProperty.Register("LEDOffColour", typeof(LEDColours), typeof(LED2State), new UIPropertyMetadata(LEDColours.Undefined, (sender, e) =>
            {
                // Changing the off colour only redraws the image; the callback does not touch the
                // tooltip.
                var led = sender as LED2State;
                //set the image
                led?.SetValue(DisplayImagePropertyKey, (led.IsLEDChecked) ? led.OnColour : led.OffColour);
            }));

        /// <summary>
        /// Image URL for off state property.
        /// </summary>
        /// <see cref="LED2State.LEDOffColour"/>
        protected override string OffColour { get { return (LEDOffColour != LEDColours.Undefined) ?
                    LEDImages.OnImage(LEDOffColour) : base.OffColour; } }
    }
}
