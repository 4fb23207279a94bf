namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.PrivateInternal;
    using InternalMotor = Thorlabs.MotionControl.PrivateInternal.Motor;
    using Thorlabs.MotionControl.Tools.Common;
    using System.Collections.Generic;

    /// <summary>
    ///  Class containing Rotational Motor Device Settings
    /// </summary>
    public class RotationSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The internal Rotational Settings
        /// </summary>
        private InternalMotor.RotationalSettings _internal;

        /// <summary>
        /// Initializes a new instance of the <see cref="RotationSettings"/> class.
        /// </summary>
        /// <param name="rotationalSettings">The rotation settings.</param>
        internal RotationSettings(InternalMotor.RotationalSettings rotationalSettings)
            : base(rotationalSettings.UseType)
        {
            // Holds the internal settings by reference, so every property below reads and writes
            // that shared object directly.
            _internal = rotationalSettings;
        }
        
        /// <summary> The directions that the stage can rotate. </summary>
        public enum RotationDirections : short
        {
            /// <summary>
            /// Rotation will be in the quickest direction
            /// </summary>
            [StringValue("Rotate quickest")]
            Quickest = 0,
            /// <summary>
            /// Clockwise
            /// </summary>
            [StringValue("Rotate forwards")]
            Forwards = 1,
            /// <summary>
            /// Counter-clockwise
            /// </summary>
            [StringValue("Rotate reverse")]
            Reverse = 2
        }

        /// <summary> The modes the stage can operate in. </summary>
        public enum RotationModes : short
        {
            /// <summary>
            /// Work like a linear stage, will work to minimum and maximum positions
            /// </summary>
            [StringValue("Fixed range")]
            LinearRange = 0,

            /// <summary>
            /// The rotation can exceed a full rotation, e.g. move right 3 full rotations
            /// </summary>
            [StringValue("Total angle")]
            RotationalUnlimited = 1,

            /// <summary>
            /// The rotation will not exceed a full rotation, e.g. moving right 3 full rotations
            /// will end up in the same final position as moving right 0 full rotations.
            /// </summary>
            [StringValue("Equivalent angle")]
            RotationalRange = 2
        }

        /// <summary>
        /// Property accessor for the RotationDirection
        /// </summary>
        public RotationDirections RotationDirection
        {
            // The getter casts the internal value to RotationDirections, while the setter hands
            // the enum to the internal object.
            get { return (RotationDirections)_internal.MovementDirection; }
            set { _internal.MovementDirection = (InternalMotor.RotationalSettings.MOT_MovementDirections)value; }
        }

        /// <summary>
        /// Property accessor for the RotationMode
        /// </summary>
        public RotationModes RotationMode
        {
            // The mode decides how LimitsData checks positions: RotationalUnlimited accepts every
            // position, and RotationalRange accepts every encoder position.
            get { return (RotationModes)_internal.MovementMode; }
            set { _internal.MovementMode = (InternalMotor.RotationalSettings.MOT_MovementModes)value; }
        }

        /// <summary>
        /// Gets the list of properties as a Dictionary
        /// </summary>
        /// <returns> Dictionary of properties </returns>
        public override Dictionary<string, object> PropertyList()
        {
            // The dictionary comes straight from the internal settings object.
            return _internal.PropertyList();
        }
    }
}
