/*
 * Holds a motor's hardware trigger setup in one struct, as a settings section named
 * "HardwareTriggering": the input trigger mode, the output trigger mode and two move targets.
 * Unlike the file-only sections, it is created with UseEitherSettings and ReadWriteOptions.All.
 * Values live in _data and are copied whole on construction, Copy and Clone. ReadSettings and
 * WriteSettings use a child element named by Name, and Compare and ResetSettings work against the
 * defaults built in each constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Motor {
	public class HardwareTriggeringSettings : StdDeviceSettings<HardwareTriggeringSettings.HardwareTriggeringSettingsData> {
		/// <summary>
		/// The move codes come in pairs, and the lowest bit separates the two variants of each
		/// move: the HL variant is even and the LH variant is odd, for example 2/3, 4/5 and 8/9.
		/// </summary>
		public enum TriggerInputEnable {
			Input_Disabled		= 0,
			RelativeMoveHL		= 2,
			RelativeMoveLH		= 3,
			AbsoluteMoveHL		= 4,
			AbsoluteMoveLH		= 5,
			HomeMoveHL			= 8,
			HomeMoveLH			= 9,
		}

		/// <summary>
		/// These are the same pair codes shifted left by 4, for example InMotionLO = 2&lt;&lt;4 =
		/// 32 and MaxVelocityHI = 9&lt;&lt;4 = 144. Since every input value is below 16, the two
		/// enums occupy separate nibbles.
		/// </summary>
		public enum TriggerOutputEnable {
			Output_Disabled		= 0,
			InMotionLO			= ( 2 << 4 ),
			InMotionHI			= ( 3 << 4 ),
			MoveCompleteLO		= ( 4 << 4 ),
			MoveCompleteHI		= ( 5 << 4 ),
			MaxVelocityLO		= ( 8 << 4 ),
			MaxVelocityHI		= ( 9 << 4 ),
		}

		public struct HardwareTriggeringSettingsData {
			public TriggerInputEnable InputTrigger;
			public TriggerOutputEnable OutputTrigger;
			public decimal MoveToTarget;
			public decimal MoveRelativeTarget;
		}

		#region  "  HardwareTriggeringSettings constructors, copy, and clone"

		internal HardwareTriggeringSettings() : base( DeviceSettingsSectionIDs.HardwareTriggeringSettings,
				DeviceSettingsUseType.UseEitherSettings,
				"HardwareTriggering",
				ReadWriteOptions.All ) {
			// Both triggers start disabled at 0, MoveToTarget starts at 0 and MoveRelativeTarget
			// starts at 1.
			_defaults = new HardwareTriggeringSettingsData() {
				InputTrigger				= TriggerInputEnable.Input_Disabled,
				OutputTrigger				= TriggerOutputEnable.Output_Disabled,
				MoveToTarget				= 0,
				MoveRelativeTarget			= 1,
			};

			_data = _defaults;
		}

		/// <summary>
		/// Rebuilds the defaults rather than copying them; only the current values come from
		/// source.
		/// </summary>
		internal HardwareTriggeringSettings( HardwareTriggeringSettings source ) : base( DeviceSettingsSectionIDs.HardwareTriggeringSettings,
				DeviceSettingsUseType.UseEitherSettings,
				"HardwareTriggering",
				ReadWriteOptions.All) {
			_defaults = new HardwareTriggeringSettingsData() {
				InputTrigger				= TriggerInputEnable.Input_Disabled,
				OutputTrigger			    = TriggerOutputEnable.Output_Disabled,
				MoveToTarget				= 0,
				MoveRelativeTarget			= 1,
			};

			_data = source._data;
		}

		/// <summary>
		/// Ignores a null source or a source of another section type.
		/// </summary>
		internal override void Copy( DeviceSettingsSectionBase source ) {
			HardwareTriggeringSettings	hts	= source as HardwareTriggeringSettings;

			if( hts != null ) {
				this._data = hts._data;
			}
		}

		internal override DeviceSettingsSectionBase Clone() {
			return new HardwareTriggeringSettings( this );
		}

		#endregion	//	"  HardwareTriggeringSettings constructors, copy and clone"

		#region  "  Public interface"

		public TriggerInputEnable InputTrigger {
			get { return _data.InputTrigger; }
			set { _data.InputTrigger = value; }
		}

		public TriggerOutputEnable OutputTrigger {
			get { return _data.OutputTrigger; }
			set { _data.OutputTrigger = value; }
		}

		public decimal MoveToTarget {
			get { return _data.MoveToTarget; }
			set { _data.MoveToTarget = value; }
		}

		public decimal MoveRelativeTarget {
			get { return _data.MoveRelativeTarget; }
			set { _data.MoveRelativeTarget = value; }
		}

		#endregion

		#region  "  StdDeviceSettings interface"

		/// <summary>
		/// When overload is true, the dictionary is left untouched.
		/// </summary>
		public override void LogSettings( Dictionary<string, object> logCollection, bool overload ) {
			if( !overload ) {
				logCollection.AddOrReplace( "InputTrigger", _data.InputTrigger );
				logCollection.AddOrReplace( "OutputTrigger", _data.OutputTrigger );
				logCollection.AddOrReplace( "MoveToTarget", _data.MoveToTarget );
				logCollection.AddOrReplace( "MoveRelativeTarget", _data.MoveRelativeTarget );
			}
		}

		/// <summary>
		/// Finds the child element without creating it. If it is missing, data stays unchanged and
		/// false is returned; otherwise each value is read with its default passed as the fallback.
		/// </summary>
		protected internal override bool ReadSettings( XmlElement xmlElement, ref HardwareTriggeringSettingsData data, HardwareTriggeringSettingsData defaults, bool overrideSettings ) {
			XmlElement htSettings = XmlUtilities.GetChildElement( xmlElement, Name, false );
			if( htSettings != null ) {
				data.InputTrigger		= ReadValue( htSettings, "InputTrigger", defaults.InputTrigger );
				data.OutputTrigger		= ReadValue( htSettings, "OutputTrigger", defaults.OutputTrigger );
				data.MoveToTarget		= ReadValue( htSettings, "MoveToTarget", defaults.MoveToTarget );
				data.MoveRelativeTarget	= ReadValue( htSettings, "MoveRelativeTarget", defaults.MoveRelativeTarget );

				return ( true );
			}
			return ( false );
		}

		/// <summary>
		/// Passing true creates the child element when needed before the four values are written
		/// with their defaults.
		/// </summary>
		protected internal override void WriteSettings( XmlElement xmlElement, HardwareTriggeringSettingsData data, HardwareTriggeringSettingsData defaults, bool overrideSettings ) {
			XmlElement htSettings = XmlUtilities.GetChildElement( xmlElement, Name, true );
			if( htSettings != null ) {
				WriteValue( htSettings, "InputTrigger", data.InputTrigger, defaults.InputTrigger );
				WriteValue( htSettings, "OutputTrigger", data.OutputTrigger, defaults.OutputTrigger );
				WriteValue( htSettings, "MoveToTarget", data.MoveToTarget, defaults.MoveToTarget );
				WriteValue( htSettings, "MoveRelativeTarget", data.MoveRelativeTarget, defaults.MoveRelativeTarget );
			}
		}

		protected internal override void ResetSettings() {
			_data = _defaults;
		}

		/// <summary>
		/// Any single field differing from its default, for example MoveRelativeTarget 2 instead of
		/// 1, makes this false.
		/// </summary>
		protected internal override bool Compare( HardwareTriggeringSettingsData data, HardwareTriggeringSettingsData defaults ) {
			return( data.Equals( defaults ) );
		}

		#endregion	//	StdDeviceSettings interface

		/// <summary>
		/// Returns a copy of the data; changes to it are not stored back.
		/// </summary>
		internal HardwareTriggeringSettingsData Data() { return _data; }
	}	// HardwareTriggeringSettings
}
