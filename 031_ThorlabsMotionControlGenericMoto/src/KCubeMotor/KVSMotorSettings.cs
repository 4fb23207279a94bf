/*
 * Wraps a native settings collection for a KVS motor device and exposes its physical, DC servo and
 * brushless track-settle sections as wrappers created on each read. Static helpers look up
 * settings through the DeviceSettingsManager singleton or through a device configuration.
 * KVSMotorSettingsFactory forwards both of its GetSettings overloads to those helpers, so the
 * settings framework can build this type. UpdatePhysicalSettings copies twelve physical values
 * from another KVSMotorSettings, and FullPropertyList adds three titled sections to the base
 * listing when the settings are valid.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    /// <summary>
    /// A collection of KVS Motor Cli Settings
    /// </summary>
    public class KVSMotorSettings : KCubeMotorDeviceSettings, IKCubeDCMotorDeviceSettings, IBrushlessTrackSettleSettings
    {
        /// <remarks>
        /// Cast nativeRef to _internal so we don't need to do this every time we reference _internal
        /// </remarks>
        private KVSMotorSettingsCollection _internal = null;

        /// <summary>
        /// Prevent direct construction
        /// </summary>
        protected KVSMotorSettings() : base() { }

        /// <summary>
        /// The base class's internal object is cast to KVSMotorSettingsCollection on the first read
        /// and kept in this class's own field. A failed cast leaves the field null, so it is
        /// retried on every later read and the section getters receive null.
        /// </summary>
        private KVSMotorSettingsCollection InternalRef
        {
            get
            {
                if (_internal == null)
                {
                    _internal = base._internal as KVSMotorSettingsCollection;
                }
                return _internal;
            }
        }

        /// <summary>
        /// Settings named by current application (has no effect)
        /// </summary>
        public static KVSMotorSettings GetNamedSettings(DeviceConfiguration deviceConfiguration)
        {
            // The configuration's settings name is compared with the manager's current settings
            // name. When the two strings are equal, the method returns null instead of a settings
            // object.
            string oldSetting = DeviceSettingsManager.Instance.CurrentSettingsName();
            if (deviceConfiguration.DeviceSettingsName == oldSetting)
            {
                // this is already the current setting
                return null;
            }

            // Otherwise the manager is asked for settings under the configuration's name, serial
            // number and device type ID.
            return DeviceSettingsManager.Instance.GetDeviceSettings<KVSMotorSettings>(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Get the current settings for a particular device
        /// </summary>
        /// <returns>A reference to the current KVSMotorSettings</returns>
        public static KVSMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Lookup goes straight to the manager using the name, serial number and type ID given
            // by the caller, without consulting a device configuration.
            return DeviceSettingsManager.Instance.GetDeviceSettings<KVSMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Get the current settings 
        /// </summary>
        /// <returns>A reference to the current KVSMotorSettings</returns>
        public static KVSMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Resolves the current settings through the configuration object itself rather than
            // through the manager singleton.
            return deviceConfiguration.GetCurrentDeviceSettings<KVSMotorSettings>();
        }

        /// <summary>
        /// Get the Thorlabs Motor Physical Settings
        /// </summary>
        public virtual ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical
        {
            // A new ThorlabsMotorPhysicalSettings wrapper is built around the collection's
            // physical section on every read. DCServo and BrushlessTrackSettle follow the same
            // pattern.
            get { return new ThorlabsMotorPhysicalSettings(InternalRef.ThorlabsMotorPhysical()); }
        }

        /// <summary>
        /// Get the DC Servo Settings
        /// </summary>
        public virtual DCServoSettings DCServo
        {
            get { return new DCServoSettings(InternalRef.DCServo()); }
        }

        /// <summary>
        /// Get the Brushless Track Settle settings
        /// </summary>
        public virtual BrushlessTrackSettleSettings BrushlessTrackSettle
        {
            get { return new BrushlessTrackSettleSettings(InternalRef.BrushlessTrackSettle()); }
        }

        /// <summary>
        /// Update and Overwrite Physical Settings parameters
        /// </summary>
        /// <param name="source">source</param>
        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            // A null source, or a source of any other settings class, makes the cast give null.
            // The method then does nothing.
            var castSource = source as KVSMotorSettings;
            if (castSource != null)
            {
                {
                    // The twelve values are copied one at a time in this order, each through new
                    // wrappers on both sides. If a getter or setter throws partway, the values
                    // already copied stay updated.
                    var value = castSource.ThorlabsMotorPhysical.GearboxRatio;
                    this.ThorlabsMotorPhysical.GearboxRatio = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.Pitch;
                    this.ThorlabsMotorPhysical.Pitch = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.StepsPerRev;
                    this.ThorlabsMotorPhysical.StepsPerRev = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.TravelMode;
                    this.ThorlabsMotorPhysical.TravelMode = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.DirSense;
                    this.ThorlabsMotorPhysical.DirSense = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.MaxPosUnit;
                    this.ThorlabsMotorPhysical.MaxPosUnit = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.MinPosUnit;
                    this.ThorlabsMotorPhysical.MinPosUnit = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.MaxVelUnit;
                    this.ThorlabsMotorPhysical.MaxVelUnit = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.MaxAccnUnit;
                    this.ThorlabsMotorPhysical.MaxAccnUnit = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.MaxContinuousVelUnit;
                    this.ThorlabsMotorPhysical.MaxContinuousVelUnit = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.RestrictedContinuousVel;
                    this.ThorlabsMotorPhysical.RestrictedContinuousVel = value;
                }

                {
                    var value = castSource.ThorlabsMotorPhysical.MMToRealFactor;
                    this.ThorlabsMotorPhysical.MMToRealFactor = value;
                }
            }
        }

        /// <summary>
        /// Get Full Property List for settings
        /// </summary>
        /// <returns>A list of Property Names and Values as DeviceSettingsSectionItems</returns>
        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            // The KVS sections are appended after the base sections, never before them.
            List<DeviceSettingsSectionItems> details = base.FullPropertyList();

            // Invalid settings return the base list without any KVS sections.
            if (IsSettingsValid)
            {
                // The three titles here are what identify the KVS sections in the listing.
                details.Add(new DeviceSettingsSectionItems(
                    "KVS Motor Settings",
                    ThorlabsMotorPhysical.PropertyList(),
                    ThorlabsMotorPhysical.UseType));

                details.Add(new DeviceSettingsSectionItems(
                    "KVS Servo Settings",
                    DCServo.PropertyList(),
                    DCServo.UseType));

                details.Add(new DeviceSettingsSectionItems(
                    "KVS Track Settle Settings",
                    BrushlessTrackSettle.PropertyList(),
                    BrushlessTrackSettle.UseType));
            }

            return details;
        }
    }

    /// <summary>
    /// The factory class to build KVSMotorSettings
    /// </summary>
    public class KVSMotorSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both overloads delegate to the matching static GetSettings and return the result as
        /// DeviceSettings, including any null it yields.
        /// </summary>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return KVSMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return KVSMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
