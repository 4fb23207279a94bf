using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>   Collection of motor device settings for the KVS motor. </summary>
    public class KVSMotorSettingsCollection : KinesisMotorDeviceSettingsCollection
    {
        #region Object Public Methods |

        /// <summary> Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.KVSMotorSettingsCollection class </summary>
        ///
        /// <param name="settingsState">    State of the settings. </param>
        public KVSMotorSettingsCollection(DeviceSettingsDetails settingsState) :
            base(settingsState, new ThorlabsMotorPhysicalSettings(), false)
        {
            //  Override the Rotation Settings Movement Mode to the linear range
            RotationalSettings rotatorSettings = GetSettings(DeviceSettingsSectionIDs.RotationSettings) as RotationalSettings;

            //  Set the movement mode
            if (null != rotatorSettings)
            {
                // This collection uses the rotational section but always starts in linear-range
                // movement mode; a file read afterwards can still replace it.
                rotatorSettings.MovementMode = RotationalSettings.MOT_MovementModes.LinearRange;
            }

            // Add the new Settings
            AddSettings(DeviceSettingsSectionIDs.DCServoSettings, new DCServoSettings());
            // The track-settle section is the only one merged with the caller's mergeMode rather
            // than a fixed mode.
            AddSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, new BrushlessTrackSettleSettings());
            AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
        }

        /// <summary> Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.KVSMotorSettingsCollection class </summary>
        ///
        /// <param name="settingsState">    State of the settings. </param>
        /// <param name="source">           Source for the. </param>
        public KVSMotorSettingsCollection(DeviceSettingsDetails settingsState,
            KVSMotorSettingsCollection source) :
            base(settingsState, source)
        {
        }

        /// <summary>   Finaliser. </summary>
        ~KVSMotorSettingsCollection()
        {
        }

        /// <summary>   This method calls DeviceSettingsManager RegisterDeviceSettingsFactory </summary>
        ///
        /// <param name="deviceTypeId"> Id of the device type. </param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(
                deviceTypeId,
                ConstructDeviceSettings);
        }

        /// <summary>   This method returns constructed device type DeviceSettings  </summary>
        ///
        /// <param name="settingsState">    State of the settings. </param>
        ///
        /// <returns>   The newly constructed device type DeviceSettings   </returns>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            // Every new instance gets the linear-range mode and the three added sections from this
            // constructor.
            return new KVSMotorSettingsCollection(settingsState);
        }

        /// <summary>   This method returns a clone  </summary>
        ///
        /// <param name="settingsState">    State of the settings. </param>
        ///
        /// <returns>   The clone  </returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // The copy constructor skips the movement-mode change and adds no sections; it relies
            // on the base to copy the source's sections.
            return new KVSMotorSettingsCollection(settingsState, this);
        }

        /// <summary>   Reads the settings. </summary>
        ///
        /// <param name="xmlElement">   [in,out] XML element. </param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            { // Read base max travel
                // The base sections are read before the servo and track-settle sections; the
                // encoder section is not read here.
                base.ReadSettings(xmlElement);

                // Servo Settings
                DCServo().ReadSettings(xmlElement);
                // A null section here throws, which the catch below logs, and the velocity check
                // after it is then skipped.
                BrushlessTrackSettle().ReadSettings(xmlElement);

                //
                // Check the drive array of the velocity line to make sure the settings are safe
                // Fix bad entries
                //
                ValidateDriveArrayVelocities();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller cannot tell a failed read
                // from a successful one.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }

        /// <summary>   Writes the settings. </summary>
        ///
        /// <param name="xmlElement">   [in,out] XML element </param>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // Write out the base max travel
                base.WriteSettings(xmlElement);

                // Servo Settings
                DCServo().WriteSettings(xmlElement);
                // Only the servo and track-settle sections are written besides the base ones.
                BrushlessTrackSettle().WriteSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", ex);
            }
        }

        /// <summary>   Reads the override settings. </summary>
        ///
        /// <param name="xmlElement">   [in,out] XML element </param>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // The base overrides are read first, then the servo overrides.
                base.ReadOverrideSettings(xmlElement);

                // Load Servo Overrides
                DCServo().ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", ex);
            }
        }

        /// <summary>   Writes the override settings. </summary>
        ///
        /// <param name="xmlElement">       [in,out] XML element </param>
        /// <param name="defaultSettings">  The default settings. </param>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // If the defaults are null or of another collection type, nothing is written, not
                // even the base overrides.
                KVSMotorSettingsCollection kvsMotorDevSettings = defaultSettings as KVSMotorSettingsCollection;

                if (kvsMotorDevSettings == null)
                {
                    // Returning here skips both the servo and the base override writes.
                    return;
                }

                //  Write out the Overriden Servo Settings
                DCServo().WriteOverrideSettings(xmlElement, kvsMotorDevSettings.DCServo());

                //  Write out the base overrides
                base.WriteOverrideSettings(xmlElement, defaultSettings);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", ex);
            }
        }

        /// <summary>   Merges. </summary>
        ///
        /// <param name="deviceSettings">   The device settings. </param>
        /// <param name="mergeOption">      The merge option. </param>
        /// <param name="mergeMode">        The merge mode. </param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.DCServoSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            // Uses the mergeMode the caller passed in, whereas the other sections always use
            // MergeLoadedSettings.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        #endregion Methods

        #region KCubeMotorSettingsCollection Methods

        /// <summary>   Thorlabs motor physical. </summary>
        ///
        /// <returns>   null if it fails, else a ThorlabsMotorPhysicalSettings. </returns>
        public ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical()
        {
            return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as ThorlabsMotorPhysicalSettings;
        }

        /// <summary>   Direct current servo. </summary>
        ///
        /// <returns>   null if it fails, else a DCServoSettings. </returns>
        public DCServoSettings DCServo()
        {
            return GetSettings(DeviceSettingsSectionIDs.DCServoSettings) as DCServoSettings;
        }

        /// <summary>   Brushless track settle. </summary>
        ///
        /// <returns>   null if it fails, else a BrushlessTrackSettleSettings. </returns>
        public BrushlessTrackSettleSettings BrushlessTrackSettle()
        {
            return GetSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings) as BrushlessTrackSettleSettings;
        }
        #endregion //KCubeMotorSettingsCollection Methods
    }
}
