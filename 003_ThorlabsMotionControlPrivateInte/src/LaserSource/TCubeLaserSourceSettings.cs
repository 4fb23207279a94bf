using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
  /// <summary>
  /// TCubeLaserSource Device Settings.
  /// </summary>
  public class TCubeLaserSourceSettings : DeviceSettings
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TCubeLaserSourceSettings"/> class.
		/// </summary>
		/// <param name="settingsState">State of the settings.</param>
		protected internal TCubeLaserSourceSettings(DeviceSettingsDetails settingsState)
			: base(settingsState)
		{
			// Add the settings sections.
			AddSettings(DeviceSettingsSectionIDs.LaserControlSettings, new ControlSettings());
			// DisplayIntensity reads the LaserDisplaySettings section and DisplayMode reads
			// LaserDisplayModeSetting; keep these IDs in step with the accessors below.
			AddSettings(DeviceSettingsSectionIDs.LaserDisplaySettings, new DisplaySettings());
			AddSettings(DeviceSettingsSectionIDs.LaserDisplayModeSetting, new DisplayModeSettings());
			AddSettings(DeviceSettingsSectionIDs.LaserInputSourceSettings, new InputSourceSettings());
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="TCubeLaserSourceSettings"/> class.
    /// </summary>
    /// <param name="settingsState">State of the settings.</param>
    /// <param name="source">Source of the Settings.</param>
    protected internal TCubeLaserSourceSettings(DeviceSettingsDetails settingsState, TCubeLaserSourceSettings source)
			: base(source, settingsState)
		{
		}
		#endregion

		#region Finalizers

		/// <summary>
		/// Finalizes an instance of the <see cref="TCubeLaserSourceSettings"/> class.
		/// </summary>
		~TCubeLaserSourceSettings()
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
			// Registers the static factory so the manager can build this settings type from a
			// device type ID.
			DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
		}

		/// <summary>
		/// Constructs the device settings.
		/// </summary>
		/// <param name="settingsState">State of the settings.</param>
		/// <returns>DeviceSettings.</returns>
		public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
		{
			return new TCubeLaserSourceSettings(settingsState);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Clones the specified settings state.
		/// </summary>
		/// <param name="settingsState">State of the settings.</param>
		/// <returns>DeviceSettings.</returns>
		public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
		{
			// The clone gets the new settings state but copies every section from this instance
			// through the base constructor.
			return new TCubeLaserSourceSettings(settingsState, this);
		}

		/// <summary>
		/// Reads the settings.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		internal override void ReadSettings(XmlElement xmlElement)
		{
			// Sections are read in a different order from the one they were added in; an exception
			// in one stops the rest and is only logged.
			try
			{
				Control().ReadSettings(xmlElement);

				DisplayMode().ReadSettings(xmlElement);
				DisplayIntensity().ReadSettings(xmlElement);
				InputSource().ReadSettings(xmlElement);
			}
			catch (Exception exception)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ",
					exception);
			}
		}

		/// <summary>
		/// Writes the settings.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		internal override void WriteSettings(XmlElement xmlElement)
		{
			// Write order matches read order; an exception leaves the element partly written and
			// is logged, not rethrown.
			try
			{
				Control().WriteSettings(xmlElement);
				DisplayMode().WriteSettings(xmlElement);
				DisplayIntensity().WriteSettings(xmlElement);
				InputSource().WriteSettings(xmlElement);
			}
			catch (Exception exception)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ",
					exception);
			}
		}

		/// <summary>
		/// Reads the override settings.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		internal override void ReadOverrideSettings(XmlElement xmlElement)
		{
			// This uses the ReadOverrideSettings event group but the same log text as
			// ReadSettings.
			try
			{
				Control().ReadOverrideSettings(xmlElement);

				DisplayMode().ReadOverrideSettings(xmlElement);
				DisplayIntensity().ReadOverrideSettings(xmlElement);
				InputSource().ReadOverrideSettings(xmlElement);
			}
			catch (Exception exception)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ",
					exception);
			}
		}

		/// <summary>
		/// Writes the override settings.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		/// <param name="defaultSettings">The default settings.</param>
		internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
		{
			try
			{
				// InternalVersion is zeroed before the type check, so it changes even when nothing
				// is written.
				InternalVersion = 0;

				TCubeLaserSourceSettings settings = defaultSettings as TCubeLaserSourceSettings;

				// Defaults of any other type write no override values at all.
				if (settings == null) return;

				Control().WriteOverrideSettings(xmlElement, settings.Control());

				DisplayMode().WriteOverrideSettings(xmlElement, settings.DisplayMode());
				DisplayIntensity().WriteOverrideSettings(xmlElement, settings.DisplayIntensity());
				InputSource().WriteOverrideSettings(xmlElement, settings.InputSource());
			}
			catch (Exception exception)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ",
					exception);
			}
		}


		/// <summary>
		/// When the device settings are merged into the current settings, this method determines how both settings are to be combined.
		/// This device merges each of its settings sections into the current settings.
		/// </summary>
		/// <param name="deviceSettings">deviceSettings to be merged into this.</param>
		/// <param name="mergeOption">Controls whether the local store settings, application settings or file settings override the values.</param>
		/// <param name="mergeMode">Indicates whether default or user loaded settings are merged.</param>
		public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
		{
			// The mergeMode argument is ignored; all four sections are merged as loaded settings.
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserControlSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserDisplayModeSetting,DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserInputSourceSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
		}

		#endregion

		#region API Settings
		/// <summary>
		/// Each accessor returns null when its section is absent or of another type.
		/// </summary>
		public ControlSettings Control()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserControlSettings) as ControlSettings;
		}
		public DisplaySettings DisplayIntensity()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserDisplaySettings) as DisplaySettings;
		}
		public DisplayModeSettings DisplayMode()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserDisplayModeSetting) as DisplayModeSettings;
		}
		public InputSourceSettings InputSource()
		{
			return GetSettings(DeviceSettingsSectionIDs.LaserInputSourceSettings) as InputSourceSettings;
		}
		#endregion
	}   // TCubeLaserSourceSettings
}
