using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class KCubeTriggerParamsSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private KinesisTriggerParamsSettings _internal;

        public KCubeTriggerParamsSettings(KinesisTriggerParamsSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// The position to move to in a cycle - Absolute (for relative set to zero).
        /// </summary>
        public decimal AbsoluteMovePosition
        {
            // Absolute and relative targets are separate fields. Per the descriptions, the unused
            // one is set to zero.
            get { return _internal.AbsoluteMovePosition; }
            set { _internal.AbsoluteMovePosition = value; }
        }

        /// <summary>
        /// The position to move to in a cycle - relative (for Absolute set to zero).
        /// </summary>
        public decimal RelativeMovePosition
        {
            get { return _internal.RelativeMovePosition; }
            set { _internal.RelativeMovePosition = value; }
        }

        /// <summary>
        /// Trigger position on the way up. <c>Units: Real Unit</c>
        /// </summary>
        public decimal TriggerStartPositionFwd
        {
            get { return _internal.TriggerStartPositionFwd; }
            set { _internal.TriggerStartPositionFwd = value; }
        }

        /// <summary>
        /// Trigger position on the way down. <c>Units: Real Unit</c>
        /// </summary>
        public decimal TriggerStartPositionRev
        {
            get { return _internal.TriggerStartPositionRev; }
            set { _internal.TriggerStartPositionRev = value; }
        }

        /// <summary>
        /// Trigger interval for the trigger read back. <c>Units: Real Unit</c>
        /// </summary>
        public decimal TriggerIntervalFwd
        {
            get { return _internal.TriggerIntervalFwd; }
            set { _internal.TriggerIntervalFwd = value; }
        }

        /// <summary>
        /// Trigger interval for the trigger read back. <c>Units: Real Unit</c>
        /// </summary>
        public decimal TriggerIntervalRev
        {
            get { return _internal.TriggerIntervalRev; }
            set { _internal.TriggerIntervalRev = value; }
        }

        /// <summary>
        /// Count of trigger readbacks
        /// </summary>
        public int TriggerPulseCountFwd
        {
            get { return _internal.TriggerPulseCountFwd; }
            set { _internal.TriggerPulseCountFwd = value; }
        }

        /// <summary>
        /// Count of trigger readbacks
        /// </summary>
        public int TriggerPulseCountRev
        {
            get { return _internal.TriggerPulseCountRev; }
            set { _internal.TriggerPulseCountRev = value; }
        }

        /// <summary>
        /// Width of the trigger read back signal.
        /// </summary>
        public decimal TriggerPulseWidth
        {
            get
            {
                int factor = 1000;

                // Stored as an integer count of thousandths of the public value. For example, a
                // stored 2500 reads back as 2.5.
                return _internal.TriggerPulseWidth/(decimal) factor;
            }
            set
            {
                int factor = 1000;
                // Scales by 1000 and truncates toward zero, so 2.5 stores 2500 and 0.0015 stores
                // 1. Anything past int range, roughly 2147483.647, throws OverflowException from
                // the decimal-to-int cast.
                _internal.TriggerPulseWidth = (int) (value*factor);
            }
        }

        /// <summary>
        /// How many times to perform the trigger move. (set to '0' for a steady stream of pulses)
        /// </summary>
        public int CycleCount
        {
            // Zero has its own meaning here: a steady stream of pulses, not zero cycles.
            get { return _internal.CycleCount; }
            set { _internal.CycleCount = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
