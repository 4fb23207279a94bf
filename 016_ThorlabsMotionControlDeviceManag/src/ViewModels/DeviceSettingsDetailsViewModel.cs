/*
 * Wraps one DeviceSettingsDetails entry for list binding, exposing its ActuatorName both as
 * DisplayName and as ToString text, so lists show that name and name lookups compare against it.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class DeviceSettingsDetailsViewModel :  ObservableObject
    {
        protected DeviceSettingsDetails _details;

        public DeviceSettingsDetailsViewModel(DeviceSettingsDetails details)
        {
            _details = details;
        }

        public string DisplayName
        {
            get
            {
                return _details.ActuatorName;
            }
        }

        public override string ToString()
        {
            return _details.ActuatorName;
        }
    }
}
