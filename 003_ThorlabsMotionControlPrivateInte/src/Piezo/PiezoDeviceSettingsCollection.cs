using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
	/// <summary>
	/// Abstract container for the piezo settings sections, each stored under its section ID in the
	/// base class.
	/// </summary>
	public abstract class PiezoDeviceSettingsCollection : DeviceSettings
	{
		#region Constructors
		/// <summary>
		/// Control, display, input-source and output-voltage sections always exist; feedback-loop
		/// and hub-input sections are added only through the Create methods, so their accessors can
		/// return null.
		/// </summary>
		protected internal PiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState, decimal defaultMaxOutputVoltage)
			: base(settingsState)
		{
			AddSettings(DeviceSettingsSectionIDs.PiezoControlSettings, new ControlSettings());
			AddSettings(DeviceSettingsSectionIDs.PiezoDisplaySettings, new DisplaySettings());
			AddSettings(DeviceSettingsSectionIDs.PiezoInputSourceSettings, new InputSourceSettings());
			// The output-voltage section is the only one that takes a per-device value, the
			// default maximum output voltage supplied by the derived class.
			AddSettings(DeviceSettingsSectionIDs.PiezoOutputVoltageSettings, new OutputVoltageRangeSettings(defaultMaxOutputVoltage));
		}

		/// <summary>
		/// Copy constructor: the sections come from the base copy of source, so none are added
		/// here.
		/// </summary>
		protected internal PiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState, PiezoDeviceSettingsCollection source)
			: base(source, settingsState)
		{
		}

		#region Destructor

		~PiezoDeviceSettingsCollection()
		{
		}

		#endregion

		#endregion

		#region Public methods
		/// <summary>
		/// Reads each section from the same element in a fixed order, control first and hub input
		/// last; the optional sections are skipped when absent.
		/// </summary>
		internal override void ReadSettings(XmlElement xmlElement)
		{
			// Any exception is logged and swallowed, so sections read before the failure keep
			// their new values while the rest keep their old ones.
			try
			{
				// update version number regardless
				InternalVersion = 0;

				base.ReadSettings(xmlElement);
				// read control settings
				Control().ReadSettings(xmlElement);

				// read display settings
				Display().ReadSettings(xmlElement);

				// read Feedback loop settings
				if(FeedbackLoop() != null)
				{
					// Null check needed because the feedback section exists only after
					// CreateFeedbackLoopSettings.
					FeedbackLoop().ReadSettings(xmlElement);
				}

				// read Input Source (and potential Hub Input Source) settings
				InputSource().ReadSettings(xmlElement);

				// read Output Voltage Range settings
				OutputVoltageRange().ReadSettings(xmlElement);

				// read Hub Input Source settings
				if (HubInputSource() != null)
				{
					// Null check needed because the hub section exists only after
					// CreateHubInputMode.
					HubInputSource().ReadSettings(xmlElement);
				}
			}
			catch (Exception ex)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
			}
		}

		/// <summary>
		/// Writes in the same section order as ReadSettings; a failure is logged and the element
		/// may be left partly written.
		/// </summary>
		internal override void WriteSettings(XmlElement xmlElement)
		{
			try
			{
				// update version number regardless
				InternalVersion = 0;

				base.WriteSettings(xmlElement);
				// write control settings
				Control().WriteSettings(xmlElement);

				// write display settings
				Display().WriteSettings(xmlElement);

				// write feedback loop settings
				if(FeedbackLoop() != null)
				{
					FeedbackLoop().WriteSettings(xmlElement);
				}

				// write InputSource and potential Hub Input Source settings
				InputSource().WriteSettings(xmlElement);

				// write Output Voltage Range settings
				OutputVoltageRange().WriteSettings(xmlElement);

				// write Hub Input Source settings
				if (HubInputSource() != null)
				{
					HubInputSource().WriteSettings(xmlElement);
				}
			}
			catch (Exception ex)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
			}
		}

		/// <summary>
		/// Same order and null checks as ReadSettings, applied through each section's override
		/// read.
		/// </summary>
		internal override void ReadOverrideSettings(XmlElement xmlElement)
		{
			try
			{
				// update version number regardless
				InternalVersion = 0;

				base.ReadOverrideSettings(xmlElement);
				// read control settings
				Control().ReadOverrideSettings(xmlElement);

				// read display settings
				Display().ReadOverrideSettings(xmlElement);

				// read Feedback loop settings
				if(FeedbackLoop() != null)
				{
					FeedbackLoop().ReadOverrideSettings(xmlElement);
				}

				// read Input Source (and potential Hub Input Source) settings
				InputSource().ReadOverrideSettings(xmlElement);

				// read Output Voltage Range settings
				OutputVoltageRange().ReadOverrideSettings(xmlElement);

				// read Hub Input Source settings
				if (HubInputSource() != null)
				{
					HubInputSource().ReadOverrideSettings(xmlElement);
				}
			}
			catch (Exception ex)
			{
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", ex);
			}
		}

		/// <summary>
		/// Each section writes its overrides against the matching section of defaultSettings.
		/// </summary>
		internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
		{
			try
			{
				// update version number regardless
				InternalVersion = 0;

				// When defaultSettings is not a piezo collection, nothing is written, not even the
				// base part.
				PiezoDeviceSettingsCollection defaultSettingsPiezo = defaultSettings as PiezoDeviceSettingsCollection;
				if (defaultSettingsPiezo == null)
					return;

				base.WriteOverrideSettings(xmlElement, defaultSettings);

				// write control settings
				Control().WriteOverrideSettings(xmlElement, defaultSettingsPiezo.Control());
				// write display settings
				Display().WriteOverrideSettings(xmlElement, defaultSettingsPiezo.Display());
				// write feedback loop settings
				if(FeedbackLoop() != null)
				{
					// If this collection has a feedback section but the defaults do not, null is
					// passed as that section's default.
					FeedbackLoop().WriteOverrideSettings(xmlElement, defaultSettingsPiezo.FeedbackLoop());
				}

				// write InputSource and potential Hub Input Source settings
				InputSource().WriteOverrideSettings(xmlElement, defaultSettingsPiezo.InputSource());

				// write Output Voltage Range settings
				OutputVoltageRange().WriteOverrideSettings(xmlElement, defaultSettingsPiezo.OutputVoltageRange());

				// write Hub Input Source settings
				if (HubInputSource() != null)
				{
					HubInputSource().WriteOverrideSettings(xmlElement, defaultSettingsPiezo.HubInputSource());
				}
			}
			catch (Exception ex)
			{
				// Uses the same event group and message as WriteSettings, so the two failures
				// cannot be told apart in the log.
				EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
			}
		}

		/// <summary>
		/// Merge the specified DeviceSettings
		/// </summary>
		public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
		{
			// Every section is merged with MergeLoadedSettings whatever mergeMode says; mergeMode
			// is never used.
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoControlSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			// The optional feedback and hub sections are listed too, even when this collection
			// lacks them.
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoFeedbackSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoInputSourceSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoHubInputSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
			MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoOutputVoltageSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Access Method for the Piezo Control Settings.
		/// </summary>
		public ControlSettings Control()
		{
			return GetSettings(DeviceSettingsSectionIDs.PiezoControlSettings) as ControlSettings;
		}

		/// <summary>
		/// Access Method for the Piezo Display Settings.
		/// </summary>
		public DisplaySettings Display()
		{
			return GetSettings(DeviceSettingsSectionIDs.PiezoDisplaySettings) as DisplaySettings;
		}

		/// <summary>
		/// Access Method for the Feedback Loop Settings.
		/// </summary>
		public FeedbackLoopSettings FeedbackLoop()
		{
			return GetSettings(DeviceSettingsSectionIDs.PiezoFeedbackSettings) as FeedbackLoopSettings;
		}

		/// <summary>
		/// Access Method for the Hub Input Source Settings.
		/// </summary>
		/// <returns></returns>
		public HubInputSourceSettings HubInputSource()
		{
			return GetSettings(DeviceSettingsSectionIDs.PiezoHubInputSettings) as HubInputSourceSettings;
		}

		/// <summary>
		/// Access Method for the Source Output options.
		/// </summary>
		public InputSourceSettings InputSource()
		{
			return GetSettings(DeviceSettingsSectionIDs.PiezoInputSourceSettings) as InputSourceSettings;
		}

		/// <summary>
		/// Access Method to the OutputVoltageRangeSettings.
		/// </summary>
		/// <returns></returns>
		public OutputVoltageRangeSettings OutputVoltageRange()
		{
			return GetSettings(DeviceSettingsSectionIDs.PiezoOutputVoltageSettings) as OutputVoltageRangeSettings;
		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// Idempotent: adds the hub section only once and returns the existing one on later calls.
		/// </summary>
		protected internal HubInputSourceSettings CreateHubInputMode()
		{
			if (HubInputSource() == null)
			{
				AddSettings(DeviceSettingsSectionIDs.PiezoHubInputSettings, new HubInputSourceSettings());
			}
			return HubInputSource();
		}

		/// <summary>
		/// Idempotent: adds the feedback section only once and returns the existing one on later
		/// calls.
		/// </summary>
		protected internal FeedbackLoopSettings CreateFeedbackLoopSettings()
		{
			if (FeedbackLoop() == null)
			{
				AddSettings(DeviceSettingsSectionIDs.PiezoFeedbackSettings, new FeedbackLoopSettings());
			}
			return FeedbackLoop();
		}

		#endregion
	}
}
