/*
 * Settings wrapper for a K-Cube DC motor. It exposes the motor physical section and the DC servo
 * section from an internal collection that it takes lazily from the base class. Static helpers
 * fetch instances through DeviceSettingsManager or from a device configuration.
 * UpdatePhysicalSettings copies physical fields from another instance of this type, and
 * FullPropertyList appends both sections when the settings are valid.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    public class KCubeDCMotorSettings : KCubeMotorDeviceSettings, IKCubeDCMotorDeviceSettings
    {
        private KCubeDCMotorSettingsCollection _internal;
        /// <summary>
        /// Protected, so code outside this class and its subclasses gets instances through the
        /// static Get methods.
        /// </summary>
        protected KCubeDCMotorSettings()
        { }

        /// <summary>
        /// Caches the cast on first use. If the base collection is not a
        /// KCubeDCMotorSettingsCollection, the field stays null, the next access tries the cast
        /// again, and the section properties fail when they dereference it.
        /// </summary>
        private KCubeDCMotorSettingsCollection InternalRef
        {
            get
            {
                if (_internal == null)
                {
                    _internal = base._internal as KCubeDCMotorSettingsCollection;
                }
                return _internal;
            }
        }

        /// <summary>
        /// The return the DeviceSettings associated to the DeviceConfiguration. 
        /// </summary>
        /// <param name="deviceConfiguration"></param>
        /// <returns></returns>
        public static new KCubeDCMotorSettings GetNamedSettings(DeviceConfiguration deviceConfiguration)
        {
            // Returns null when the configuration names the settings set that is currently active;
            // only a different named set is looked up by name, serial number and device type ID.
            string currentSettingsName = DeviceSettingsManager.Instance.CurrentSettingsName();
            if (deviceConfiguration.DeviceSettingsName == currentSettingsName)
            {
                return null;
            }
            return DeviceSettingsManager.Instance.GetDeviceSettings<KCubeDCMotorSettings>(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        public static new KCubeDCMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<KCubeDCMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Unlike the overloads above, this one returns the configuration's current settings rather
        /// than a named set.
        /// </summary>
        public static new KCubeDCMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<KCubeDCMotorSettings>();
        }

        #region Properties

        public virtual ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical
        {
            get
            {
                // Every read constructs a new ThorlabsMotorPhysicalSettings wrapper around the
                // collection's physical section.
                return new ThorlabsMotorPhysicalSettings(InternalRef.ThorlabsMotorPhysical());
            }
        }
        public virtual DCServoSettings DCServo
        {
            get
            {
                // The DC servo section also gets a new wrapper on every access;
                // SetDCServoParsFunctionParameters reads its gains from this section.
                return new DCServoSettings(InternalRef.DCServo());
            }
        }

        #endregion

        #region Methods


        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            // Only a source of this exact settings type is used, and twelve physical fields are
            // copied from it. A source of any other type leaves the settings unchanged.
            KCubeDCMotorSettings kDCMotorSource = source as KCubeDCMotorSettings;
            if (kDCMotorSource != null)
            {
                // Update motor settings from a new source
                ThorlabsMotorPhysical.GearboxRatio = kDCMotorSource.ThorlabsMotorPhysical.GearboxRatio;
                // Each line reads ThorlabsMotorPhysical again on both sides, so every assignment
                // works on a freshly built wrapper.
                ThorlabsMotorPhysical.Pitch = kDCMotorSource.ThorlabsMotorPhysical.Pitch;
                ThorlabsMotorPhysical.StepsPerRev = kDCMotorSource.ThorlabsMotorPhysical.StepsPerRev;
                ThorlabsMotorPhysical.TravelMode = kDCMotorSource.ThorlabsMotorPhysical.TravelMode;
                ThorlabsMotorPhysical.DirSense = kDCMotorSource.ThorlabsMotorPhysical.DirSense;
                ThorlabsMotorPhysical.MaxPosUnit = kDCMotorSource.ThorlabsMotorPhysical.MaxPosUnit;
                ThorlabsMotorPhysical.MinPosUnit = kDCMotorSource.ThorlabsMotorPhysical.MinPosUnit;
                ThorlabsMotorPhysical.MaxVelUnit = kDCMotorSource.ThorlabsMotorPhysical.MaxVelUnit;
                ThorlabsMotorPhysical.MaxAccnUnit = kDCMotorSource.ThorlabsMotorPhysical.MaxAccnUnit;
                ThorlabsMotorPhysical.MaxContinuousVelUnit = kDCMotorSource.ThorlabsMotorPhysical.MaxContinuousVelUnit;
                ThorlabsMotorPhysical.RestrictedContinuousVel = kDCMotorSource.ThorlabsMotorPhysical.RestrictedContinuousVel;
                ThorlabsMotorPhysical.MMToRealFactor = kDCMotorSource.ThorlabsMotorPhysical.MMToRealFactor;
            }
        }

        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceSettingsSectionItems> list = base.FullPropertyList();
            // When the settings are invalid, only the base class's list is returned.
            if (IsSettingsValid)
            {
                list.Add(new DeviceSettingsSectionItems("DC Motor Settings", ThorlabsMotorPhysical.PropertyList(), ThorlabsMotorPhysical.UseType));
                list.Add(new DeviceSettingsSectionItems("DC Servo Settings", DCServo.PropertyList(), DCServo.UseType));
            }
            return list;
        }
        #endregion

    }
}
