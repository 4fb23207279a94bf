/*
 * Multi-value converter that builds a margin with only its top side set, sized from three bound
 * numbers.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views.Support_Classes
{
    public class MarginBuilderConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than three values, or values of the wrong types, give a zero margin.
            if (values.Length < 3)
                return new Thickness(0, 0, 0, 0);
            if ((!(values[0] is double)) || (!(values[1] is double)) ||
                ((!(values[2] is double)) && (!(values[2] is int))))
                return new Thickness(0, 0, 0, 0);

            // Values are a top, a limit and an offset (double or int); top and offset both lose 1.
            // For example 21, 40, 31 gives top 20 and offset 30, and 30 + 20 exceeds 40, so the
            // offset becomes 20.
            var top = ((double) values[0] - 1);
            var bottomMax = (double) values[1];
            var bottom = ((values[2] is double) ? (double) values[2] : (int) values[2]) - 1;

            // constrain bottom to fit within total height
            if (bottom + top > bottomMax)
                bottom = bottomMax - top;

            // constrain to zero
            if (bottom < 0)
                bottom = 0;

            // The constrained offset, at least 0, becomes the top of the margin.
            return new Thickness(0, bottom, 0, 0);
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
