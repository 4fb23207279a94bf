using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace Thorlabs.MotionControl.GenericMotorUI.Models
{
    /// <summary>
    /// Pictures of actuators by part number, loaded once each: a part's own picture from the
    /// program's Images folder when there is one, else the common actuator picture.
    /// </summary>
    public static class ActuatorImageStore
    {
        private const string DefaultImage = "pack://application:,,,/Thorlabs.MotionControl.GenericMotorUI;component/Images/Actuator.png";

        private static readonly Dictionary<string, BitmapImage> _images = new Dictionary<string, BitmapImage>();

        public static BitmapImage GetActuatorImage(string partNumber)
        {
            var key = partNumber ?? "";
            BitmapImage image;
            if (!_images.TryGetValue(key, out image))
            {
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", key + ".png");
                image = new BitmapImage(new Uri(key.Length > 0 && File.Exists(file) ? file : DefaultImage));
                _images[key] = image;
            }
            return image;
        }
    }
}
