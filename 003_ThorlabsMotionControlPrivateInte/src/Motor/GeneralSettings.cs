/*
 * Holds the identity of a motor stage in one struct, as a file-only settings section named
 * "General": the stage type, the axis, whether an encoder is fitted, and whether calibration data
 * may be used. The constructors, Copy, Clone, the properties, ResetSettings and Compare follow the
 * same struct-copy pattern as the other sections. Unlike them, ReadSettings and WriteSettings work
 * on the given XML element itself instead of a named child element, and reading always reports
 * success.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Motor {
	public class GeneralSettings : StdDeviceSettings<GeneralSettings.GeneralSettingsData> {
		/// <summary>
		/// Stage families start at multiples of 16, and unassigned members count up from the one
		/// before. For example, Type_NST150 = 1&lt;&lt;4... no, (1&lt;&lt;5) = 32 gives Type_NST25
		/// = 33, and Type_DRV005 = 64 gives Type_DRV006 = 65.
		/// </summary>
		public enum StageIDTypes {
			Type_Unknown		= 1,
			Type_17APT600R		= 2,
			Type_17APT600L		= 3,
			Type_NANOMAX300		= ( 1 << 4 ),
			Type_NST150			= ( 1 << 5 ),			// NANOSCALE series
			Type_NST25,
			Type_NST50,
			Type_NST75,
			Type_NST100,
			Type_NANOMAX600		= ( 3 << 4 ),
			Type_DRV005			= ( 4 << 4 ),
			Type_DRV006,
			Type_DRV013,
			Type_DRV014,
			Type_DRV113,
			Type_DRV114,
			Type_NRS360			= ( 5 << 4 ),
			Type_ZST6			= ( 6 << 4 ),			// ZST series
			Type_ZST13,
			Type_ZST25,
			Type_07EAS503		= ( 7 << 4 ),			// 07 series XYZ stages
			Type_07EAS504,
		}

		/// <summary>
		/// The first three members are 1–3; XAxis = 16, and the following members count up to Yaw =
		/// 21.
		/// </summary>
		public enum AxisIDTypes {
			Unknown				= 1,
			Single				= 2,
			Rotary				= 3,
			XAxis				= ( 1 << 4 ),
			YAxis,
			ZAxis,
			Pitch,
			Roll,
			Yaw,
		}

		public struct GeneralSettingsData {
			public StageIDTypes	StageID;
			public AxisIDTypes	AxisID;
			public bool			EncoderFitted;
			public bool			CanUseCalibrationData;	// This defaults to false unless a specific axis is allowed to use calibrated values
		}

		#region	"  GeneralSettings constructors, copy and clone"

		internal GeneralSettings() : base( DeviceSettingsSectionIDs.GeneralMotorSettings, 
				DeviceSettingsUseType.OnlyUseFileSettings,
				"General",
				ReadWriteOptions.MainSettingsOnly) {
			// The unknown members are 1 rather than 0, so a default(GeneralSettingsData) with its
			// zero values differs from these defaults and fails Compare.
			_defaults = new GeneralSettingsData() {
				StageID					= StageIDTypes.Type_Unknown,
				AxisID					= AxisIDTypes.Unknown,
				EncoderFitted			= false,
				CanUseCalibrationData	= false,
			};

			_data = _defaults;
		}

		/// <summary>
		/// Rebuilds the defaults and copies only the current values from source.
		/// </summary>
		internal GeneralSettings( GeneralSettings source ) : base( DeviceSettingsSectionIDs.GeneralMotorSettings, 
				DeviceSettingsUseType.OnlyUseFileSettings,
				"General",
				ReadWriteOptions.MainSettingsOnly) {
			_defaults = new GeneralSettingsData() {
				StageID					= StageIDTypes.Type_Unknown,
				AxisID					= AxisIDTypes.Unknown,
				EncoderFitted			= false,
				CanUseCalibrationData	= false,
			};

			_data = source._data;
		}

		/// <summary>
		/// A null or foreign section type leaves the values unchanged.
		/// </summary>
		internal override void Copy( DeviceSettingsSectionBase source ) {
			GeneralSettings	gs = source as GeneralSettings;

			if( gs != null ) {
				this._data = gs._data;
			}
        }

        internal override DeviceSettingsSectionBase Clone() {
			return new GeneralSettings( this );
		}

		#endregion	// "GeneralSettings constructors, copy and clone"

		#region	"  Public interface"

		public StageIDTypes StageID {
			get { return( _data.StageID ); }
			set { _data.StageID = value; }
		}

		public AxisIDTypes AxisID {
			get { return _data.AxisID; }
			set { _data.AxisID = value; }
		}

		public bool EncoderFitted {
			get { return _data.EncoderFitted; }
			set { _data.EncoderFitted = value; }
		}

		public bool CanUseCalibrationData {
			get { return _data.CanUseCalibrationData; }
			set { _data.CanUseCalibrationData = value; }
		}

		#endregion

		#region	"  StdDeviceSettings<...> interface"

		/// <summary>
		/// Logs nothing when overload is true.
		/// </summary>
		public override void LogSettings( Dictionary<string, object> logCollection, bool overload ) {
			if( !overload ) {
				logCollection.AddOrReplace( "StageID", _data.StageID );
				logCollection.AddOrReplace( "AxisID", _data.AxisID );
				logCollection.AddOrReplace( "EncoderFitted", _data.EncoderFitted );
				logCollection.AddOrReplace( "CanUseCalibrationData", _data.CanUseCalibrationData );
			}
		}

		/// <summary>
		/// Reads each value directly from xmlElement and stores it in this section's _data. It
		/// returns true whether or not any of the values were present.
		/// </summary>
		protected internal override bool ReadSettings( XmlElement xmlElement, ref GeneralSettingsData data, GeneralSettingsData defaults, bool overrideSettings ) {
			_data.StageID				= ReadValue( xmlElement, "StageID", defaults.StageID );
			_data.AxisID				= ReadValue( xmlElement, "AxisID", defaults.AxisID );
            _data.EncoderFitted			= ReadValue( xmlElement, "EncoderFitted", defaults.EncoderFitted );
			_data.CanUseCalibrationData = ReadValue( xmlElement, "CanUseCalibrationData", CanUseCalibrationData );
           
            return ( true );
		}

		/// <summary>
		/// Writes this section's current values directly onto xmlElement, each together with its
		/// default.
		/// </summary>
		protected internal override void WriteSettings( XmlElement xmlElement, GeneralSettingsData data, GeneralSettingsData defaults, bool overrideSettings ) {
			WriteValue( xmlElement, "StageID", _data.StageID, defaults.StageID );
			WriteValue( xmlElement, "AxisID", _data.AxisID, defaults.AxisID );
			WriteValue( xmlElement, "EncoderFitted", _data.EncoderFitted, defaults.EncoderFitted );
			WriteValue( xmlElement, "CanUseCalibrationData", _data.CanUseCalibrationData, defaults.CanUseCalibrationData );
        }

		protected internal override void ResetSettings() {
			_data = _defaults;
		}

		/// <summary>
		/// True only when all four fields equal the defaults.
		/// </summary>
		protected internal override bool Compare( GeneralSettingsData data, GeneralSettingsData defaults ) {
			return( data.Equals( defaults ) );
		}

		#endregion	// StdDeviceSettings interface

		/// <summary>
		/// Returns a copy of the data; editing it does not change the section.
		/// </summary>
		internal GeneralSettingsData Data() { return _data; }
	}	// GeneralSettings
}
