/*
 * Wraps a native settings collection for a voice coil KCube motor and exposes its physical, DC
 * servo and scan sections as wrappers built fresh on each read. Static helpers fetch settings from
 * the DeviceSettingsManager singleton or from a device configuration, and
 * VoiceCoilMotorSettingsFactory routes both of its GetSettings overloads to them.
 * UpdatePhysicalSettings copies twelve physical values from another VoiceCoilMotorSettings.
 * FullPropertyList appends three titled sections to the base listing only while the settings are
 * valid.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    /// <summary>
    /// A collection of Voice Coil Motor Cli Settings
    /// </summary>
    public class VoiceCoilMotorSettings : KCubeMotorDeviceSettings, IKCubeDCMotorDeviceSettings
    {
        /// <remarks>
        /// Cast nativeRef to _internal so we don't need to do this every time we reference _internal
        /// </remarks>
        private VoiceCoilMotorSettingsCollection _internal = null;

        /// <summary>
        /// Prevent direct construction
        /// </summary>
        protected VoiceCoilMotorSettings() : base() { }

        /// <summary>
        /// The first read casts the base class's internal object to
        /// VoiceCoilMotorSettingsCollection and stores it in this class's field. If the object is
        /// of another type, the field stays null, the cast repeats on each read, and the section
        /// properties receive null.
        /// </summary>
        private VoiceCoilMotorSettingsCollection InternalRef
        {
            get
            {
                if (_internal == null)
                {
                    _internal = base._internal as VoiceCoilMotorSettingsCollection;
                }
                return _internal;
            }
        }

        /// <summary>
        /// Settings named by current application (has no effect)
        /// </summary>
        public static VoiceCoilMotorSettings GetNamedSettings(DeviceConfiguration deviceConfiguration)
        {
            // When the configuration names the same settings that the manager currently reports,
            // the method returns null.
            string oldSetting = DeviceSettingsManager.Instance.CurrentSettingsName();
            if (deviceConfiguration.DeviceSettingsName == oldSetting)
            {
                // this is already the current setting
                return null;
            }

            // Any other name leads to a manager lookup that uses the configuration's settings
            // name, serial number and device type ID together.
            return DeviceSettingsManager.Instance.GetDeviceSettings<VoiceCoilMotorSettings>(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Get the current settings for a particular device
        /// </summary>
        /// <returns>A reference to the current VoiceCoilMotorSettings</returns>
        public static VoiceCoilMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // This overload bypasses the configuration and passes the caller's name, serial number
            // and type ID straight to the manager.
            return DeviceSettingsManager.Instance.GetDeviceSettings<VoiceCoilMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Get the current settings 
        /// </summary>
        /// <returns>A reference to the current VoiceCoilMotorSettings</returns>
        public static VoiceCoilMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // The configuration resolves its own current settings, cast to this class.
            return deviceConfiguration.GetCurrentDeviceSettings<VoiceCoilMotorSettings>();
        }

        /// <summary>
        /// Get the Thorlabs Physical Settings
        /// </summary>
        public virtual ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical
        {
            // Every read creates a new ThorlabsMotorPhysicalSettings around the collection's
            // physical section. DCServo and ScanSettings build their wrappers the same way.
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
        /// Get the Scan Settings Settings
        /// </summary>
        public virtual VoiceCoilScanSettings ScanSettings
        {
            get { return new VoiceCoilScanSettings(InternalRef.ScanSettings()); }
        }

        /// <summary>
        /// Update and Overwrite Physical Settings parameters
        /// </summary>
        /// <param name="source">source</param>
        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            // Sources that are null or of a different settings class produce a null cast result
            // and are ignored silently.
            var castSource = source as VoiceCoilMotorSettings;
            if (castSource != null)
            {
                {
                    // Each block copies one physical value from the source to this instance
                    // through newly built wrappers. Fields copied before a failure keep their new
                    // values.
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
            // The base sections are placed first, and the voice coil sections are added after
            // them.
            List<DeviceSettingsSectionItems> details = base.FullPropertyList();

            // No voice coil sections are added while IsSettingsValid is false, so the caller then
            // sees only the base list.
            if (IsSettingsValid)
            {
                // Each entry combines a title, the section's property list and its UseType.
                details.Add(new DeviceSettingsSectionItems(
                    "VoiceCoil Motor Settings",
                    ThorlabsMotorPhysical.PropertyList(),
                    ThorlabsMotorPhysical.UseType));

                details.Add(new DeviceSettingsSectionItems(
                    "VoiceCoil Servo Settings",
                    DCServo.PropertyList(),
                    DCServo.UseType));

                details.Add(new DeviceSettingsSectionItems(
                    "VoiceCoil Scan Settings",
                    ScanSettings.PropertyList(),
                    ScanSettings.UseType));
            }

            return details;
        }
    }

    /// <summary>
    /// The factory class to build VoiceCoilMotorSettings
    /// </summary>
    public class VoiceCoilMotorSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both factory overloads delegate to the matching static GetSettings and return its result
        /// unchanged as DeviceSettings.
        /// </summary>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return VoiceCoilMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return VoiceCoilMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
