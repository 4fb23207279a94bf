/*
 * Caches device configurations per device reference for the sequencer, loading each one from the
 * device manager on first request and keeping it until it is released. A load that throws
 * DeviceSettingsException returns null and caches nothing, so the next call tries again.
 * ReleaseSettings drops the entry, so the following GetSettings loads a fresh configuration.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public static class DeviceConfigurationManager
    {

        private static readonly Dictionary<DeviceReference, DeviceConfiguration> _deviceConfiguration = new Dictionary<DeviceReference, DeviceConfiguration>();

        public static DeviceConfiguration GetSettings(DeviceReference deviceRef)
        {
            if (!_deviceConfiguration.ContainsKey(deviceRef))
            {
                try
                {
                    _deviceConfiguration[deviceRef] = DeviceManagerCLI.DeviceConfigurationManager.Instance.GetDeviceConfiguration(deviceRef.ToString());
                }
                catch (DeviceSettingsException)
                {
                    return null;
                }
            }
            return _deviceConfiguration[deviceRef];
        }

        public static void ReleaseSettings(DeviceReference deviceRef)
        {
            if (_deviceConfiguration.ContainsKey(deviceRef))
                _deviceConfiguration.Remove(deviceRef);
        }

    }
}
