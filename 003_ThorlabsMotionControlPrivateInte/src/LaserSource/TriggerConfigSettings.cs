/*
 * Holds the two trigger port settings of a laser source as one value-type struct and moves them
 * between XML, defaults and copies. The constructors fill _defaults with both ports disabled and
 * active high, then set _data from those defaults or from a source. ReadSettings and WriteSettings
 * go through a child element named after the section, passing each default alongside its value,
 * and ResetSettings and Compare work on whole structs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
	/// <summary>
  /// Trigger Configuration Device Settings.
  /// </summary>
	public class TriggerConfigSettings : StdDeviceSettings<TriggerConfigSettings.TriggerConfigSettingsData>
	{
		#region Data

		/// <summary>
		/// As a struct, assigning it copies all four fields, which is what lets _data, _defaults
		/// and other instances change independently.
		/// </summary>
		public struct TriggerConfigSettingsData
		{
			/// <summary>
			/// The trigger1 mode
			/// </summary>
			public TriggerPortMode Trigger1Mode;
			/// <summary>
			/// The trigger1 polarity
			/// </summary>
			public TriggerPolarity Trigger1Polarity;
			/// <summary>
			/// The trigger2 mode
			/// </summary>
			public TriggerPortMode Trigger2Mode;
			/// <summary>
			/// The trigger2 polarity
			/// </summary>
			public TriggerPolarity Trigger2Polarity;
		}

		/// <summary>
		/// StringValue gives the display text for each mode; the numeric values 0, 1 and 10 are not
		/// consecutive.
		/// </summary>
		public enum TriggerPortMode
		{
			/// <summary>
			/// Disabled
			/// </summary>
			[StringValue("Disabled")]
			Disabled = 0,
			/// <summary>
			/// Digital Input
			/// </summary>
			[StringValue("Digital Input")]
			TrigIN_GPI = 1,
			/// <summary>
			/// Digital output
			/// </summary>
			[StringValue("Digital Output")]
			TrigOUT_GPO = 10 
		};
		/// <summary>
		/// No member equals 0, so a default-initialized struct holds a polarity with no name; the
		/// constructors set both polarities explicitly to TriggerHigh.
		/// </summary>
		public enum TriggerPolarity
		{
			[StringValue("Active High")]
			TriggerHigh = 1,
			[StringValue("Active Low")]
			TriggerLow = 2
		};
		#endregion

    #region Constructor

    /// <summary>
    /// Registers the section under LaserTrigIOSettings with the XML name TriggerConfig and
    /// UseEitherSettings.
    /// </summary>
    internal TriggerConfigSettings()
			: base(DeviceSettingsSectionIDs.LaserTrigIOSettings,
			DeviceSettingsUseType.UseEitherSettings,
      "TriggerConfig",
			ReadWriteOptions.All)
		{
			_defaults = new TriggerConfigSettingsData
			{
        Trigger1Mode = TriggerPortMode.Disabled,
        Trigger1Polarity = TriggerPolarity.TriggerHigh,
				Trigger2Mode = TriggerPortMode.Disabled,
				Trigger2Polarity = TriggerPolarity.TriggerHigh
			};
			// Copies the defaults struct, so later setter calls change _data only.
			_data = _defaults;
		}

		internal TriggerConfigSettings(TriggerConfigSettings source)
			: base(DeviceSettingsSectionIDs.LaserTrigIOSettings,
			DeviceSettingsUseType.UseEitherSettings,
      "TriggerConfig",
			ReadWriteOptions.All)
		{
      // Defaults are rebuilt here instead of taken from source, while the current values come from
      // source.
      _defaults = new TriggerConfigSettingsData
      {
        Trigger1Mode = TriggerPortMode.Disabled,
        Trigger1Polarity = TriggerPolarity.TriggerHigh,
        Trigger2Mode = TriggerPortMode.Disabled,
        Trigger2Polarity = TriggerPolarity.TriggerHigh
      };
      _data = source._data;
    }

		internal override void Copy(DeviceSettingsSectionBase source)
		{
			// A source of any other type makes the cast null and leaves _data unchanged.
			TriggerConfigSettings settings = source as TriggerConfigSettings;

			if (settings != null)
				_data = settings._data;
		}

		internal override DeviceSettingsSectionBase Clone()
		{
			return new TriggerConfigSettings(this);
		}

		#endregion

		public TriggerPortMode Trigger1Mode
		{
			get { return _data.Trigger1Mode; }
			set { _data.Trigger1Mode = value; }
		}
		public TriggerPolarity Trigger1Polarity
		{
			get { return _data.Trigger1Polarity; }
			set { _data.Trigger1Polarity = value; }
		}
		public TriggerPortMode Trigger2Mode
		{
			get { return _data.Trigger2Mode; }
			set { _data.Trigger2Mode = value; }
		}
		public TriggerPolarity Trigger2Polarity
		{
			get { return _data.Trigger2Polarity; }
			set { _data.Trigger2Polarity = value; }
		}

    /// <summary>
    /// Log the settings.
    /// </summary>
    /// <param name="logCollection">The log collection.</param>
    /// <param name="overload">if set to <c>true</c> log all the settings, 
    /// otherwise only log the major settings (intended to be common to all devices within a group).</param>
    public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
    {
      if (!overload)
      {
        // Log keys use spaced labels such as Trigger 1 Mode, unlike the XML names used by
        // ReadSettings and WriteSettings.
        logCollection.AddOrReplace("Trigger 1 Mode", _data.Trigger1Mode);
        logCollection.AddOrReplace("Trigger 1 Polarity", _data.Trigger1Polarity);
        logCollection.AddOrReplace("Trigger 2 Mode", _data.Trigger2Mode);
        logCollection.AddOrReplace("Trigger 2 Polarity", _data.Trigger2Polarity);
      }
    }

		protected internal override bool ReadSettings(XmlElement xmlElement, ref TriggerConfigSettingsData data, TriggerConfigSettingsData defaults, bool overrideSettings)
		{
			// Without a child element named after the section, data is left as passed in and false
			// is returned.
			XmlElement childElement = xmlElement.GetChildElement(Name);

			if (childElement != null)
			{
				// Each ReadValue call gets the matching default as its fallback argument.
				data.Trigger1Mode = ReadValue(childElement, "Trigger1Mode", defaults.Trigger1Mode);
				data.Trigger1Polarity = ReadValue(childElement, "Trigger1Polarity", defaults.Trigger1Polarity);
				data.Trigger2Mode = ReadValue(childElement, "Trigger2Mode", defaults.Trigger2Mode);
				data.Trigger2Polarity = ReadValue(childElement, "Trigger2Polarity", defaults.Trigger2Polarity);

				return true;
			}
			return false;
		}
		protected internal override void WriteSettings(XmlElement xmlElement, TriggerConfigSettingsData data,  TriggerConfigSettingsData defaults, bool overrideSettings)
		{
			XmlElement childElement = xmlElement.GetChildElement(Name, true);

			if (childElement != null)
			{
				// Each value is written with its default beside it, under the same names
				// ReadSettings reads, so a written element reads back into the same fields.
				WriteValue(childElement, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
				WriteValue(childElement, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger1Polarity);
				WriteValue(childElement, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
				WriteValue(childElement, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
			}
		}
		protected internal override void ResetSettings()
		{
			_data = _defaults;
		}
		protected internal override bool Compare(TriggerConfigSettingsData data, TriggerConfigSettingsData defaults)
		{
			// ValueType.Equals compares all four fields, so true means every trigger value matches
			// its default.
			return data.Equals(defaults);
		}
		internal TriggerConfigSettingsData Data()
		{
			// Returns a copy of the struct; changing the returned value does not affect this
			// section.
			return _data;
		}
	}
}
