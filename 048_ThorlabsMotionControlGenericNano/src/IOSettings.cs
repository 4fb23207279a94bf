using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
	/// <summary>
	/// Only holds values; unlike the settings classes it is not tied to native memory.
	/// </summary>
	public struct IOSettings
		 {
			/// <summary>
			/// The range of this output.
			/// </summary>
			public VoltageRanges OutputRange;

			/// <summary>
			/// The routing for the SMA output.
			/// </summary>
			public OutputRoutings OutputRouting;

        #region Enumerations
        /// <summary>
        /// Undefined is 0, so a default IOSettings has an Undefined range.
        /// </summary>
        public enum VoltageRanges
        {
            [StringValue("Undefined")]
            Undefined = 0,
            [StringValue("5v")]
            Range_5v = 1,
            [StringValue("10v")]
            Range_10v = 2,
        };  


        /// <summary>
        /// No member has the value 0, so a default IOSettings holds an OutputRouting that is not
        /// named.
        /// </summary>
        public enum OutputRoutings
        {
            [StringValue("SMA only")]
            SMAOnly = 1,
            [StringValue("SMA or Hub")]
            HubOrSMA = 2,
        };  

        #endregion

        /// <summary>
        /// Constructor for the Value type IOSettings.
        /// </summary>
        public IOSettings(ValueType source)
        {
            unsafe
            {
                // Unboxing throws InvalidCastException unless source is a boxed IOSettings, and
                // NullReferenceException on null.
                OutputRange = ((IOSettings)source).OutputRange;
                OutputRouting = ((IOSettings)source).OutputRouting;
            }
        }

        /// <summary>
        /// Equality comparison operator for the Value type IOSettings..
        /// </summary>
        unsafe public bool op_Equality(ref IOSettings source)
		{
			return (source.OutputRange == OutputRange) &&
				   (source.OutputRouting == OutputRouting);
		}

		/// <summary>
		/// Inequality comparison operator for the Value type IOSettings..
		/// </summary>
		unsafe public bool op_Inequality(ref IOSettings source)
		{
			// Always the negation of op_Equality; keep the two field lists the same when adding
			// fields.
			return !((source.OutputRange == OutputRange) &&
				   (source.OutputRouting == OutputRouting));
		}
	} 
}
