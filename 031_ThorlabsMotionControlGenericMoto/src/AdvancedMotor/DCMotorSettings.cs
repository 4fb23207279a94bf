/*
 * Presents DC motor settings as typed sections over an internal DCMotorSettingsCollection and
 * provides a factory for obtaining them. The collection is cast from the base class's internal
 * object on first use; each section property then wraps the corresponding sub-object in a new
 * wrapper on every call. Static lookups fetch the settings from DeviceSettingsManager or from the
 * device configuration. UpdatePhysicalSettings copies the motor's physical parameters from another
 * instance, and FullPropertyList extends the base list with four sections.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    public class DCMotorSettings : MotorDeviceSettings, IDCMotorDeviceSettings
    {
        protected DCMotorSettings() 
            : base()
        { }

        private DCMotorSettingsCollection _internal = null;

        /// <summary>
        /// Lazy, typed view of base._internal. When the as-cast fails, the field stays null and is
        /// re-evaluated on the next access, and any section getter then throws a
        /// NullReferenceException.
        /// </summary>
        private DCMotorSettingsCollection InternalRef
        {
            get 
            {
                if (_internal == null)
                {
                    _internal = base._internal as DCMotorSettingsCollection;
                }
                return _internal;
            }
        }

        /// <summary>
        /// Yields null if the configuration already names the settings set that
        /// DeviceSettingsManager reports as current. Only a different set name leads to a lookup by
        /// that name, the serial number and the device type ID.
        /// </summary>
        public static DCMotorSettings GetNamedSettings(DeviceConfiguration deviceConfiguration)
        {
            string currentSettingsName = DeviceSettingsManager.Instance.CurrentSettingsName();
            if (deviceConfiguration.DeviceSettingsName == currentSettingsName)
            {
                return null;
            }

            DeviceSettingsManager deviceSettingsManager = DeviceSettingsManager.Instance;
            return deviceSettingsManager.GetDeviceSettings<DCMotorSettings>(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Direct lookup by name, serial number and type ID, without the current-name check.
        /// </summary>
        public static DCMotorSettings GetSettings(String deviceName, String serialNo, UInt32 deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<DCMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        public static DCMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<DCMotorSettings>();
        }

        /// <summary>
        /// Each getter returns a fresh wrapper around the collection's sub-object; nothing is
        /// cached at this level.
        /// </summary>
        public virtual ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical
        {
            get { return new ThorlabsMotorPhysicalSettings(InternalRef.ThorlabsMotorPhysical()); }
        }

        public virtual DCServoSettings DCServo
        {
            get { return new DCServoSettings(InternalRef.DCServo()); }
        }

        public virtual PotentiometerSettings Potentiometer
        {
            get { return new PotentiometerSettings(InternalRef.Potentiometer()); }
        }

        public virtual ButtonSettings Button
        {
            get { return new ButtonSettings(InternalRef.Button()); }
        }

        /// <summary>
        /// Copies gearbox ratio, pitch, steps per revolution, travel mode, direction sense, the
        /// position, velocity and acceleration limits and the unit factor from a DCMotorSettings
        /// source into ThorlabsMotorPhysical. DCServo, Potentiometer and Button are left untouched.
        /// A source that is null or of any other type makes the call do nothing.
        /// </summary>
        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            DCMotorSettings tunedMotorSettings = source as DCMotorSettings;
            if (tunedMotorSettings != null)
            {
                // Update any parameters that could have changed due to a stage change.
                ThorlabsMotorPhysical.GearboxRatio = tunedMotorSettings.ThorlabsMotorPhysical.GearboxRatio;
                ThorlabsMotorPhysical.Pitch = tunedMotorSettings.ThorlabsMotorPhysical.Pitch;
                ThorlabsMotorPhysical.StepsPerRev = tunedMotorSettings.ThorlabsMotorPhysical.StepsPerRev;
                ThorlabsMotorPhysical.TravelMode = tunedMotorSettings.ThorlabsMotorPhysical.TravelMode;
                ThorlabsMotorPhysical.DirSense = tunedMotorSettings.ThorlabsMotorPhysical.DirSense;
                ThorlabsMotorPhysical.MaxPosUnit = tunedMotorSettings.ThorlabsMotorPhysical.MaxPosUnit;
                ThorlabsMotorPhysical.MinPosUnit = tunedMotorSettings.ThorlabsMotorPhysical.MinPosUnit;
                ThorlabsMotorPhysical.MaxVelUnit = tunedMotorSettings.ThorlabsMotorPhysical.MaxVelUnit;
                ThorlabsMotorPhysical.MaxAccnUnit = tunedMotorSettings.ThorlabsMotorPhysical.MaxAccnUnit;
                ThorlabsMotorPhysical.MaxContinuousVelUnit = tunedMotorSettings.ThorlabsMotorPhysical.MaxContinuousVelUnit;
                ThorlabsMotorPhysical.RestrictedContinuousVel = tunedMotorSettings.ThorlabsMotorPhysical.RestrictedContinuousVel;
                ThorlabsMotorPhysical.MMToRealFactor = tunedMotorSettings.ThorlabsMotorPhysical.MMToRealFactor;
            }
        }

        #region Full Property List

        /// <summary>
        /// Adds the four DC sections after the base entries, and only when IsSettingsValid is true.
        /// </summary>
        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceSettingsSectionItems> list = base.FullPropertyList();
            if (this.IsSettingsValid)
            {
                list.Add(new DeviceSettingsSectionItems("DC Motor Settings", ThorlabsMotorPhysical.PropertyList(), ThorlabsMotorPhysical.UseType));
                list.Add(new DeviceSettingsSectionItems("DC Servo Settings", DCServo.PropertyList(), DCServo.UseType));
                list.Add(new DeviceSettingsSectionItems("Potentiometer Settings", Potentiometer.PropertyList(), Potentiometer.UseType));
                list.Add(new DeviceSettingsSectionItems("Button Settings", Button.PropertyList(), Button.UseType));
            }

            return list;
        }

        #endregion
    }

    /// <summary>
    /// Forwards both overloads to the static DCMotorSettings lookups and returns the result typed
    /// as DeviceSettings.
    /// </summary>
    public class DCMotorSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return DCMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DCMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
