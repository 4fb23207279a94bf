using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
	/// <summary>
	/// Only holds values; copying it does not touch the device settings.
	/// </summary>
	public struct HVAmplifier
	 {
			/// <summary>
			/// The current limit for this HV Amplifier.
			/// </summary>
			public CurrentLimits CurrentLimit;

			/// <summary>
			/// The low pass filter on the output for this HV Amplifier.
			/// </summary>
			public OutputLowPassFilters LowPassFilter;

			/// <summary>
			/// The feedback signal selection for this HV Amplifier.
			/// </summary>
			public FeedbackSignalSelections FeedbackSignal;

			/// <summary>
			/// The BNC trigger mode for this HV Amplifier.
			/// </summary>
			public BNCTriggerModes TriggerMode;

        #region Enumerations
        public enum CurrentLimits
        {
            [StringValue("100mA")]
            CurrentLimit_100mA = 0,
            [StringValue("250mA")]
            CurrentLimit_250mA = 1,
            [StringValue("500mA")]
            CurrentLimit_500mA = 2,
        };  


        public enum OutputLowPassFilters
        {
            [StringValue("10Hz")]
            OutputFilter_10Hz = 0,
            [StringValue("100Hz")]
            OutputFilter_100Hz = 1,
            [StringValue("5kHz")]
            OutputFilter_5kHz = 2,
            [StringValue("None")]
            OutputFilter_None = 3,
        };  


        /// <summary>
        /// AC uses 0xffff rather than 1, so code must compare with the named members and not test
        /// for 1.
        /// </summary>
        public enum FeedbackSignalSelections
        {
            [StringValue("Differential DC")]
            FeedbackSignalDC = 0,
            [StringValue("legacy AC (strain Gauge)")]
            FeedbackSignalAC = 0xffff,
        };  


        /// <summary>
        /// As with the feedback selection, the second mode is 0xffff, not 1.
        /// </summary>
        public enum BNCTriggerModes
        {
            [StringValue("Trigger")]
            BNCModeTrigger = 0,
            [StringValue("LV Output")]
            BNCModeLVOut = 0xffff,
            [StringValue("Unknown")]
            TriggerModeUnknown = 1,
        };  

        #endregion

        /// <summary>
        /// Constructor for the Value type HVAmplifier.
        /// </summary>
        public HVAmplifier(ValueType source)
        {
            unsafe
            {
                // Throws InvalidCastException unless source is a boxed HVAmplifier.
                CurrentLimit = ((HVAmplifier)source).CurrentLimit;
                LowPassFilter = ((HVAmplifier)source).LowPassFilter;
                FeedbackSignal = ((HVAmplifier)source).FeedbackSignal;
                TriggerMode = ((HVAmplifier)source).TriggerMode;
            }
        }

        /// <summary>
        /// Equality comparison operator for the Value type HVAmplifier..
        /// </summary>
        unsafe public bool op_Equality(ref HVAmplifier source)
		{
			return (source.CurrentLimit == CurrentLimit) &&
				   (source.LowPassFilter == LowPassFilter) &&
				   (source.FeedbackSignal == FeedbackSignal) &&
				   (source.TriggerMode == TriggerMode);
		}

		/// <summary>
		/// Inequality comparison operator for the Value type HVAmplifier..
		/// </summary>
		unsafe public bool op_Inequality(ref HVAmplifier source)
		{
			// Must stay the negation of op_Equality over the same four fields.
			return !((source.CurrentLimit == CurrentLimit) &&
				   (source.LowPassFilter == LowPassFilter) &&
				   (source.FeedbackSignal == FeedbackSignal) &&
				   (source.TriggerMode == TriggerMode));
		}
	} 
}
