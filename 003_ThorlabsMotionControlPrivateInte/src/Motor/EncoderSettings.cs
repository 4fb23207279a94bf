/*
 * Holds a motor's encoder tuning values in one struct, as a settings section with the ID
 * EncoderSettings and the name "Encoder" that is flagged to use file settings only. Each
 * constructor builds the same defaults; _data then takes a copy of those defaults or of a source
 * section's values. The public properties read and write single fields of _data. ReadSettings and
 * WriteSettings move the values to and from a child "Encoder" XML element, while Compare and
 * ResetSettings work against the defaults. Because the data is a struct, every assignment such as
 * _data = source._data copies all fields, so two sections never share values.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Motor {
	public class EncoderSettings : StdDeviceSettings<EncoderSettings.EncoderSettingsData> {
		/// <summary>
		/// Plain value type, so equality in Compare is field by field and assigning it copies every
		/// field.
		/// </summary>
		public struct EncoderSettingsData {
			public int EncoderCalib;
			public int EncoderSetpointWnd;
			public int Encoder1uStepWnd;
			public int EncoderStopShort;
			public int EncoderCorrMove;
			public decimal EncoderCalibStep; // default = 0.1
			public int EncoderCalibDwell;
			public int EncoderQEPSense;
		}

		#region "  EncoderSettings constructors, copy, and clone"

		internal EncoderSettings() : base(DeviceSettingsSectionIDs.EncoderSettings,
				DeviceSettingsUseType.OnlyUseFileSettings,
				"Encoder",
				ReadWriteOptions.MainSettingsOnly) {
			// _defaults is filled before _data, and _data = _defaults copies it, so later property
			// setters change _data only and ResetSettings can still restore the untouched
			// defaults.
			_defaults = new EncoderSettingsData() {
				EncoderCalib			= 0,
				EncoderSetpointWnd		= 2,
				Encoder1uStepWnd		= 10,
				EncoderStopShort		= 50,
				EncoderCorrMove			= 2,
				EncoderCalibStep		= 0.1m,
				EncoderCalibDwell		= 0,
				EncoderQEPSense         = -1,
            };

			_data = _defaults;
		}

		/// <summary>
		/// The defaults are rebuilt here instead of being taken from source; only the current
		/// values come from source.
		/// </summary>
		internal EncoderSettings( EncoderSettings source ) : base( DeviceSettingsSectionIDs.EncoderSettings,
				DeviceSettingsUseType.OnlyUseFileSettings,
				"Encoder",
				ReadWriteOptions.MainSettingsOnly) {
			_defaults = new EncoderSettingsData() {
				EncoderCalib			= 0,
				EncoderSetpointWnd		= 2,
				Encoder1uStepWnd		= 10,
				EncoderStopShort		= 50,
				EncoderCorrMove			= 2,
				EncoderCalibStep		= 0.1m,
				EncoderCalibDwell		= 0,
				EncoderQEPSense         = -1,
            };

			_data = source._data;
		}

		/// <summary>
		/// Does nothing when source is null or is another section type, leaving the current values
		/// unchanged.
		/// </summary>
		internal override void Copy( DeviceSettingsSectionBase source ) {
			EncoderSettings	es = source as EncoderSettings;

			if( es != null ) {
				this._data = es._data;
			}
		}

		/// <summary>
		/// Goes through the copy constructor, so the clone gets its own copy of the values and
		/// fresh defaults.
		/// </summary>
		internal override DeviceSettingsSectionBase Clone() {
			return new EncoderSettings( this );
		}

		#endregion //	"  EncoderSettings constructors, copy and clone"

		#region "  Public interface"

		public int EncoderCalib {
			get { return( _data.EncoderCalib ); }
			set { _data.EncoderCalib = value; }
		}

		public int EncoderSetpointWnd {
			get { return( _data.EncoderSetpointWnd ); }
			set { _data.EncoderSetpointWnd = value; }
		}

		public int Encoder1uStepWnd {
			get { return( _data.Encoder1uStepWnd ); }
			set { _data.Encoder1uStepWnd = value; }
		}

		public int EncoderStopShort {
			get { return( _data.EncoderStopShort ); }
			set { _data.EncoderStopShort = value; }
		}

		public int EncoderCorrMove {
			get { return( _data.EncoderCorrMove ); }
			set { _data.EncoderCorrMove = value; }
		}

		public decimal EncoderCalibStep {
			get { return _data.EncoderCalibStep; }
			set { _data.EncoderCalibStep = value; }
		}

		public int EncoderCalibDwell {
			get { return _data.EncoderCalibDwell; }
			set { _data.EncoderCalibDwell = value; }
		}

		public int EncoderQEPSense {
			get { return _data.EncoderQEPSense; }
			set { _data.EncoderQEPSense = value; }
		}

		#endregion

		#region  "  StdDeviceSettings interface"

		/// <summary>
		/// Nothing is logged when overload is true; the keys are the same names used in the XML.
		/// </summary>
		public override void LogSettings( Dictionary<string, object> logCollection, bool overload ) {
			if( !overload ) {
				logCollection.AddOrReplace( "EncoderCalib", _data.EncoderCalib );
				logCollection.AddOrReplace( "EncoderSetpointWnd", _data.EncoderSetpointWnd );
				logCollection.AddOrReplace( "Encoder1uStepWnd", _data.Encoder1uStepWnd );
				logCollection.AddOrReplace( "EncoderStopShort", _data.EncoderStopShort );
				logCollection.AddOrReplace( "EncoderCorrMove", _data.EncoderCorrMove );
				logCollection.AddOrReplace( "EncoderCalibStep", _data.EncoderCalibStep );
				logCollection.AddOrReplace( "EncoderCalibDwell", _data.EncoderCalibDwell );
				logCollection.AddOrReplace( "EncoderQEPSense", _data.EncoderQEPSense );
			}
		}

		/// <summary>
		/// Looks up the child element named by Name without creating it. If it is absent, data is
		/// left unchanged and false is returned; otherwise each field is read with its default
		/// passed as the fallback.
		/// </summary>
		protected internal override bool ReadSettings( XmlElement xmlElement, ref EncoderSettingsData data, EncoderSettingsData defaults, bool overrideSettings ) {
			XmlElement encoderSettings = XmlUtilities.GetChildElement( xmlElement, Name, false );
			if( encoderSettings != null ) {
				data.EncoderCalib		= ReadValue( encoderSettings, "EncoderCalib", defaults.EncoderCalib );
				data.EncoderSetpointWnd	= ReadValue( encoderSettings, "EncoderSetpointWnd", defaults.EncoderSetpointWnd );
				data.Encoder1uStepWnd	= ReadValue( encoderSettings, "Encoder1uStepWnd", defaults.Encoder1uStepWnd );
				data.EncoderStopShort	= ReadValue( encoderSettings, "EncoderStopShort", defaults.EncoderStopShort );
				data.EncoderCorrMove	= ReadValue( encoderSettings, "EncoderCorrMove", defaults.EncoderCorrMove );
				data.EncoderCalibStep	= ReadValue( encoderSettings, "EncoderCalibStep", defaults.EncoderCalibStep );
				data.EncoderCalibDwell	= ReadValue( encoderSettings, "EncoderCalibDwell", defaults.EncoderCalibDwell );
				data.EncoderQEPSense    = ReadValue( encoderSettings, "EncoderQEPSense", defaults.EncoderQEPSense);

				return ( true );
			}
			return ( false );
		}

		/// <summary>
		/// Passing true creates the child element when it is missing, and each value is written
		/// together with its matching default.
		/// </summary>
		protected internal override void WriteSettings( XmlElement xmlElement, EncoderSettingsData data, EncoderSettingsData defaults, bool overrideSettings ) {
			XmlElement encoderSettings = XmlUtilities.GetChildElement( xmlElement, Name, true );
			if( encoderSettings != null ) {
				WriteValue( encoderSettings, "EncoderCalib", data.EncoderCalib, defaults.EncoderCalib );
				WriteValue( encoderSettings, "EncoderSetpointWnd", data.EncoderSetpointWnd, defaults.EncoderSetpointWnd );
                WriteValue( encoderSettings, "Encoder1uStepWnd", data.Encoder1uStepWnd, defaults.Encoder1uStepWnd );
                WriteValue( encoderSettings, "EncoderStopShort", data.EncoderStopShort, defaults.EncoderStopShort );
                WriteValue( encoderSettings, "EncoderCorrMove", data.EncoderCorrMove, defaults.EncoderCorrMove );
                WriteValue( encoderSettings, "EncoderCalibStep", data.EncoderCalibStep, defaults.EncoderCalibStep );
                WriteValue( encoderSettings, "EncoderCalibDwell", data.EncoderCalibDwell, defaults.EncoderCalibDwell );
                WriteValue(encoderSettings, "EncoderQEPSense", data.EncoderQEPSense, defaults.EncoderQEPSense);
           }
		}

		protected internal override void ResetSettings() {
			_data = _defaults;
		}

		/// <summary>
		/// True only when all eight fields match; for example, changing EncoderCalibStep from 0.1
		/// to 0.2 alone makes it false.
		/// </summary>
		protected internal override bool Compare( EncoderSettingsData data, EncoderSettingsData defaults ) {
			return( data.Equals( defaults ) );
		}

		#endregion	// StdDeviceSettings interface

		/// <summary>
		/// Returns a copy of the struct, so changes to the result do not reach this section.
		/// </summary>
		internal EncoderSettingsData Data() { return _data; }
	}	// EncoderSettings
}
