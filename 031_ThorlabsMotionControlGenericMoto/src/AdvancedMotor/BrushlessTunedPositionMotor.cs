/*
 * Exposes the settings of a brushless, position-tuned motor as typed section objects and supplies
 * a factory that fetches them. Each section property wraps the matching sub-object of an internal
 * BrushlessTunedMotorSettingsCollection, which is taken lazily from the base class's internal
 * collection. Static lookups get the whole settings object from DeviceSettingsManager, either for
 * a named set or for the configuration's current settings, and the factory forwards to them.
 * UpdatePhysicalSettings carries stage-dependent axis values over from another instance, and
 * FullPropertyList adds this type's sections after the base class's entries.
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
    public class BrushlessTunedMotorSettings : MotorDeviceSettings, IBrushlessTunedMotorSettings
    {
        protected BrushlessTunedMotorSettings() 
            : base()
        { }

        /// <summary>
        /// Typed cache of the base class's internal collection; it hides the inherited field of the
        /// same name, so the inherited one is reached as base._internal.
        /// </summary>
        private BrushlessTunedMotorSettingsCollection _internal = null;

        private BrushlessTunedMotorSettingsCollection InternalRef
        {
            get 
            {
                // The cast runs on first use and its result is kept. If the base collection is not
                // a BrushlessTunedMotorSettingsCollection, the as-cast yields null and nothing is
                // cached. The cast is then retried on every access, and the section getters below
                // throw a NullReferenceException when they call through the null reference.
                if (_internal == null)
                {
                    _internal = base._internal as BrushlessTunedMotorSettingsCollection;
                }
                return _internal;
            }
        }

        /// <summary>
        /// Returns null when the configuration's settings name equals the name
        /// DeviceSettingsManager reports as current, so a caller gets a result only for a
        /// different, named set. Otherwise that set is looked up by its name, the serial number and
        /// the device type ID.
        /// </summary>
        public static BrushlessTunedMotorSettings GetNamedSettings(DeviceConfiguration deviceConfiguration)
        {
            string currentSettingsName = DeviceSettingsManager.Instance.CurrentSettingsName();
            if (deviceConfiguration.DeviceSettingsName == currentSettingsName)
            {
                return null;
            }

            DeviceSettingsManager deviceSettingsManager = DeviceSettingsManager.Instance;
            return deviceSettingsManager.GetDeviceSettings<BrushlessTunedMotorSettings>(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Lookup by explicit name, serial number and type ID, with no comparison against the
        /// current settings name.
        /// </summary>
        public static BrushlessTunedMotorSettings GetSettings(String deviceName, String serialNo, UInt32 deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<BrushlessTunedMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Asks the configuration itself for its current settings, typed as this class.
        /// </summary>
        public static BrushlessTunedMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<BrushlessTunedMotorSettings>();
        }

        /// <summary>
        /// Each section getter builds a new wrapper around the object the internal collection
        /// returns, on every call, so two reads give two distinct wrapper instances.
        /// </summary>
        public virtual BrushlessCurrentLoopSettingsArray BrushlessCurrentLoopArray
        {
            get { return new BrushlessCurrentLoopSettingsArray(InternalRef.BrushlessCurrentLoopArray()); }
        }

        public virtual BrushlessElectricOutputSettings BrushlessElectricOutput
        {
            get { return new BrushlessElectricOutputSettings(InternalRef.BrushlessElectricOutput()); }
        }

        public virtual BrushlessPositionLoopSettingsArray BrushlessPositionLoopArray
        {
            get { return new BrushlessPositionLoopSettingsArray(InternalRef.BrushlessPositionLoopArray()); }
        }

        public virtual BrushlessTrackSettleSettings BrushlessTrackSettle
        {
            get { return new BrushlessTrackSettleSettings(InternalRef.BrushlessTrackSettle()); }
        }

        public virtual HardwareTriggeringSettings HardwareTriggering
        {
            get { return new HardwareTriggeringSettings(InternalRef.HardwareTriggering()); }
        }

        public virtual JoystickSettings Joystick
        {
            get { return new JoystickSettings(InternalRef.Joystick()); }
        }

        public virtual StageAxisSettings StageAxis
        {
            get { return new StageAxisSettings(InternalRef.StageAxis()); }
        }

        public virtual VelocityProfileSettings VelocityProfile
        {
            get { return new VelocityProfileSettings(InternalRef.VelocityProfile()); }
        }

        public virtual LCDMoveSettings LCDMove
        {
            get { return new LCDMoveSettings(InternalRef.LCDMove()); }
        }

        public virtual TriggerIOConfigSettings Triggering
        {
            get { return new TriggerIOConfigSettings(InternalRef.Triggering()); }
        }

        /// <summary>
        /// Copies only the StageAxis fields that describe the physical stage from source; the loop,
        /// output, track-settle, joystick, velocity, LCD and trigger sections are left alone. A
        /// source that is null or not a BrushlessTunedMotorSettings is ignored without error. Every
        /// StageAxis access on either side creates a fresh wrapper, so each assignment goes through
        /// new wrapper objects.
        /// </summary>
        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            BrushlessTunedMotorSettings tunedMotorSettings = source as BrushlessTunedMotorSettings;
            if (tunedMotorSettings != null)
            {
                // Update any parameters that could have changed due to a stage change.
                StageAxis.CountsPerUnit = tunedMotorSettings.StageAxis.CountsPerUnit;
                StageAxis.PartNumber = tunedMotorSettings.StageAxis.PartNumber;
                StageAxis.AxisID = tunedMotorSettings.StageAxis.AxisID;
                StageAxis.TravelMode = tunedMotorSettings.StageAxis.TravelMode;
                StageAxis.DirSense = tunedMotorSettings.StageAxis.DirSense;
                StageAxis.MaxPosUnit = tunedMotorSettings.StageAxis.MaxPosUnit;
                StageAxis.MinPosUnit = tunedMotorSettings.StageAxis.MinPosUnit;
                StageAxis.MaxVelUnit = tunedMotorSettings.StageAxis.MaxVelUnit;
                StageAxis.MaxAccnUnit = tunedMotorSettings.StageAxis.MaxAccnUnit;
                StageAxis.MaxContinuousVelUnit = tunedMotorSettings.StageAxis.MaxContinuousVelUnit;
                StageAxis.RestrictedContinuousVel = tunedMotorSettings.StageAxis.RestrictedContinuousVel;
                StageAxis.MMToRealFactor = tunedMotorSettings.StageAxis.MMToRealFactor;
            }
        }

        #region Full Property List

        /// <summary>
        /// Starts from the base class's list and, only when IsSettingsValid is true, appends nine
        /// sections in a fixed order, each with its title, property dictionary and use type. When
        /// the settings are invalid, the caller gets just the base entries.
        /// </summary>
        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceSettingsSectionItems> list = base.FullPropertyList();
            if (this.IsSettingsValid)
            {
                list.Add(new DeviceSettingsSectionItems("Stage Axis", StageAxis.PropertyList(), StageAxis.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Position Loop Settings", BrushlessPositionLoopArray.PropertyList(), BrushlessPositionLoopArray.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Current Loop Settings", BrushlessCurrentLoopArray.PropertyList(), BrushlessCurrentLoopArray.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Electric Output Settings", BrushlessElectricOutput.PropertyList(), BrushlessElectricOutput.UseType));
                list.Add(new DeviceSettingsSectionItems("Brushless Track Settle Settings", BrushlessTrackSettle.PropertyList(), BrushlessTrackSettle.UseType));
                list.Add(new DeviceSettingsSectionItems("Joystick Settings", Joystick.PropertyList(), Joystick.UseType));
                list.Add(new DeviceSettingsSectionItems("Velocity Profile Settings", VelocityProfile.PropertyList(), VelocityProfile.UseType));
                list.Add(new DeviceSettingsSectionItems("LCD Move Settings", LCDMove.PropertyList(), LCDMove.UseType));
                list.Add(new DeviceSettingsSectionItems("Triggering Settings", Triggering.PropertyList(), Triggering.UseType));
            }

            return list;
        }

        #endregion
    }

    /// <summary>
    /// Factory form of the static lookups above. It returns the result as the base DeviceSettings
    /// type, so callers that hold a DeviceSettingsFactory need not know the concrete class.
    /// </summary>
    public class BrushlessTunedMotorSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return BrushlessTunedMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return BrushlessTunedMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
