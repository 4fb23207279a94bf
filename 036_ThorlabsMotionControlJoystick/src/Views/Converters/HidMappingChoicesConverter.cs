using System;
using System.Globalization;
using System.Windows.Data;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;

namespace Thorlabs.MotionControl.Joystick.Views.Converters
{
    /// <summary>
    /// Lists the choices for one control's mapping: given its control type, the known targets;
    /// given its control type and target, the actions of that target.
    /// </summary>
    public class HidMappingChoicesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is ControlTypes controlType))
                return null;
            return values.Length == 1
                ? HidActionManager.Instance().GetTargets(controlType)
                : HidActionManager.Instance().GetActions(values[1] as string, controlType);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
