/*
 * Device configuration that starts with an unknown device type id of 0.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    public class EditableDeviceConfiguration : DeviceConfigurationBase
    {
        /// <summary>
        /// With 0, ReadConfiguration takes the type from the stored node or the serial number.
        /// </summary>
        public EditableDeviceConfiguration()
            : base(0)
        { }
    }
}
