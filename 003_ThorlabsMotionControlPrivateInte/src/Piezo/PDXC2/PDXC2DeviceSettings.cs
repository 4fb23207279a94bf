/*
 * Holds two settings sections for a PDXC2 piezo device, jog parameters and trigger parameters.
 * Each keeps one value-type struct in the base class's _data and _defaults fields and exposes
 * every struct field through a property. Each moves the struct to and from an XML child element
 * named after the section. Reading looks up that child without creating it and reports whether it
 * was found, while writing creates it when needed. Because the data is a struct, the copy
 * constructor, Copy, Clone, ResetSettings and Data all hand over independent copies, so no two
 * sections share field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo.PDXC2
{
	/// <summary>
	/// Jog parameters section, registered under the PDXC2JogParamsSettings section ID and stored in
	/// XML under the element name "PDXC2JogParams".
	/// </summary>
	public class JogParamsSettingsItem : StdDeviceSettings<JogParamsSettingsItem.PDXC2_JogParameters>
	{
		#region Enums
		// Enumeration to hold Jog mode
		public enum JogModes
		{
			/// <summary>
			/// The values start at 0x01, so a zero-initialised struct would hold no named mode; the
			/// constructors set Continuous explicitly for that reason.
			/// </summary>
			[StringValue("Continuous")] Continuous = 0x01,
			[StringValue("Single Step")] Step = 0x02
		}
		#endregion
		#region Structures

		/// <summary>
		/// A value type, so every assignment between _data, _defaults, a source section or a caller
		/// copies all seven fields. Compare relies on the struct's field-by-field Equals.
		/// </summary>
		public struct PDXC2_JogParameters
		{
			public JogModes JogMode;
			public int ClosedLoopAcceleration;
			public int ClosedLoopSpeed;
			public int ClosedLoopStepSize;
			public int OpenLoopAcceleration;
			public int OpenLoopStepRate;
			public int OpenLoopStepSize;
		}

		#endregion
		#region Constructors
		/// <summary>
		/// The defaults are Continuous with every numeric field 0, and _data starts as a copy of
		/// them. Later property writes change only _data, so ResetSettings can restore the original
		/// values.
		/// </summary>
		internal JogParamsSettingsItem()
			: base(DeviceSettingsSectionIDs.PDXC2JogParamsSettings, DeviceSettingsUseType.UseEitherSettings, "PDXC2JogParams", ReadWriteOptions.All)
		{
			_defaults = new PDXC2_JogParameters()
			{
				JogMode = JogModes.Continuous,
				ClosedLoopAcceleration = 0,
				ClosedLoopSpeed = 0,
				ClosedLoopStepSize = 0,
				OpenLoopAcceleration = 0,
				OpenLoopStepRate = 0,
				OpenLoopStepSize = 0
			};
			_data = _defaults;

		}

		/// <summary>
		/// Used by Clone. It rebuilds the same fixed defaults rather than taking the source's, then
		/// copies the source's current data. The new section starts equal to the source but is
		/// independent from then on.
		/// </summary>
		internal JogParamsSettingsItem(JogParamsSettingsItem source)
			: base(DeviceSettingsSectionIDs.PDXC2JogParamsSettings, DeviceSettingsUseType.UseEitherSettings, "PDXC2JogParams", ReadWriteOptions.All)
		{
			_defaults = new PDXC2_JogParameters()
			{
				JogMode = JogModes.Continuous,
				ClosedLoopAcceleration = 0,
				ClosedLoopSpeed = 0,
				ClosedLoopStepSize = 0,
				OpenLoopAcceleration = 0,
				OpenLoopStepRate = 0,
				OpenLoopStepSize = 0
			};

			_data = source._data;
		}

		/// <summary>
		/// A source of another section type, or null, makes the as-cast yield null, and the current
		/// data is then left unchanged without an error.
		/// </summary>
		internal override void Copy(DeviceSettingsSectionBase source)
		{
			JogParamsSettingsItem src = source as JogParamsSettingsItem;
			if (src != null)
			{
				_data = src._data;
			}
		}

		internal override DeviceSettingsSectionBase Clone()
		{
			return new JogParamsSettingsItem(this);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each property reads or writes one field of _data in place; no range checks are applied,
		/// so any int or enum value is stored as given.
		/// </summary>
		public JogModes JogMode
		{
			get
			{
				return _data.JogMode;
			}

			set
			{
				_data.JogMode = value;
			}
		}

		public int ClosedLoopAcceleration
		{
			get
			{
				return _data.ClosedLoopAcceleration;
			}

			set
			{
				_data.ClosedLoopAcceleration = value;
			}
		}

		public int ClosedLoopSpeed
		{
			get
			{
				return _data.ClosedLoopSpeed;
			}

			set
			{
				_data.ClosedLoopSpeed = value;
			}
		}

		public int ClosedLoopStepSize
		{
			get
			{
				return _data.ClosedLoopStepSize;
			}

			set
			{
				_data.ClosedLoopStepSize = value;
			}
		}

		public int OpenLoopAcceleration
		{
			get
			{
				return _data.OpenLoopAcceleration;
			}

			set
			{
				_data.OpenLoopAcceleration = value;
			}
		}

		public int OpenLoopStepRate
		{
			get
			{
				return _data.OpenLoopStepRate;
			}

			set
			{
				_data.OpenLoopStepRate = value;
			}
		}

		public int OpenLoopStepSize
		{
			get
			{
				return _data.OpenLoopStepSize;
			}

			set
			{
				_data.OpenLoopStepSize = value;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// When overload is true nothing is added. Otherwise the seven keys match the XML element
		/// names, and AddOrReplace lets repeated calls overwrite earlier entries rather than fail
		/// on duplicate keys.
		/// </summary>
		public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
		{
			if (!overload)
			{
				logCollection.AddOrReplace("JogMode", _data.JogMode);
				logCollection.AddOrReplace("ClosedLoopAcceleration", _data.ClosedLoopAcceleration);
				logCollection.AddOrReplace("ClosedLoopSpeed", _data.ClosedLoopSpeed);
				logCollection.AddOrReplace("ClosedLoopStepSize", _data.ClosedLoopStepSize);
				logCollection.AddOrReplace("OpenLoopAcceleration", _data.OpenLoopAcceleration);
				logCollection.AddOrReplace("OpenLoopStepRate", _data.OpenLoopStepRate);
				logCollection.AddOrReplace("OpenLoopStepSize", _data.OpenLoopStepSize);
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// The false argument asks GetChildElement not to create the element. A file without this
		/// section returns false and leaves the current values untouched.
		/// </summary>
		protected internal override bool ReadSettings(XmlElement xmlElement, ref PDXC2_JogParameters data, PDXC2_JogParameters defaults, bool overrideSettings)
		{
			XmlElement childElement = xmlElement.GetChildElement(this.Name, false);

			if (childElement != null)
			{
				ReadSettingsFromParentElement(childElement, ref data, defaults);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the settings from the parent element.
		/// </summary>
		public void ReadSettingsFromParentElement(XmlElement parent, ref PDXC2_JogParameters data, PDXC2_JogParameters defaults)
		{
			 // The values land in this section's _data. The element names here must match those in
			 // WriteSettingsToParentElement and LogSettings, so renaming one field means changing
			 // all three places.
			 _data.JogMode = this.ReadValue<JogModes>(parent, "JogMode", defaults.JogMode);
			 _data.ClosedLoopAcceleration = this.ReadValue<int>(parent, "ClosedLoopAcceleration", defaults.ClosedLoopAcceleration);
			 _data.ClosedLoopSpeed = this.ReadValue<int>(parent, "ClosedLoopSpeed", defaults.ClosedLoopSpeed);
			 _data.ClosedLoopStepSize = this.ReadValue<int>(parent, "ClosedLoopStepSize", defaults.ClosedLoopStepSize);
			 _data.OpenLoopAcceleration = this.ReadValue<int>(parent, "OpenLoopAcceleration", defaults.OpenLoopAcceleration);
			 _data.OpenLoopStepRate = this.ReadValue<int>(parent, "OpenLoopStepRate", defaults.OpenLoopStepRate);
			 _data.OpenLoopStepSize = this.ReadValue<int>(parent, "OpenLoopStepSize", defaults.OpenLoopStepSize);
		}

		/// <summary>
		/// The true argument lets GetChildElement create the section element when it is absent, so
		/// a first save still produces it. The null check only guards against it not being
		/// returned.
		/// </summary>
		protected internal override void WriteSettings(XmlElement xmlElement, PDXC2_JogParameters data, PDXC2_JogParameters defaults, bool overrideSettings)
		{
			XmlElement childElement = xmlElement.GetChildElement(this.Name, true);

			if (childElement != null)
			{
				WriteSettingsToParentElement(childElement, data, defaults);
			}
		}
		/// <summary>
		/// Writes the settings to the parent element.
		/// </summary>
		public void WriteSettingsToParentElement(System.Xml.XmlElement parent, PDXC2_JogParameters data, PDXC2_JogParameters defaults)
		{
			// Each WriteValue receives both the current value and its default, field by field, in
			// the same order and with the same names the reader uses.
			WriteValue(parent, "JogMode", data.JogMode, defaults.JogMode);
			WriteValue(parent, "ClosedLoopAcceleration", data.ClosedLoopAcceleration, defaults.ClosedLoopAcceleration);
			WriteValue(parent, "ClosedLoopSpeed", data.ClosedLoopSpeed, defaults.ClosedLoopSpeed);
			WriteValue(parent, "ClosedLoopStepSize", data.ClosedLoopStepSize, defaults.ClosedLoopStepSize);
			WriteValue(parent, "OpenLoopAcceleration", data.OpenLoopAcceleration, defaults.OpenLoopAcceleration);
			WriteValue(parent, "OpenLoopStepRate", data.OpenLoopStepRate, defaults.OpenLoopStepRate);
			WriteValue(parent, "OpenLoopStepSize", data.OpenLoopStepSize, defaults.OpenLoopStepSize);
		}

		/// <summary>
		/// Assigns a copy of _defaults, so later property writes cannot alter the defaults
		/// themselves.
		/// </summary>
		protected internal override void ResetSettings()
		{
			_data = _defaults;
		}

		/// <summary>
		/// True only when every field of data equals the matching field of defaults, for example
		/// all zeros and Continuous against the constructor defaults.
		/// </summary>
		protected internal override bool Compare(PDXC2_JogParameters data, PDXC2_JogParameters defaults)
		{
			return data.Equals(defaults);
		}

		/// <summary>
		/// Returns a copy of the struct; changing the returned value does not change this section.
		/// </summary>
		public PDXC2_JogParameters Data()
		{
			return _data;
		}
		#endregion
	}

	/// <summary>
	/// Trigger parameters section, registered under PDXC2TriggerSettings with the XML element name
	/// "PDXC2TriggerSettings"; it follows the same read, write, copy and reset pattern as the jog
	/// section.
	/// </summary>
	public class TriggerSettingsItem : StdDeviceSettings<TriggerSettingsItem.TriggerParamsData>
	{
		#region Enums
		// Enumeration to hold PDXC2 Trigger modes
		public enum PDXC2_TriggerModes : short
		{
			/// <summary>
			/// Stored as short. Manual is 0, so a zero-initialised struct already holds a named
			/// mode.
			/// </summary>
			Manual = 0,
			AnalogRising = 1,
			AnalogFalling = 2,
			FixedStepRising = 3,
			FixedStepFalling = 4,
			TwoPositionRising = 5,
			TwoPositionFalling = 6
		}
		#endregion
		#region Structures

		/// <summary>
		/// Holds the trigger mode, fixed step sizes for rising and falling edges, two positions for
		/// each edge and decimal gain and offset pairs for analog input and output; being a struct,
		/// it is copied on every assignment.
		/// </summary>
		public struct TriggerParamsData
		{
			public PDXC2_TriggerModes Mode;
			public int RiseFixedStep;
			public int FallFixedStep;
			public int RisePosition1;
			public int RisePosition2;
			public int FallPosition1;
			public int FallPosition2;
			public decimal AnalogInGain;
			public decimal AnalogInOffset;
			public decimal AnalogOutGain;
			public decimal AnalogOutOffset;
		}

		#endregion
		#region Constructors
		/// <summary>
		/// The defaults are Manual mode, both fixed steps 1, all four positions 0, both gains 1 and
		/// both offsets 0; _data starts as a copy of these.
		/// </summary>
		internal TriggerSettingsItem()
			: base(DeviceSettingsSectionIDs.PDXC2TriggerSettings, DeviceSettingsUseType.UseEitherSettings, "PDXC2TriggerSettings", ReadWriteOptions.All)
		{
			_defaults = new TriggerParamsData()
			{
				Mode = PDXC2_TriggerModes.Manual,
				RiseFixedStep = 1,
				FallFixedStep = 1,
				RisePosition1 = 0,
				RisePosition2 = 0,
				FallPosition1 = 0,
				FallPosition2 = 0,
				AnalogInGain = 1M,
				AnalogInOffset = 0M,
				AnalogOutGain = 1M,
				AnalogOutOffset = 0M
			};
			_data = _defaults;
		}

		/// <summary>
		/// Used by Clone. It recreates the fixed defaults and copies only the source's current data
		/// into the new section.
		/// </summary>
		internal TriggerSettingsItem(TriggerSettingsItem source)
			: base(DeviceSettingsSectionIDs.PDXC2TriggerSettings, DeviceSettingsUseType.UseEitherSettings, "PDXC2TriggerSettings", ReadWriteOptions.All)
		{
			_defaults = new TriggerParamsData()
			{
				Mode = PDXC2_TriggerModes.Manual,
				RiseFixedStep = 1,
				FallFixedStep = 1,
				RisePosition1 = 0,
				RisePosition2 = 0,
				FallPosition1 = 0,
				FallPosition2 = 0,
				AnalogInGain = 1M,
				AnalogInOffset = 0M,
				AnalogOutGain = 1M,
				AnalogOutOffset = 0M
			};
			_data = source._data;
		}

		/// <summary>
		/// Silently ignores a null source or one that is not a TriggerSettingsItem, leaving _data
		/// as it was.
		/// </summary>
		internal override void Copy(DeviceSettingsSectionBase source)
		{
			TriggerSettingsItem src = source as TriggerSettingsItem;
			if (src != null)
			{
				_data = src._data;
			}
		}

		internal override DeviceSettingsSectionBase Clone()
		{
			return new TriggerSettingsItem(this);
		}

		#endregion

		#region Properties
		/// <summary>
		/// Each property reads or writes one field of _data in place, with no validation of mode,
		/// step, position, gain or offset values.
		/// </summary>
		public PDXC2_TriggerModes Mode
		{
			get
			{
				return _data.Mode;
			}

			set
			{
				_data.Mode = value;
			}
		}

		public int RiseFixedStep
		{
			get
			{
				return _data.RiseFixedStep;
			}

			set
			{
				_data.RiseFixedStep = value;
			}
		}

		public int FallFixedStep
		{
			get
			{
				return _data.FallFixedStep;
			}

			set
			{
				_data.FallFixedStep = value;
			}
		}

		public int RisePosition1
		{
			get
			{
				return _data.RisePosition1;
			}

			set
			{
				_data.RisePosition1 = value;
			}
		}

		public int RisePosition2
		{
			get
			{
				return _data.RisePosition2;
			}

			set
			{
				_data.RisePosition2 = value;
			}
		}

		public int FallPosition1
		{
			get
			{
				return _data.FallPosition1;
			}

			set
			{
				_data.FallPosition1 = value;
			}
		}

		public int FallPosition2
		{
			get
			{
				return _data.FallPosition2;
			}

			set
			{
				_data.FallPosition2 = value;
			}
		}

		public decimal AnalogInGain
		{
			get
			{
				return _data.AnalogInGain;
			}

			set
			{
				_data.AnalogInGain = value;
			}
		}

		public decimal AnalogInOffset
		{
			get
			{
				return _data.AnalogInOffset;
			}

			set
			{
				_data.AnalogInOffset = value;
			}
		}

		public decimal AnalogOutGain
		{
			get
			{
				return _data.AnalogOutGain;
			}

			set
			{
				_data.AnalogOutGain = value;
			}
		}

		public decimal AnalogOutOffset
		{
			get
			{
				return _data.AnalogOutOffset;
			}

			set
			{
				_data.AnalogOutOffset = value;
			}
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Adds eleven entries keyed by the XML element names unless overload is true; AddOrReplace
		/// overwrites keys already present.
		/// </summary>
		public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
		{
			if (!overload)
			{
				logCollection.AddOrReplace("Mode", _data.Mode);
				logCollection.AddOrReplace("RiseFixedStep", _data.RiseFixedStep);
				logCollection.AddOrReplace("FallFixedStep", _data.FallFixedStep);
				logCollection.AddOrReplace("RisePosition1", _data.RisePosition1);
				logCollection.AddOrReplace("RisePosition2", _data.RisePosition2);
				logCollection.AddOrReplace("FallPosition1", _data.FallPosition1);
				logCollection.AddOrReplace("FallPosition2", _data.FallPosition2);
				logCollection.AddOrReplace("AnalogInGain", _data.AnalogInGain);
				logCollection.AddOrReplace("AnalogInOffset", _data.AnalogInOffset);
				logCollection.AddOrReplace("AnalogOutGain", _data.AnalogOutGain);
				logCollection.AddOrReplace("AnalogOutOffset", _data.AnalogOutOffset);
			}
		}

		#endregion

		#region Protected methods
		/// <summary>
		/// Looks up the section element without creating it. It returns false when the element is
		/// missing, so the caller can tell an absent section from a loaded one.
		/// </summary>
		protected internal override bool ReadSettings(XmlElement xmlElement, ref TriggerParamsData data, TriggerParamsData defaults, bool overrideSettings)
		{
			XmlElement childElement = xmlElement.GetChildElement(this.Name, false);

			if (childElement != null)
			{
				ReadSettingsFromParentElement(childElement, ref data, defaults);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the settings from the parent element.
		/// </summary>
		public void ReadSettingsFromParentElement(XmlElement parent, ref TriggerParamsData data, TriggerParamsData defaults)
		{
			 // Each field is read under its element name with the matching default passed along;
			 // the names must stay in step with WriteSettingsToParentElement and LogSettings.
			 _data.Mode = this.ReadValue<PDXC2_TriggerModes>(parent, "Mode", defaults.Mode);
			 _data.RiseFixedStep = this.ReadValue<int>(parent, "RiseFixedStep", defaults.RiseFixedStep);
			 _data.FallFixedStep = this.ReadValue<int>(parent, "FallFixedStep", defaults.FallFixedStep);
			 _data.RisePosition1 = this.ReadValue<int>(parent, "RisePosition1", defaults.RisePosition1);
			 _data.RisePosition2 = this.ReadValue<int>(parent, "RisePosition2", defaults.RisePosition2);
			 _data.FallPosition1 = this.ReadValue<int>(parent, "FallPosition1", defaults.FallPosition1);
			 _data.FallPosition2 = this.ReadValue<int>(parent, "FallPosition2", defaults.FallPosition2);
			 _data.AnalogInGain = this.ReadValue<decimal>(parent, "AnalogInGain", defaults.AnalogInGain);
			 _data.AnalogInOffset = this.ReadValue<decimal>(parent, "AnalogInOffset", defaults.AnalogInOffset);
			 _data.AnalogOutGain = this.ReadValue<decimal>(parent, "AnalogOutGain", defaults.AnalogOutGain);
			 _data.AnalogOutOffset = this.ReadValue<decimal>(parent, "AnalogOutOffset", defaults.AnalogOutOffset);
		}

		/// <summary>
		/// Creates the section element if missing before writing, so saving into an empty parent
		/// still yields a complete section.
		/// </summary>
		protected internal override void WriteSettings(XmlElement xmlElement, TriggerParamsData data, TriggerParamsData defaults, bool overrideSettings)
		{
			XmlElement childElement = xmlElement.GetChildElement(this.Name, true);

			if (childElement != null)
			{
				WriteSettingsToParentElement(childElement, data, defaults);
			}
		}

		/// <summary>
		/// Writes the settings to the parent element.
		/// </summary>
		public void WriteSettingsToParentElement(XmlElement parent, TriggerParamsData data, TriggerParamsData defaults)
		{
			// Writes each field with its default, in the same order and under the same names the
			// reader expects.
			WriteValue( parent, "Mode", data.Mode, defaults.Mode );
			WriteValue( parent, "RiseFixedStep", data.RiseFixedStep, defaults.RiseFixedStep );
			WriteValue( parent, "FallFixedStep", data.FallFixedStep, defaults.FallFixedStep );
			WriteValue( parent, "RisePosition1", data.RisePosition1, defaults.RisePosition1 );
			WriteValue( parent, "RisePosition2", data.RisePosition2, defaults.RisePosition2 );
			WriteValue( parent, "FallPosition1", data.FallPosition1, defaults.FallPosition1 );
			WriteValue( parent, "FallPosition2", data.FallPosition2, defaults.FallPosition2 );
			WriteValue( parent, "AnalogInGain", data.AnalogInGain, defaults.AnalogInGain );
			WriteValue( parent, "AnalogInOffset", data.AnalogInOffset, defaults.AnalogInOffset );
			WriteValue( parent, "AnalogOutGain", data.AnalogOutGain, defaults.AnalogOutGain );
			WriteValue( parent, "AnalogOutOffset", data.AnalogOutOffset, defaults.AnalogOutOffset );
		}




		/// <summary>
		/// Restores a copy of the constructor defaults; edits made afterwards do not reach
		/// _defaults.
		/// </summary>
		protected internal override void ResetSettings()
		{
			_data = _defaults;
		}

		/// <summary>
		/// Returns true only when all eleven fields match, for example Manual, steps 1, positions
		/// 0, gains 1 and offsets 0 against the constructor defaults.
		/// </summary>
		protected internal override bool Compare(TriggerParamsData data, TriggerParamsData defaults)
		{
			return data.Equals(defaults);
		}

		/// <summary>
		/// Returns a copy of the current struct and is internal only, unlike the public Data of the
		/// jog section.
		/// </summary>
		internal TriggerParamsData Data()
		{
			return _data;
		}
		#endregion
	}
}
