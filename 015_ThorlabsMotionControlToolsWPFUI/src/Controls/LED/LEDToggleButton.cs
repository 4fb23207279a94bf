using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.LED
{
    /// <summary>
    /// Creates a simple On/Off LED button styling: by default a button click will turn an LED on with no further clicks having any effect until turned off by another control.
    /// When LEDMode is not ClickToSet, a button click will toggle the state of the LED.
    /// </summary>
    public class LEDToggleButton : Button
    {
        /// <summary>
        /// Creates an instance of an LED switch.
        /// </summary>
        public LEDToggleButton()
        {
            // This duplicates the registered default of 24.0 as a local value, which takes
            // precedence over style setters.
            SetValue(LEDSizeProperty, 24.0);

            SetValue(LEDColourProperty, LEDColours.Undefined);

            // This handler attaches once per instance in the constructor; it toggles or latches
            // IsLEDChecked after the Click event is raised.
            Click += OnClick;
        }

        void OnClick(object sender, RoutedEventArgs e)
        {

            // In ClickToSet mode repeated clicks keep the LED on; only code or a binding can set
            // it false again.
            if (LEDMode == LEDButtonModes.ClickToSet)
            {
                IsLEDChecked = true;
            }
            else
            {
                // In any other mode each click flips the state, which raises the IsLEDChecked
                // callback and refreshes the tooltip.
                IsLEDChecked = !IsLEDChecked;
            }
        }

        /// <summary>
        /// The mode of the control: this defines whether clicking the button only toggles the state of the LED or if the state is applied and never released.
        /// </summary>
        public LEDButtonModes LEDMode
        {
            get
            {
                return (LEDButtonModes)GetValue(LEDModeProperty);
            }
            set
            {
                SetValue(LEDModeProperty, value);
            }
        }

        /// <summary>
        /// Gets the size of the LED image.
        /// </summary>
        public double LEDSize
        {
            get
            {
                return (double)GetValue(LEDSizeProperty);
            }
            set
            {
                SetValue(LEDSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets the colour of the LED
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
        /// Gets the state of the LED to either turned on or off.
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
        /// Gets or sets the side of the button the Led image will be docked.
        /// </summary>
        public Dock DockMode
        {
            get
            {
                return (Dock)GetValue(DockModeProperty);
            }
            set
            {
                SetValue(DockModeProperty, value);
            }
        }

        /// <summary>
        /// The dependency property for setting the LED button behaviour.
        /// </summary>
        public static readonly DependencyProperty LEDModeProperty =
            DependencyProperty.Register("LEDMode", typeof(LEDButtonModes), typeof(LEDToggleButton), new UIPropertyMetadata(LEDButtonModes.ClickToSet, null));

        /// <summary>
        /// The dependency property for the LED size.
        /// </summary>
        public static readonly DependencyProperty LEDSizeProperty =
            DependencyProperty.Register("LEDSize", typeof(double), typeof(LEDToggleButton), new UIPropertyMetadata(24.0, null));

        /// <summary>
        /// The dependency property for setting the LED colour.
        /// </summary>
        public static readonly DependencyProperty LEDColourProperty =
            DependencyProperty.Register("LEDColour", typeof(LEDColours), typeof(LEDToggleButton), new UIPropertyMetadata(LEDColours.Undefined, null));

        /// <summary>
        /// The dependency property for setting the LED state: on / off.
        /// </summary>
        public static readonly DependencyProperty IsLEDCheckedProperty =
            DependencyProperty.Register("IsLEDChecked", typeof(bool), typeof(LEDToggleButton), new UIPropertyMetadata(false, (sender, e) =>
            {
                // LEDColour here has no callback and no image property; the template has to read
                // LEDColour and IsLEDChecked directly.
                var btn = sender as LEDToggleButton;
                if (btn != null)
                {
                    //set the tooltiptext
                    btn.SetValue(LEDTooltipTextPropertyKey, (btn.IsLEDChecked) ? btn.CheckedTooltipText : btn.UncheckedTooltipText);
                }
            }));

        /// <summary>
        /// The dependency property for the tooltip text for LEDs that are on.
        /// </summary>
        public static readonly DependencyProperty CheckedTooltipTextProperty =
            DependencyProperty.Register("CheckedTooltipText", typeof(string), typeof(LEDToggleButton), new UIPropertyMetadata("", (sender, e) =>
            {
                // Setting either tooltip text recomputes the display text from the current state,
                // so the order of setting them does not matter.
                var btn = sender as LEDToggleButton;
                if (btn != null)
                {
                    //set the tooltiptext
                    btn.SetValue(LEDTooltipTextPropertyKey, (btn.IsLEDChecked) ? btn.CheckedTooltipText : btn.UncheckedTooltipText);
                }
            }));

        /// <summary>
        /// The dependency property for the tooltip text for LEDs that are off.
        /// </summary>
        public static readonly DependencyProperty UncheckedTooltipTextProperty =
            DependencyProperty.Register("UncheckedTooltipText", typeof(string), typeof(LEDToggleButton), new UIPropertyMetadata("", (sender, e) =>
            {
                var btn = sender as LEDToggleButton;
                if (btn != null)
                {
                    //set the tooltiptext
                    btn.SetValue(LEDTooltipTextPropertyKey, (btn.IsLEDChecked) ? btn.CheckedTooltipText : btn.UncheckedTooltipText);
                }
            }));

        /// <summary>
        /// A Read Only Property that will display the appropriate tooltiptext for the LED in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey LEDTooltipTextPropertyKey = DependencyProperty.RegisterReadOnly("LEDTooltipText", typeof(string), typeof(LEDToggleButton), null);

        /// <summary>
        /// The dependency property for the LED tooltip.
        /// </summary>
        public static readonly DependencyProperty LEDTooltipTextProperty = LEDTooltipTextPropertyKey.DependencyProperty;

        /// <summary>
        /// The dependency property for getting the LED dock side.
        /// </summary>
        public static readonly DependencyProperty DockModeProperty =
            DependencyProperty.Register("DockMode", typeof(Dock), typeof(LEDToggleButton), new UIPropertyMetadata(Dock.Left, null));
    }
}
