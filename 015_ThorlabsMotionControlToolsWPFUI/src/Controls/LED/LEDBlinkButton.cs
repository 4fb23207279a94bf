using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.LED
{
    /// <summary>
    /// Button with an LED that has a standard and a blinking image.
    /// </summary>
    public class LEDBlinkButton : Button
    {
        /// <summary>
        /// Creates an instance of a LED control
        /// </summary>
        public LEDBlinkButton()
        {
            // The registered default is already 24.0, so this local value only pins the size on
            // the instance; it outranks any style setter for LEDSize.
            SetValue(LEDSizeProperty, 24.0);

            // Setting Undefined here matches the metadata default, so no change callback fires and
            // the images stay as set below.
            SetValue(LEDColourProperty, LEDColours.Undefined);

            // Read-only image properties have no default, so both start on the default image until
            // LEDColour or NormallyOn changes.
            SetValue(DisplayStandardImagePropertyKey, "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_default_64.png");
            SetValue(DisplayBlinkingImagePropertyKey, "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_default_64.png");
            // The registered default is false, so this set to true is a real change; it fires the
            // NormallyOn callback and recomputes both images from the colour held now.
            SetValue(NormallyOnProperty, true);
        }

        /// <summary>
        /// Gets the size in pixels of the LED image.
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
        /// Gets the orientation of the LED image relative to the text: vertical(above) or horizontal(left)
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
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
        /// Gets the LED's normal state: normally on or normally off.
        /// </summary>
        public bool NormallyOn
        {
            get
            {
                return (bool)GetValue(NormallyOnProperty);
            }
            set
            {
                SetValue(NormallyOnProperty, value);
            }
        }

        /// <summary>
        /// Gets the image of the LED to display as the standard image.
        /// </summary>
        public string DisplayStandardImage
        {
            get
            {
                return (string)GetValue(DisplayStandardImageProperty);
            }
        }

        /// <summary>
        /// Gets the image of the LED to display as the blinking image.
        /// </summary>
        public string DisplayBlinkingImage
        {
            get
            {
                return (string)GetValue(DisplayBlinkingImageProperty);
            }
        }

        /// <summary>
        /// The dependency property for the LED size.
        /// </summary>
        public static readonly DependencyProperty LEDSizeProperty =
            DependencyProperty.Register("LEDSize", typeof(double), typeof(LEDBlinkButton), new UIPropertyMetadata(24.0, null));

        /// <summary>
        /// The dependency property for the LED's text to image alignment.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LEDBlinkButton), new UIPropertyMetadata(Orientation.Vertical));

        /// <summary>
        /// The dependency property for setting the LED colour.
        /// </summary>
        public static readonly DependencyProperty LEDColourProperty =
            DependencyProperty.Register("LEDColour", typeof(LEDColours), typeof(LEDBlinkButton), new UIPropertyMetadata(LEDColours.Undefined, (sender, e) =>
            {
                // The standard and blinking images are always opposite states of one colour; the
                // blink animation in the template alternates between them.
                var btn = sender as LEDBlinkButton;
                if (btn != null)
                {
                    //set the image
                    btn.SetValue(DisplayStandardImagePropertyKey, (btn.NormallyOn) ? LEDImages.OnImage(btn.LEDColour) : LEDImages.OffImage(btn.LEDColour));
                    btn.SetValue(DisplayBlinkingImagePropertyKey, (btn.NormallyOn) ? LEDImages.OffImage(btn.LEDColour) : LEDImages.OnImage(btn.LEDColour));
                }
            }));

        /// <summary>
        /// The dependency property for setting the LED's normal state: normally on or normally off.
        /// </summary>
        public static readonly DependencyProperty NormallyOnProperty =
            DependencyProperty.Register("NormallyOn", typeof(bool), typeof(LEDBlinkButton), new UIPropertyMetadata(false, (sender, e) =>
            {
                // This is the same image logic as the LEDColour callback; the two must stay in
                // step, or the images will differ depending on which property changed last.
                var btn = sender as LEDBlinkButton;
                if (btn != null)
                {
                    //set the image
                    btn.SetValue(DisplayStandardImagePropertyKey, (btn.NormallyOn) ? LEDImages.OnImage(btn.LEDColour) : LEDImages.OffImage(btn.LEDColour));
                    btn.SetValue(DisplayBlinkingImagePropertyKey, (btn.NormallyOn) ? LEDImages.OffImage(btn.LEDColour) : LEDImages.OnImage(btn.LEDColour));
                }
            }));

        /// <summary>
        /// A Read Only Property that will set the image of the LED to display as the standard image in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey DisplayStandardImagePropertyKey = DependencyProperty.RegisterReadOnly("DisplayStandardImage", typeof(string), typeof(LEDBlinkButton), null);

        /// <summary>
        /// The dependency property for the standard image of the LED.
        /// </summary>
        public static readonly DependencyProperty DisplayStandardImageProperty = DisplayStandardImagePropertyKey.DependencyProperty;

        /// <summary>
        /// A Read Only Property that will set the image of the LED to display as the blinking image in the UI.
        /// </summary>
        internal static readonly DependencyPropertyKey DisplayBlinkingImagePropertyKey = DependencyProperty.RegisterReadOnly("DisplayBlinkingImage", typeof(string), typeof(LEDBlinkButton), null);

        /// <summary>
        /// The dependency property for the blinking image of the LED.
        /// </summary>
        public static readonly DependencyProperty DisplayBlinkingImageProperty = DisplayBlinkingImagePropertyKey.DependencyProperty;
    }
}
