using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.LED
{
    /// <summary>
    /// Storage class that contains the Uris of the on and off images for the LED colours.
    /// </summary>
    public static class LEDImages
    {
        /// <summary>
        /// Static constructor.
        /// </summary>
        static LEDImages()
        {
            // Capacity 6 matches the six colours filled in below; a new LEDColours value needs a
            // larger size and entries in both tables.
            _onImages = new ArrayByEnum<string, LEDColours>(6);
            _offImages = new ArrayByEnum<string, LEDColours>(6);

            // Undefined maps to the same default image for on and off, so an LED with no colour
            // looks the same in either state.
            _onImages[LEDColours.Undefined]     = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_default_64.png";
            _onImages[LEDColours.Red]           = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_RedOn_64.png";
            _onImages[LEDColours.Green]         = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_GreenOn_64.png";
            _onImages[LEDColours.Yellow]        = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_YellowOn_64.png";
            _onImages[LEDColours.Amber]         = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_AmberOn_64.png";
            _onImages[LEDColours.DarkGreen]     = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_DarkGreenOn_64.png";

            _offImages[LEDColours.Undefined]    = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_default_64.png";
            _offImages[LEDColours.Red]          = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_RedOff2_64.png";
            _offImages[LEDColours.Green]        = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_GreenOff2_64.png";
            _offImages[LEDColours.Yellow]       = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_YellowOff2_64.png";
            _offImages[LEDColours.Amber]        = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_AmberOff2_64.png";
            // DarkGreen has its own on image but shares the Green off image.
            _offImages[LEDColours.DarkGreen]    = "pack://application:,,,/Thorlabs.MotionControl.Tools.WPF.UI;component/Images/LED_GreenOff2_64.png";
        }

        /// <summary>
        /// Retrieves the on image for each colour.
        /// </summary>
        /// <param name="colour">The colour of LED for the image.</param>
        /// <returns>The uri for the on image.</returns>
    
        public static string OnImage(LEDColours colour)
        {
            // Any colour not filled in above returns whatever ArrayByEnum holds for that entry.
            return _onImages[colour];
        }


        
        /// <summary>
        /// Retrieves the off image for each colour.
        /// </summary>
        /// <param name="colour">The colour of LED for the image.</param>
        /// <returns>The uri for the off image.</returns>
        public static string OffImage(LEDColours colour)
        {
            return _offImages[colour];
        }

        static readonly ArrayByEnum<string, LEDColours> _onImages;
        static readonly ArrayByEnum<string, LEDColours> _offImages;
    }
}
