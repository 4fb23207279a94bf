using System;
using Thorlabs.MotionControl.Tools.Common;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;

using _Internal = Thorlabs.MotionControl.PrivateInternal.Motor.StepperVelocityProfileSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Exposes the bow index of a stepper velocity profile over the underlying settings.
    /// </summary>
    public class StepperVelocityProfileSettings : Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private Thorlabs.MotionControl.PrivateInternal.Motor.StepperVelocityProfileSettings _internal;

        internal StepperVelocityProfileSettings(Thorlabs.MotionControl.PrivateInternal.Motor.StepperVelocityProfileSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Gets or sets the velocity Bow Index. Note that this value is only effected by the initial timing constants (Jerk) in the velocity parameters.
        /// </summary>
        /// <value>The velocity Bow Indes.</value>
        public uint BowIndex
        {
            // The stored value is an Int16 but is shown as uint, so a negative stored value reads
            // as a very large number.
            get { return (uint)_internal.BowIndex; }
            // The cast to Int16 is unchecked, so values above 32767 wrap; for example, 40000 is
            // stored as -25536.
            set { _internal.BowIndex = (Int16)value; }
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, Object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }

}
