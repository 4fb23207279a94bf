using System;
using System.Globalization;
using System.Windows.Data;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Converters
{
    /// <summary>
    /// Places an item on a canvas by its AlignmentOption from three bound values: its position, its
    /// alignment and its own size. With parameter "Top" it gives Canvas.Top from the y position and
    /// the height: a top row ends the item at the position, a center row centres it and a bottom
    /// row starts it there. Otherwise it gives Canvas.Left from the x position and the width: a
    /// left column starts the item at the position, a center column centres it and a right column
    /// ends it there.
    /// </summary>
    public class AlignmentOffsetConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Too few values or unexpected types (before layout) leave the position as it is.
            if (values.Length < 3 || !(values[0] is int))
                return 0.0;
            if (!(values[1] is AlignmentOption) || !(values[2] is double))
                return (double)(int)values[0];

            var option = (int)(AlignmentOption)values[1];
            var size = (double)values[2];
            if ("Top".Equals(parameter))
                return (int)values[0] - size * (3 - (option >> 4)) / 2;
            return (int)values[0] - size * ((option & 0xF) - 1) / 2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
