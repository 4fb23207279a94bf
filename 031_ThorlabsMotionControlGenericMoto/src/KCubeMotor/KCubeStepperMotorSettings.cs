/*
 * Wraps a native stepper settings collection for a KCube stepper device and exposes its physical,
 * velocity profile, calibration and encoder sections as wrapper objects. Every section property
 * builds a new wrapper on each read and reaches the collection through a reference to the base
 * class's internal object, cast on first use. UpdatePhysicalSettings copies twelve physical motor
 * values from another instance of the same class. FullPropertyList extends the base listing with
 * three titled sections when the settings are valid.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    /// <summary>
    /// A collection of Mid-Range KCube Motor Cli Settings
    /// </summary>
    public class KCubeStepperMotorSettings : KCubeMotorDeviceSettings, IKCubeStepperMotorDeviceSettings
    {
        /// <remarks>
        /// Cast nativeRef to _internal so we don't need to do this every time we reference _internal
        /// </remarks>
        private KCubeStepperMotorSettingsCollection _internal = null;

        /// <summary>
        /// Prevent direct construction
        /// </summary>
        protected KCubeStepperMotorSettings() : base() { }

        /// <summary>
        /// On first use this casts the base class's internal object to the stepper collection type
        /// and caches it in a field that hides the base one. If the cast fails the result is null
        /// and nothing is cached, so the cast is tried again on the next read. The section
        /// properties would then dereference null.
        /// </summary>
        private KCubeStepperMotorSettingsCollection InternalRef
        {
            get
            {
                if (_internal == null)
                {
                    _internal = base._internal as KCubeStepperMotorSettingsCollection;
                }
                return _internal;
            }
        }

        public virtual ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical
        {
            // Each read wraps whatever the collection returns in a new
            // ThorlabsMotorPhysicalSettings, so two reads give two distinct wrapper objects.
            get { return new ThorlabsMotorPhysicalSettings(InternalRef.ThorlabsMotorPhysical()); }
        }

        public virtual StepperVelocityProfileSettings StepperVelocityProfile
        {
            get { return new StepperVelocityProfileSettings(InternalRef.StepperVelocityProfile()); }
        }

        public virtual CalibrationSettings Calibration
        {
            get { return new CalibrationSettings(InternalRef.Calibration()); }
        }

        /// <summary>
        /// Encoder Compensation Settings
        /// </summary>
        public virtual PIDLoopEncoderSettings PIDLoopEncoder
        {
            get { return new PIDLoopEncoderSettings(InternalRef.PIDLoopEncoder()); }
        }

        /// <summary>
        /// Update and Overwrite Physical Settings parameters
        /// </summary>
        /// <param name="source">source</param>
        public override void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
            // The as-cast gives null both for a null source and for settings of another class. In
            // either case the method returns without copying anything and without raising an
            // error.
            var castSource = source as KCubeStepperMotorSettings;
            if (castSource != null)
            {
                {
                    // Each block reads one value from the source's physical section and assigns it
                    // to this instance's physical section. The braces only scope the repeated
                    // local name value. Both the read and the write go through a freshly built
                    // wrapper.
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
            // The base sections come first, so the stepper sections always follow them in the
            // returned list.
            List<DeviceSettingsSectionItems> details = base.FullPropertyList();

            // When the settings are not valid, the base list is returned as it is, with no stepper
            // sections added.
            if (IsSettingsValid)
            {
                // Each section pairs a display title with the wrapper's property list and its
                // UseType.
                details.Add(new DeviceSettingsSectionItems(
                    "Stepper Motor Settings",
                    ThorlabsMotorPhysical.PropertyList(),
                    ThorlabsMotorPhysical.UseType));

                details.Add(new DeviceSettingsSectionItems(
                    "Velocity Profile Settings",
                    StepperVelocityProfile.PropertyList(),
                    StepperVelocityProfile.UseType));

                details.Add(new DeviceSettingsSectionItems(
                    "Calibration Settings",
                    Calibration.PropertyList(),
                    Calibration.UseType));
            }

            return details;
        }
    }
}
