using System;
using System.Runtime.InteropServices;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

using Thorlabs.MotionControl.DeviceManagerCLI;
using DeviceConfiguration = Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using DeviceSettingsManager = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsManager;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// This class provides configuration for a motor through Thorlabs.MotionControl.DeviceManager.
    /// The class supports reading in data settings and applying the settings to the physical device.
    /// </summary>
    public class MotorConfiguration : DeviceConfiguration
    {
        // constructor only to be called by a higher managed motor wrapper class
        protected MotorConfiguration(string serialNo)
        {
            // The configuration is looked up by serial number from the shared manager instance.
            var mgr = Thorlabs.MotionControl.PrivateInternal.Settings.DeviceConfigurationManager.Instance;
            Internal  = mgr.GetDeviceConfiguration( serialNo);
        }

        /// <summary>
        /// Gets a value indicating whether [must use device units].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [must use device units]; otherwise, <c>false</c>.
        /// </value>
        public bool MustUseDeviceUnits
        {
            [return: MarshalAs( UnmanagedType.U1)]
            get
            {
                // Internal2 is null if Internal is not a motor configuration, and reading this
                // property then throws.
                return Internal2.MustUseDeviceUnits;
            }       
        }

        /// <summary>
        /// Internal properties cast as a motor configuration
        /// </summary>
        /// <value>
        /// The internal2.
        /// </value>
        private PrivateInternal.Settings.MotorConfiguration Internal2
        {
            get { return Internal as PrivateInternal.Settings.MotorConfiguration; }
        }

        /// <summary>
        /// Updates the current configuration.
        /// </summary>
        /// <param name="deviceSettingsUseOptionType">Type of the device settings use option.</param>
        /// <param name="mergeMode">The merge mode.</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool UpdateCurrentConfiguration(DeviceSettingsUseOptionType deviceSettingsUseOptionType , MergeMode mergeMode)
        {
            string currentSettingsName = DeviceSettingsManager.Instance.CurrentSettingsName();
            // Returns early with no merge if the requested settings are already current or are not
            // known to the manager.
            if (DeviceSettingsName == currentSettingsName) { return false; }
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(DeviceSettingsName)) { return false;  }

            MotorDeviceSettings currentSettings = GetCurrentDeviceSettings<MotorDeviceSettings>();

            MotorDeviceSettings settingsToUse = GetDeviceSettings<MotorDeviceSettings >() ;

            // If either set of settings cannot be loaded, the merge is skipped silently, but the
            // return value still depends only on the option.
            if (currentSettings != null && settingsToUse != null)
            { currentSettings.Merge(settingsToUse, deviceSettingsUseOptionType, mergeMode); }

            // The result is true only for UseFileSettings, even when no merge took place.
            return deviceSettingsUseOptionType == DeviceSettingsUseOptionType.UseFileSettings ? true : false;
        }
    }
}
