/*
 * Builds the settings collection for an integrated XY stage by extending the DC motor collection
 * with trigger config, trigger params and encoder sections. It also switches the base's rotation
 * section, when there is one, to LinearRange movement. A static registration hands
 * ConstructDeviceSettings to the settings manager for a device type ID. ReadSettings,
 * WriteSettings and the two override methods each run the base step first and then the two trigger
 * sections, logging any exception under event group 1073 instead of throwing it. Merge runs the
 * base merge, then merges the three added sections.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor {
	public class IntegratedXYStageSettingsCollection : DCMotorSettingsCollection
	{
		#region	"  Constructors, copy, and destructor"

		public IntegratedXYStageSettingsCollection( Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState )
			: base( settingsState ) {

			// The base constructor has already run, so its sections can be looked up here. The
			// pattern test is false when the section is missing or of another type, so no
			// exception is thrown.
			if( GetSettings( DeviceSettingsSectionIDs.RotationSettings ) is RotationalSettings rotSettings ) {
				rotSettings.MovementMode = RotationalSettings.MOT_MovementModes.LinearRange;
			}

			// These sections are added only in this constructor.
			AddSettings( DeviceSettingsSectionIDs.KCubeTriggerConfig, new KinesisTriggerConfigSettings() );
			AddSettings( DeviceSettingsSectionIDs.KCubeTriggerParams, new KinesisTriggerParamsSettings() );
			AddSettings( DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings() );
		}

		/// <summary>
		/// Relies entirely on the base copy constructor; no sections are added and no movement mode
		/// is set here.
		/// </summary>
		public IntegratedXYStageSettingsCollection( Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState, IntegratedXYStageSettingsCollection source )
			: base( settingsState, source ) {
		}

		~IntegratedXYStageSettingsCollection() {
		}

		/// <summary>
		/// Stores ConstructDeviceSettings in the manager as the factory for deviceTypeId.
		/// </summary>
		public static void RegisterDeviceSettingsFactory( uint deviceTypeId ) {
			Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory( deviceTypeId, ConstructDeviceSettings );
		}

		public static Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings ConstructDeviceSettings( Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState ) {
			return new IntegratedXYStageSettingsCollection( settingsState );
		}
		#endregion

		#region	"  DeviceSettings Interface"

		/// <summary>
		/// Builds a copy through the copy constructor, using the given settingsState and this
		/// collection as the source.
		/// </summary>
		public override Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings Clone( Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState ) {
			return new IntegratedXYStageSettingsCollection( settingsState, this );
		}

		/// <summary>
		/// The steps run in order, so an exception in the base read skips both trigger reads. The
		/// exception is logged and not rethrown, so the caller sees no failure.
		/// </summary>
		internal override void ReadSettings( XmlElement xmlElement ) {
			try {
				base.ReadSettings( xmlElement );

				TriggerConfig().ReadSettings( xmlElement );
				TriggerParams().ReadSettings( xmlElement );
			}
			catch( Exception e ) {
				EventLogManager.DefaultLogger.RecordError( Logging.EventGroupId( 1073 ), "ReadSettings failed: ", e );
			}
		}

		internal override void WriteSettings( XmlElement xmlElement ) {
			try {
				base.WriteSettings( xmlElement );

				TriggerConfig().WriteSettings( xmlElement );
				TriggerParams().WriteSettings( xmlElement );
			}
			catch( Exception e ) {
				EventLogManager.DefaultLogger.RecordError( Logging.EventGroupId( 1073 ), "WriteSettings failed: ", e );
			}
		}

		internal override void ReadOverrideSettings( XmlElement xmlElement ) {
			try {
				base.ReadOverrideSettings( xmlElement );

				TriggerConfig().ReadOverrideSettings( xmlElement );
				TriggerParams().ReadOverrideSettings( xmlElement );
			}
			catch( Exception e ) {
				EventLogManager.DefaultLogger.RecordError( Logging.EventGroupId( 1073 ), "ReadOverrideSettings failed: ", e );
			}
		}

		/// <summary>
		/// Returns without writing anything, not even the base values, when defaultSettings is null
		/// or is not this collection type. Otherwise, each trigger section is written against the
		/// matching section of the defaults.
		/// </summary>
		internal override void WriteOverrideSettings( XmlElement xmlElement, Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings defaultSettings ) {
			try {
				if( defaultSettings is IntegratedXYStageSettingsCollection defaults == false ) {
					return;
				}

				base.WriteOverrideSettings( xmlElement, defaultSettings );

				TriggerConfig().WriteOverrideSettings( xmlElement, defaults.TriggerConfig() );
				TriggerParams().WriteOverrideSettings( xmlElement, defaults.TriggerParams() );
			}
			catch( Exception e ) {
				EventLogManager.DefaultLogger.RecordError( Logging.EventGroupId( 1073 ), "WriteOverrideSettings failed: ", e );
			}
		}

		public override void Merge( Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode ) {
			// The base merge runs first with the caller's mergeMode.
			base.Merge( deviceSettings, mergeOption, mergeMode );

			// All three sections are always merged with MergeLoadedSettings, whatever mergeMode the
			// caller passed.
			MergeSettings( deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings );
			MergeSettings( deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerParams, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings );
			MergeSettings( deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings );
		}

		#endregion

		/// <summary>
		/// The result is null when the section is missing or of another type. A null result here
		/// makes the calls above throw inside their try blocks, where the exception is logged.
		/// </summary>
		public KinesisTriggerConfigSettings TriggerConfig() { return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig) as KinesisTriggerConfigSettings; }
		public KinesisTriggerParamsSettings TriggerParams() { return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerParams) as KinesisTriggerParamsSettings; }
	}
}
