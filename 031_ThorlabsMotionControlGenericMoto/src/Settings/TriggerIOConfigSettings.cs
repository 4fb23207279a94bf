/*
 * Exposes the motor library's trigger input/output configuration as a settings section with public
 * enum types and decimal positions. Every property reads or writes the wrapped internal object
 * directly. Enum properties cast numerically between the public and MOT_ types, and each Str
 * property renders its enum through EnumAttribute. PulseWidth rescales by 1000 between the public
 * decimal and the stored integer.
 */
using System;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.Tools.Common;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using MotorSettings =  Thorlabs.MotionControl.PrivateInternal.Motor.TriggerIOConfigSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class TriggerIOConfigSettings : DeviceSettingsSectionBase
    {
        private MotorSettings _internal;

        /// <summary>
        /// base(settings.UseType) dereferences settings before it is stored, so a null argument
        /// throws.
        /// </summary>
        public TriggerIOConfigSettings(MotorSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Casts in both directions without range checks, so TriggerInModeType must share numeric
        /// values with MOT_TriggerInputModes.
        /// </summary>
        public TriggerInModeType TriggerInMode
        {
            get { return (TriggerInModeType)_internal.TriggerInMode; }
            set { _internal.TriggerInMode = (MotorSettings.MOT_TriggerInputModes)value; }
        }

        public string TriggerInModeStr
        {
            get { return EnumAttribute.GetStringValue(TriggerInMode); }
        }

        /// <summary>
        /// Input and output polarity both map between PolarityType and MOT_TriggerPolarity.
        /// </summary>
        public PolarityType TriggerInPolarity
        {
            get { return (PolarityType)_internal.TriggerInPolarity; }
            set { _internal.TriggerInPolarity = (MotorSettings.MOT_TriggerPolarity)value; }
        }

        public string TriggerInPolarityStr
        {
            get { return EnumAttribute.GetStringValue(TriggerInPolarity); }
        }
        
        public TriggerOutModeType TriggerOutMode
        {
            get { return (TriggerOutModeType)_internal.TriggerOutMode; }
            set { _internal.TriggerOutMode = (MotorSettings.MOT_TriggerOutputModes)value; }
        }

        public string TriggerOutModeStr
        {
            get { return EnumAttribute.GetStringValue(TriggerOutMode); }
        }

        public PolarityType TriggerOutPolarity
        {
            get { return (PolarityType)_internal.TriggerOutPolarity; }
            set { _internal.TriggerOutPolarity = (MotorSettings.MOT_TriggerPolarity)value; }
        }

        public string TriggerOutPolarityStr
        {
            get { return EnumAttribute.GetStringValue(TriggerOutPolarity); }
        }

        public InputSourceType InputSource
        {
            get { return (InputSourceType)_internal.InputSource; }
            set { _internal.InputSource = (MotorSettings.MOT_TriggerInputSource)value; }
        }

        public decimal AbsoluteMovePosition
        {
            get { return _internal.AbsoluteMovePosition; }
            set { _internal.AbsoluteMovePosition = value; }
        }

        public decimal RelativeMovePosition
        {
            get { return _internal.RelativeMovePosition; }
            set { _internal.RelativeMovePosition = value; }
        }

        /// <summary>
        /// Start positions, intervals and pulse counts are kept as separate forward and reverse
        /// values, one set for each direction of travel.
        /// </summary>
        public decimal StartPositionFwd
        {
            get { return _internal.StartPositionFwd; }
            set { _internal.StartPositionFwd =  value; }
        }

        public decimal StartPositionRev
        {
            get { return _internal.StartPositionRev; }
            set { _internal.StartPositionRev = value; }
        }

        public decimal IntervalFwd
        {
            get { return _internal.IntervalFwd; }
            set { _internal.IntervalFwd = value; }
        }

        public decimal IntervalRev
        {
            get { return _internal.IntervalRev; }
            set { _internal.IntervalRev = value; }
        }

        public int PulseCountFwd
        {
            get { return _internal.PulseCountFwd; }
            set { _internal.PulseCountFwd = value; }
        }

        public int PulseCountRev
        {
            get { return _internal.PulseCountRev; }
            set { _internal.PulseCountRev = value; }
        }

        /// <summary>
        /// The getter divides the stored integer by 1000, so 2500 becomes 2.5. The setter
        /// multiplies by 1000, and Decimal.ToInt32 truncates toward zero: 1.2345 is stored as 1234
        /// and reads back as 1.234. A product outside the Int32 range throws an OverflowException.
        /// </summary>
        public decimal PulseWidth
        {
            get { 
                const int US_PER_S = 1000;
                return (decimal)_internal.PulseWidth/US_PER_S; 
            }
            set {
                const int US_PER_S = 1000;
                _internal.PulseWidth = Decimal.ToInt32(value * US_PER_S);
            }
        }

        public int CycleCount
        {
            get { return _internal.CycleCount; }
            set { _internal.CycleCount = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object>();
        }
    }
}
