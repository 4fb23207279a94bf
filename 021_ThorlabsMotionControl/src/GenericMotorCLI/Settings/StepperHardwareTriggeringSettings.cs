using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

// Note ALL comments in this namespace are XML comments that can be extracted from the code and
// documented externally in another project.  Make comments meaningful and relevant
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Specifies the hardware triggering settings of a stepper motor. Note it is NOT ALIASABLE because it holds a reference to a <see cref="PrivateInternal.Motor.StepperMotorHardwareTriggeringSettings"/>
    /// that essentially represents <see cref="DeviceManagerCLI.ImmediateSettingsSectionBase"/> functionality 
    /// </summary>
    public class StepperHardwareTriggeringSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings">The internal hardware triggering settings.</param>
        internal StepperHardwareTriggeringSettings(PrivateInternal.Motor.StepperMotorHardwareTriggeringSettings settings)  : base(settings.UseType)
        {
            // Keeps a reference, not a copy, so every property reads and writes the internal
            // settings directly.
            _internal = settings;
        }


        /// <summary>
        /// The values act as bit flags: TrigInOutEnabled (0x3) is TrigInEnabled (0x1) together with
        /// TrigOutEnabled (0x2).
        /// </summary>
        public enum TriggerEnableMode
        {
            /// <summary>
            /// Disabled trigger input and output.
            /// </summary>
            [StringValue("Disabled")]
            Disabled = 0x0,

            /// <summary>
            /// Enabled trigger input.
            /// </summary>
            [StringValue("Trigger in")]
            TrigInEnabled = 0x1,

            /// <summary>
            /// Enabled trigger output.
            /// </summary>
            [StringValue("Trigger out")]
            TrigOutEnabled = 0x2,

            /// <summary>
            /// Enabled both trigger input and output.
            /// </summary>
            [StringValue("Trigger in/out")]
            TrigInOutEnabled = 0x3
        };

        /// <summary>
        /// Action values start at 0x10, so they do not overlap the enable mode bits 0x1 to 0x3.
        /// </summary>
        public enum TriggerActionMode
        {
            /// <summary>
            /// Moves relative to the specified position.
            /// </summary>
            [StringValue("Move relative")]
            MoveRelative = 0x10,

            /// <summary>
            /// Moves to a specified position.
            /// </summary>
            [StringValue("Move absolute")]
            MoveAbsolute = 0x20,

            /// <summary>
            /// Moves to Home position.
            /// </summary>
            [StringValue("Home")]
            Home = 0x40
        };


        /// <summary>
        /// A reference to the underlying PrivateInternal.Motor object.
        /// This always holds the correct, current value
        /// </summary>
        private PrivateInternal.Motor.StepperMotorHardwareTriggeringSettings _internal;

        /// <summary>
        /// Gets or sets the trigger enable mode
        /// </summary>
        public StepperHardwareTriggeringSettings.TriggerEnableMode TriggerEnable
        {
            get
            {
                return (StepperHardwareTriggeringSettings.TriggerEnableMode)_internal.TriggerEnable;
            }

            set
            {
                _internal.TriggerEnable = (PrivateInternal.Motor.StepperMotorHardwareTriggeringSettings.TriggerEnableMode)value;
            }
        }

        /// <summary>
        /// Gets or sets the trigger action mode
        /// </summary>
        public StepperHardwareTriggeringSettings.TriggerActionMode ActionMode
        {
            get
            {
                return (StepperHardwareTriggeringSettings.TriggerActionMode)_internal.ActionMode;
            }

            set
            {
                _internal.ActionMode = (PrivateInternal.Motor.StepperMotorHardwareTriggeringSettings.TriggerActionMode)value;
            }
        }

        /// <summary>
        /// Gets and sets the target position for the move to position mode for the usign the hardware triggering
        /// </summary>
        public decimal MoveAbsolutePosition
        {
            get
            {
                // Maps to the internal MoveToTarget; the public name differs from the internal
                // one.
                return _internal.MoveToTarget;
            }
            set
            {
                _internal.MoveToTarget = value;
            }
        }

        /// <summary>
        /// Gets set the amount of movement for each move relative step using the hardware triggering
        /// </summary>
        public decimal MoveRelativeDistance
        {
            get
            {
                // Maps to the internal MoveRelativeTarget; the value applies to each triggered
                // relative move.
                return _internal.MoveRelativeTarget;
            }
            set
            {
                _internal.MoveRelativeTarget = value;
            }
        }


        /// <summary>
        /// Get the list of PropertyItems for use in a System.Windows.Forms.PropertyGrid
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> PropertyList()
        {
            // Here we don't use any of the base classes
            return _internal.PropertyList();
        }
    }
}
