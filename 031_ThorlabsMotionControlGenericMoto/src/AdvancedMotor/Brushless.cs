/*
 * Exposes the settings of a brushless motor device as wrapper objects over an internal settings
 * collection, and supplies a factory the settings system can use to obtain them. Instances come
 * from the static lookups, which ask either the shared settings manager or the device
 * configuration. Each section property resolves the internal collection from the base class
 * storage and wraps the matching section in a new object. UpdatePhysicalSettings copies stage-axis
 * values from another brushless settings object. FullPropertyList flattens the sections into named
 * groups for display.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    public class BrushlessMotorSettings : MotorDeviceSettings, IBrushlessMotorDeviceSettings
    {
        // Class that defines the specific device settings for Brushless motor device

        private BrushlessMotorSettingsCollection	_internal;

        /// <summary>
        /// Returns null when the configuration's settings name equals the one the manager reports
        /// as current, and makes no lookup in that case; otherwise it loads the named set for this
        /// serial number and device type.
        /// </summary>
        public static BrushlessMotorSettings GetNamedSettings
            (DeviceConfiguration deviceConfiguration)
        {
            var name = DeviceSettingsManager.Instance.CurrentSettingsName();

            if (deviceConfiguration.DeviceSettingsName == name)
                return null;
            
            var serialNo = deviceConfiguration.SerialNo;
            var deviceTypeID = deviceConfiguration.DeviceTypeID;
            var deviceName = deviceConfiguration.DeviceSettingsName;

            return DeviceSettingsManager.Instance.GetDeviceSettings<BrushlessMotorSettings>
                (deviceName, serialNo, deviceTypeID);
        }

        public static BrushlessMotorSettings GetSettings
            (string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<BrushlessMotorSettings>
                (deviceName, serialNo, deviceTypeID);
        }
        /// <summary>
        /// Unlike the overload above, this reads whatever settings the configuration holds as
        /// current instead of asking the manager by name.
        /// </summary>
        public static BrushlessMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<BrushlessMotorSettings>();
        }

        /// <summary>
        /// Protected, so only this class and derived classes can construct one; outside code gets
        /// instances from the static lookups.
        /// </summary>
        protected BrushlessMotorSettings()
        {}

        // Work our the type of the internal data storage object
        // if we do not already have it
        private BrushlessMotorSettingsCollection InternalRef
        {
            get
            {
                // The cast runs only while the cached reference is null. If the base storage is
                // not a BrushlessMotorSettingsCollection, the cast yields null and is tried again
                // on the next access.
                if (_internal == null)
                {
                    _internal = base._internal as BrushlessMotorSettingsCollection;
                }
                return _internal;
            }
        }




        // Expose the brushless motor specific settings using GenericMotorCLI wrappers

        public virtual BrushlessCurrentLoopSettings BrushlessCurrentLoop
        {
            // Each read builds a fresh wrapper around the section fetched from the internal
            // collection, so two reads return different wrapper objects; every section property
            // below follows the same pattern.
            get
            { return new BrushlessCurrentLoopSettings(InternalRef.BrushlessCurrentLoop()); }
        }

        /// <summary>
        /// Uses the same wrapper type as the current loop, but over the settled-loop section of the
        /// collection.
        /// </summary>
        public virtual BrushlessCurrentLoopSettings BrushlessSettledLoop
        {
            get
            { return new BrushlessCurrentLoopSettings(InternalRef.BrushlessSettledLoop()); }
        }

        public virtual BrushlessElectricOutputSettings BrushlessElectricOutput
        {
            get
            { return new BrushlessElectricOutputSettings(InternalRef.BrushlessElectricOutput()); }
        }

        public virtual BrushlessPositionLoopSettings BrushlessPositionLoop
        {
            get
            { return new BrushlessPositionLoopSettings(InternalRef.BrushlessPositionLoop()); }
        }

        public virtual BrushlessTrackSettleSettings BrushlessTrackSettle
        {
            get
            { return new BrushlessTrackSettleSettings(InternalRef.BrushlessTrackSettle()); }
        }
        public virtual HardwareTriggeringSettings HardwareTriggering
        {
            get
            { return new HardwareTriggeringSettings(InternalRef.HardwareTriggering()); }
        }
        public virtual JoystickSettings Joystick
        {
            get
            { return new JoystickSettings(InternalRef.Joystick()); }
        }
        public virtual StageAxisSettings StageAxis
        {
            get
            { return new StageAxisSettings(InternalRef.StageAxis()); }
        }
        public virtual VelocityProfileSettings VelocityProfile
        {
            get
            { return new VelocityProfileSettings(InternalRef.VelocityProfile()); }
        }


        // Update the device physical from managed object (connects with raw physical)
        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            // A null source, or a source of any other settings type, leaves these settings
            // unchanged.
            var settingsSource = source as BrushlessMotorSettings;
            if (settingsSource != null)
            {
                // Only stage-axis fields are copied here, and each StageAxis read on either side
                // creates a new wrapper for that one assignment.
                StageAxis.CountsPerUnit = settingsSource.StageAxis.CountsPerUnit;
                StageAxis.PartNumber = settingsSource.StageAxis.PartNumber;
                StageAxis.AxisID = settingsSource.StageAxis.AxisID;
                StageAxis.TravelMode = settingsSource.StageAxis.TravelMode;
                StageAxis.DirSense = settingsSource.StageAxis.DirSense;
                StageAxis.MaxPosUnit = settingsSource.StageAxis.MaxPosUnit;
                StageAxis.MinPosUnit = settingsSource.StageAxis.MinPosUnit;
                StageAxis.MaxVelUnit = settingsSource.StageAxis.MaxVelUnit;
                StageAxis.MaxAccnUnit = settingsSource.StageAxis.MaxAccnUnit;
                StageAxis.MaxContinuousVelUnit = settingsSource.StageAxis.MaxContinuousVelUnit;
                StageAxis.RestrictedContinuousVel = settingsSource.StageAxis.RestrictedContinuousVel;
                StageAxis.MMToRealFactor = settingsSource.StageAxis.MMToRealFactor;
            }
        }

        // Create a string based property list so that the public settings may be showed in UI interfaces
        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceSettingsSectionItems> list = base.FullPropertyList();
            // Sections are added only when the settings are valid; otherwise the caller gets just
            // the base list. The seven groups are appended after the base entries in this fixed
            // order, and the settled loop and hardware triggering sections are not among them.
            if (IsSettingsValid)
            {
                list.Add(new DeviceSettingsSectionItems("Stage Axis"
                    , StageAxis.PropertyList(), StageAxis.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Position Loop Settings"
                    , BrushlessPositionLoop.PropertyList(), BrushlessPositionLoop.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Current Loop Settings"
                    , BrushlessCurrentLoop.PropertyList(), BrushlessCurrentLoop.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Electric Output Settings"
                    , BrushlessElectricOutput.PropertyList(), BrushlessElectricOutput.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Track Settle Settings"
                    , BrushlessTrackSettle.PropertyList(), BrushlessTrackSettle.UseType));
                list.Add(new DeviceSettingsSectionItems("Joystick Settings"
                    , Joystick.PropertyList(), Joystick.UseType));
                list.Add(new DeviceSettingsSectionItems("Velocity Profile Settings"
                    , VelocityProfile.PropertyList(), VelocityProfile.UseType));
            }
            return list;
        }
    }

    // Class acts as a factory for the settings file system
    public class BrushlessMotorSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both overloads forward to the matching static lookup on BrushlessMotorSettings, with no
        /// caching or checks of their own.
        /// </summary>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return BrushlessMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return BrushlessMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
