/*
 * Reads and writes the IO section of an integrated precision piezo's settings directly in native
 * memory, through a pointer taken from the item given to the constructor. Each property casts
 * between a short field of that block and an enum or bool, so a value is in the block as soon as
 * it is set. The file also adds a status type that tests one bit of the status word, a class
 * carrying the control source the device runs with, and the interface through which the settings
 * class offers the IO and trigger sections.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI
{
    /// <summary>
    /// The IO settings of an integrated precision piezo: where control comes from, what the monitor
    /// output carries, the feedback sensor and the front panel brightness.
    /// </summary>
    public unsafe class IOSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Points into memory that the settings item refers to; this class neither allocates nor
        /// frees it, so it is valid only while that block lives.
        /// </summary>
        private readonly CPPCIOSettingsItem.CPPCIOSettings* _pData;

        /// <summary>
        /// The numbers are the short codes the getters and setters move to and from the block; a
        /// cast does not check them, so a code outside the list reads back as an unnamed enum value
        /// instead of failing.
        /// </summary>
        public enum IPPIOControlModes : short
        {
            SWOnly = 0,
            ExtOnly = 1,
            Joystick = 2,
            JoystickBnc = 3,
        }

        public enum IPPIOOutputModes : short
        {
            HV = 1,
            PosRaw = 2,
            PosCorrected = 3,
        }

        public enum IPPIOOutputBandwidths : short
        {
            OP_Unfiltered = 1,
            OP_200Hz = 2,
        }

        public enum IPPIOFeedbackSourceDefinitions : short
        {
            StrainGauge = 1,
            Capacitive = 2,
            Optical = 3,
        }

        public enum IPPIODisplayIntensitys : short
        {
            Bright = 1,
            Dim = 2,
            Off = 3,
        }

        public IOSettings(CPPCIOSettingsItem* pSettings)
            : base(SettingsUseType.UseEitherSettings)
        {
            // Only the data pointer is kept; the item itself is not referenced again.
            _pData = pSettings->pData;
        }

        public IPPIOControlModes ControlMode
        {
            // Neither direction validates: set writes the enum's short value, and get casts
            // whatever short the block holds.
            get { return (IPPIOControlModes)_pData->controlSource; }
            set { _pData->controlSource = (short)value; }
        }

        public IPPIOOutputModes OutputMode
        {
            get { return (IPPIOOutputModes)_pData->monitorOutputSignal; }
            set { _pData->monitorOutputSignal = (short)value; }
        }

        public IPPIOOutputBandwidths OutputBandwidth
        {
            get { return (IPPIOOutputBandwidths)_pData->monitorOutputBandwidth; }
            set { _pData->monitorOutputBandwidth = (short)value; }
        }

        public IPPIOFeedbackSourceDefinitions FeedbackSource
        {
            get { return (IPPIOFeedbackSourceDefinitions)_pData->feedbackSource; }
            set { _pData->feedbackSource = (short)value; }
        }

        public IPPIODisplayIntensitys DisplayIntensity
        {
            get { return (IPPIODisplayIntensitys)_pData->displayIntensity; }
            set { _pData->displayIntensity = (short)value; }
        }

        public bool InvertFeedback
        {
            // Any nonzero short reads as true; setting writes exactly 1 or 0.
            get { return _pData->invertFeedback != 0; }
            set { _pData->invertFeedback = (short)(value ? 1 : 0); }
        }

        /// <summary>
        /// Builds a new label-to-value map on each call, reading every field from the block at that
        /// moment; the values are the boxed enums and bool, not the raw shorts.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object>
            {
                { "Control Mode", ControlMode }, { "Output Mode", OutputMode }, { "Output Bandwidth", OutputBandwidth },
                { "Feedback Source", FeedbackSource }, { "Display Intensity", DisplayIntensity }, { "Invert Feedback", InvertFeedback }
            };
        }
    }

    /// <summary>
    /// The status of an integrated precision piezo; IsActive reads the channel active bit.
    /// </summary>
    public class IntegratedPrecisionPiezoStatus : PiezoStatus
    {
        /// <summary>
        /// A single bit, 1 shifted left 29 places.
        /// </summary>
        private const uint ActiveMask = 0x20000000;

        public IntegratedPrecisionPiezoStatus(uint status, decimal voltage, decimal position, decimal travelPC)
            : base(status, voltage, position, travelPC)
        {
        }

        public bool IsActive
        {
            // For example, a status of 0x20000005 gives true and 0x00000005 gives false; the other
            // bits do not affect the result.
            get { return (Status & ActiveMask) != 0; }
        }
    }

    /// <summary>
    /// The IO parameters the device runs with.
    /// </summary>
    public class IOParams
    {
        /// <summary>
        /// Carries only the control source; the channel's GetIOParams fills it from the device, and
        /// SetIOParams sends it as a short.
        /// </summary>
        public IOSettings.IPPIOControlModes ControlSrc { get; set; }
    }

    /// <summary>
    /// The settings sections of an integrated precision piezo beyond those of every piezo.
    /// </summary>
    public interface IIntegratedPrecisionPiezoDeviceSettings
    {
        /// <summary>
        /// The settings class returns a new wrapper over the same native block on every read.
        /// </summary>
        IOSettings IO { get; }

        GenericPiezoCLI.Settings.KCubeTriggerConfigSettingsStrainGauge TriggerConfigSettings { get; }
    }
}
