/*
 * Builds the settings object for one laser source device from five named sections and passes every
 * persistence and merge call on to them. The first constructor creates the five sections, the copy
 * constructor hands the source to the base, and the static factory registered with
 * DeviceSettingsManager builds new instances on demand. ReadSettings, WriteSettings and their
 * override forms call the sections in a fixed order inside one try block, so an exception in one
 * section is logged and the sections after it are skipped. The five typed accessors fetch sections
 * back by their section IDs.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
	/// <summary>
	/// KCubeLaserSource Device Settings.
	/// </summary>
	public class KCubeLaserSourceSettings : DeviceSettings
	{
		#region Constructors
		/// <summary>
		/// Each section is stored under the section ID its accessor below uses;
		/// LaserControlSettings holds a ControlSettings while LaserOPModeSettings holds a
		/// LaserControlSettings, so the IDs and type names don't line up one-to-one.
		/// </summary>
		protected internal KCubeLaserSourceSettings(DeviceSettingsDetails settingsState)
			: base(settingsState)
		{
			// Add the settings sections.
			AddSettings(DeviceSettingsSectionIDs.LaserControlSettings, new ControlSettings());
			AddSettings(DeviceSettingsSectionIDs.LaserInputSourceSettings, new InputSourceSettings());
			AddSettings(DeviceSettingsSectionIDs.LaserMMISettings, new MMISettings());
			AddSettings(DeviceSettingsSectionIDs.LaserTrigIOSettings, new TriggerConfigSettings());
			AddSettings(DeviceSettingsSectionIDs.LaserOPModeSettings, new LaserControlSettings());
		}

		/// <summary>
		/// Adds no sections itself; what the copy holds is whatever the base constructor takes from
		/// source.
		/// </summary>
		protected internal KCubeLaserSourceSettings(DeviceSettingsDetails settingsState, KCubeLaserSourceSettings source)
			: base(source, settingsState)
		{
		} 
		#endregion

		#region Finalizers
		~KCubeLaserSourceSettings()
		{
		} 
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Registers the device settings factory.
		/// It registers the factory function for devices of the given device type id.
		/// </summary>
		/// <param name="deviceTypeId">The device type identifier.</param>
		public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
		{
			// The manager keeps ConstructDeviceSettings as the factory for this type id, so it can
			// build fresh instances without naming this class.
			DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
		}

		public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
		{
			return new KCubeLaserSourceSettings(settingsState);
		} 
		#endregion

		#region Public Methods
		public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
		{
			// The clone is built through the copy constructor, so it gets the new settingsState
			// and whatever the base copies from this instance.
			return new KCubeLaserSourceSettings(settingsState, this);
		} 
		#endregion

		#region Protected Methods
		internal override void ReadSettings(XmlElement xmlElement)
		{
			try
			{
				// The order is InputSource, Control, MMI, TriggerIO, OPMode; if InputSource
				// throws, none of the other four is read.
				InputSource().ReadSettings(xmlElement);
				Control().ReadSettings(xmlElement);
				MMI().ReadSettings(xmlElement);
				TriggerIO().ReadSettings(xmlElement);
				OPMode().ReadSettings(xmlElement);
			}
			catch (Exception exception)
			{
				// The exception is logged and not rethrown, so callers get no signal that some
				// sections may still hold their previous values.
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ",
					exception);
			}
		}

		internal override void WriteSettings(XmlElement xmlElement)
		{
			try
			{
				InputSource().WriteSettings(xmlElement);
				Control().WriteSettings(xmlElement);
				MMI().WriteSettings(xmlElement);
				TriggerIO().WriteSettings(xmlElement);
				OPMode().WriteSettings(xmlElement);
			}
			catch (Exception exception)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ",
					exception);
			}
		}

		internal override void ReadOverrideSettings(XmlElement xmlElement)
		{
			try
			{
				InputSource().ReadOverrideSettings(xmlElement);
				Control().ReadOverrideSettings(xmlElement);
				MMI().ReadOverrideSettings(xmlElement);
				TriggerIO().ReadOverrideSettings(xmlElement);
				OPMode().ReadOverrideSettings(xmlElement);
			}
			catch (Exception exception)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ",
					exception);
			}
		}

		internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
		{
			try
			{
				// InternalVersion is reset before the type check, so it is zeroed even when the
				// method returns early.
				InternalVersion = 0;

				// With defaults of another settings type, the as cast gives null and nothing is
				// written.
				KCubeLaserSourceSettings settings = defaultSettings as KCubeLaserSourceSettings;
				if (settings == null)
					return;

				// Each section writes against its counterpart in the default settings, paired by
				// accessor.
				InputSource().WriteOverrideSettings(xmlElement, settings.InputSource());
				Control().WriteOverrideSettings(xmlElement, settings.Control());
				MMI().WriteOverrideSettings(xmlElement, settings.MMI());
				TriggerIO().WriteOverrideSettings(xmlElement, settings.TriggerIO());
				OPMode().WriteOverrideSettings(xmlElement, settings.OPMode());
			}
			catch (Exception exception)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ",
					exception);
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// When the device settings are merged into the current settings, this method determines how both settings are to be combined.
		/// This device merges each of its settings sections into the current settings.
		/// </summary>
		/// <param name="deviceSettings">deviceSettings to be merged into this.</param>
		/// <param name="mergeOption">Controls whether the local store settings, application settings or file settings override the values.</param>
		/// <param name="mergeMode">Indicates whether default or user loaded settings are merged.</param>
		public override void Merge(DeviceSettings deviceSettings,
			DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption,
			DeviceSettingsSectionBase.MergeMode mergeMode)
		{
			// Every section is merged with MergeLoadedSettings as its mode; the mergeMode argument
			// is not passed on.
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserInputSourceSettings,
				DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserControlSettings,
				DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserMMISettings,
				DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserTrigIOSettings,
				DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserOPModeSettings,
				DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
		} 
		#endregion

		#region API Settings
		public InputSourceSettings InputSource()
		{
			// The as cast gives null if the ID has no section or holds another type; the first
			// constructor adds a matching InputSourceSettings, so instances built by it return a
			// section here.
			return GetSettings(DeviceSettingsSectionIDs.LaserInputSourceSettings) as InputSourceSettings;
		}
		public ControlSettings Control()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserControlSettings) as ControlSettings;
		}
		public MMISettings	MMI()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserMMISettings) as MMISettings;
		}
		public TriggerConfigSettings TriggerIO()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserTrigIOSettings) as TriggerConfigSettings;
		}
		public LaserControlSettings OPMode()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserOPModeSettings) as LaserControlSettings;
		} 
		#endregion
	}		// KCubeLaserSourceSettings
}
