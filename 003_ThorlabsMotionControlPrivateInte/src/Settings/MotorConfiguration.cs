using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    public class MotorConfiguration : DeviceConfiguration
    {
        public MotorConfiguration(uint deviceTypeID) : base(deviceTypeID)
        {
            // Device units are required until ReadConfiguration finds a node that allows scaling.
            MustUseDeviceUnits = true; 
        }

        // Implementation to evaluate if a configuration must use device units, or if it is allowed to use real-world unit scaling 
        public bool MustUseDeviceUnits
        {
            get;
            protected set;
        }

        // As DeviceConfiguration
        internal override void ReadConfiguration(DeviceConfigurationNode node, GeneralSettings generalSettings)
        {
            base.ReadConfiguration(node, generalSettings);   // parent implementation

            if (node != null)
            {
                // With a node present, scaling is allowed unless the settings name matches below.
                MustUseDeviceUnits = false;

                // A configuration whose settings name equals the manager's current settings name
                // must use device units.
                if (DeviceSettingsName == DeviceSettingsManager.Instance().CurrentSettingsName()) 
                {
                    MustUseDeviceUnits = true;
                    return;
                }
            }
            else
            {
                // Without a node there is nothing to scale by, so device units stay required.
                MustUseDeviceUnits = true;
            }
        }
    }
}
