/*
 * Exposes brushless K-Cube motor settings as typed section wrappers over a settings collection
 * from the base class, lists those sections for display, and copies stage-axis values between two
 * settings objects. A nested factory hands settings creation to KCubeBrushlessMotorSettings.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    public class KCubeBrushlessBaseSettings: KCubeMotorDeviceSettings, IKCubeBrushlessMotorDeviceSettings
    {
        /// <summary>
        /// Declared with the same name as the base class field, so it hides it; InternalRef fills
        /// it from the base field on first use.
        /// </summary>
        protected KCubeBrushlessMotorSettingsCollection _internal;

        protected KCubeBrushlessBaseSettings() : base()
        {

        }

        /// <summary>
        /// Casts the base collection on first access and caches the result. If the base collection
        /// is not a KCubeBrushlessMotorSettingsCollection, the cast yields null, nothing is cached,
        /// and the section properties below throw when they dereference it.
        /// </summary>
        protected KCubeBrushlessMotorSettingsCollection InternalRef
        {
            get
            {
                if(_internal is null)
                {
                    _internal = base._internal as KCubeBrushlessMotorSettingsCollection;
                }
                return _internal;
            }
        }

        public virtual BrushlessCurrentLoopSettings BrushlessCurrentLoop
        {
            // Each read builds a new wrapper around the collection's section, so two reads return
            // different objects.
            get { return new BrushlessCurrentLoopSettings(InternalRef.BrushlessCurrentLoop()); }
        }

        public virtual BrushlessElectricOutputSettings BrushlessElectricOutput
        {
            get { return new BrushlessElectricOutputSettings(InternalRef.BrushlessElectricOutput()); }
        }

        public virtual BrushlessPositionLoopSettings BrushlessPositionLoop
        {
            get { return new BrushlessPositionLoopSettings(InternalRef.BrushlessPositionLoop()); }
        }

        public virtual BrushlessTrackSettleSettings BrushlessTrackSettle
        {
            get { return new BrushlessTrackSettleSettings(InternalRef.BrushlessTrackSettle()); }
        }

        public virtual StageAxisSettings StageAxis
        {
            get { return new StageAxisSettings(InternalRef.StageAxis()); }
        }

        public virtual VelocityProfileSettings VelocityProfile
        {
            get { return new VelocityProfileSettings(InternalRef.VelocityProfile()); }
        }

        /// <summary>
        /// Copies the stage-axis values only when source is a KCubeBrushlessBaseSettings; any other
        /// source, or null, leaves this object unchanged. Each StageAxis read creates its own
        /// wrapper, so every assignment goes through a separate wrapper object.
        /// </summary>
        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            KCubeBrushlessBaseSettings s = source as KCubeBrushlessBaseSettings;
            if(s is object)
            {
                StageAxis.CountsPerUnit = s.StageAxis.CountsPerUnit;
                StageAxis.PartNumber = s.StageAxis.PartNumber;
                StageAxis.AxisID = s.StageAxis.AxisID;
                StageAxis.TravelMode = s.StageAxis.TravelMode;
                StageAxis.DirSense = s.StageAxis.DirSense;
                StageAxis.MaxPosUnit = s.StageAxis.MaxPosUnit;
                StageAxis.MinPosUnit = s.StageAxis.MinPosUnit;
                StageAxis.MaxVelUnit = s.StageAxis.MaxVelUnit;
                StageAxis.MaxAccnUnit = s.StageAxis.MaxAccnUnit;
                StageAxis.MaxContinuousVelUnit = s.StageAxis.MaxContinuousVelUnit;
                StageAxis.RestrictedContinuousVel = s.StageAxis.RestrictedContinuousVel;
                StageAxis.MMToRealFactor = s.StageAxis.MMToRealFactor;
            }
        }

        /// <summary>
        /// Adds the six brushless sections after the base sections, in the order shown, only when
        /// IsSettingsValid is true; otherwise only the base list is returned.
        /// </summary>
        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            var list = base.FullPropertyList();
            if(this.IsSettingsValid)
            { 
                list.Add(new DeviceSettingsSectionItems(@"Stage Axis", StageAxis.PropertyList(), StageAxis.UseType));
                list.Add(new DeviceSettingsSectionItems(@"Brushless Position Loop Settings", BrushlessPositionLoop.PropertyList(), BrushlessPositionLoop.UseType));
                list.Add(new DeviceSettingsSectionItems(@"Brushless Current Loop Settings", BrushlessCurrentLoop.PropertyList(), BrushlessCurrentLoop.UseType));
                list.Add(new DeviceSettingsSectionItems(@"Brushless Electric Output Settings", BrushlessElectricOutput.PropertyList(), BrushlessElectricOutput.UseType));
                list.Add(new DeviceSettingsSectionItems(@"Brushless Track Settle Settings", BrushlessTrackSettle.PropertyList(), BrushlessTrackSettle.UseType));
                list.Add(new DeviceSettingsSectionItems(@"Velocity Profile Settings", VelocityProfile.PropertyList(), VelocityProfile.UseType));
            }
            return list;
        }
    }

    /// <summary>
    /// Both overloads pass their arguments straight to the static
    /// KCubeBrushlessMotorSettings.GetSettings and return its result.
    /// </summary>
    public class KCubeBrushlessMotorSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return KCubeBrushlessMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return KCubeBrushlessMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

}
