using Thorlabs.MotionControl.Tools.Common;
using System;
using System.Collections.Generic;

using _Internal = Thorlabs.MotionControl.PrivateInternal.Motor.ThorlabsMotorPhysicalSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Adds pitch, steps per revolution and gearbox ratio to the base physical settings; the base
    /// and this class wrap the same underlying object.
    /// </summary>
    public class ThorlabsMotorPhysicalSettings : PhysicalSettings
    {
        private Thorlabs.MotionControl.PrivateInternal.Motor.ThorlabsMotorPhysicalSettings _internal;

        /// <summary>
        /// The same object is given to the base constructor and kept here, so edits through either
        /// type are seen by both.
        /// </summary>
        internal ThorlabsMotorPhysicalSettings(Thorlabs.MotionControl.PrivateInternal.Motor.ThorlabsMotorPhysicalSettings settings ): base(settings)
        {
            _internal = settings;
        }

        /// <summary>
        /// Get or set the encoder pitch.
        /// </summary>
        /// <value>The spindle pitch.</value>
        public Decimal Pitch
        {
            // Values pass through unconverted, so any unit convention belongs to the underlying
            // settings.
            get { return _internal.Pitch; }
            set { _internal.Pitch = value; }
        }

        /// <summary>
        /// Gets or sets the steps per rev.
        /// </summary>
        /// <value>The steps per rev.</value>
        public Decimal StepsPerRev
        {
            get { return _internal.StepsPerRev; }
            set { _internal.StepsPerRev = value; }
        }

        /// <summary>
        /// Gets or sets the gearbox ratio.
        /// </summary>
        /// <value>The gearbox ratio.</value>
        public Decimal GearboxRatio
        {
            get { return _internal.GearboxRatio; }
            set { _internal.GearboxRatio = value; }
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }

    }
}
