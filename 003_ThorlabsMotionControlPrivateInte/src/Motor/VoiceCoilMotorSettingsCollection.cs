using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>   Collection of motor device settings for the voice coil. </summary>
    public class VoiceCoilMotorSettingsCollection : KinesisMotorDeviceSettingsCollection
    {
        #region Object Public Methods |

        /// <summary>   Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.VoiceCoilMotorSettingsCollection class </summary>
        ///
        /// <param name="settingsState">    State of the settings. </param>
        public VoiceCoilMotorSettingsCollection(DeviceSettingsDetails settingsState) :
            base(settingsState, new ThorlabsMotorPhysicalSettings(), false)
        {
            // Add the new Settings
            AddSettings(DeviceSettingsSectionIDs.DCServoSettings, new DCServoSettings());
            // The encoder section is added here and merged, but ReadSettings and WriteSettings
            // below do not pass it through.
            AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
            // The scan section must be registered here, otherwise ScanSettings() returns null and
            // reading or writing fails inside the try block.
            AddSettings(DeviceSettingsSectionIDs.VoiceCoilScan, new VoiceCoilScanSettings());
        }

        /// <summary>   Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.VoiceCoilMotorSettingsCollection class </summary>
        ///
        /// <param name="settingsState">    State of the settings. </param>
        /// <param name="source">           Source for the. </param>
        public VoiceCoilMotorSettingsCollection(DeviceSettingsDetails settingsState,
            VoiceCoilMotorSettingsCollection source) :
            base(settingsState, source)
        {
        }

        /// <summary>   Finaliser. </summary>
        ~VoiceCoilMotorSettingsCollection()
        {
        }

        /// <summary>   This method calls DeviceSettingsManager RegisterDeviceSettingsFactory </summary>
        ///
        /// <param name="deviceTypeId">     Id of the device type. </param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // The device type id is mapped to ConstructDeviceSettings, so every settings object
            // for that type is built with the three sections added above.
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
            return new VoiceCoilMotorSettingsCollection(settingsState);
        }

        /// <summary>   This method returns a clone  </summary>
        ///
        /// <param name="settingsState">    State of the settings. </param>
        ///
        /// <returns>   The clone  </returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // The copy constructor passes the source to the base class and adds no sections of its
            // own.
            return new VoiceCoilMotorSettingsCollection(settingsState, this);
        }

        /// <summary>   Reads the settings. </summary>
        ///
        /// <param name="xmlElement">   [in,out] XML element. </param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            { // Read base max travel
                // The base sections are read first; the servo and scan sections are then read from
                // the same element.
                base.ReadSettings(xmlElement);

                // Servo Settings
                DCServo().ReadSettings(xmlElement);

                // Scan Settings
                ScanSettings().ReadSettings(xmlElement);

                //
                // Check the drive array of the velocity line to make sure the settings are safe
                // Fix bad entries
                //
                ValidateDriveArrayVelocities();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so sections read before the failure keep
                // their new values and later ones keep their old values.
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
                
                // Scan Settings
                ScanSettings().WriteSettings(xmlElement);

            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown, so a failed write can leave a partly written
                // element.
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
                // Only the base overrides are read here; the servo and scan sections read no
                // overrides.
                base.ReadOverrideSettings(xmlElement);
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
                // If the defaults come from another collection type, no overrides are written at
                // all.
                if (!(defaultSettings is VoiceCoilMotorSettingsCollection))
                {
                    return;
                }

                //  Write out the base overrides
                base.WriteOverrideSettings(xmlElement, defaultSettings);
            }
            catch (Exception ex)
            {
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
            // After the base merge, each section is merged here with MergeLoadedSettings no matter
            // which mergeMode was passed in.
            base.Merge(deviceSettings, mergeOption, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.DCServoSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.VoiceCoilScan, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        #endregion Methods

        #region KCubeMotorSettingsCollection Methods

        /// <summary>   Thorlabs motor physical. </summary>
        ///
        /// <returns>   null if it fails, else a ThorlabsMotorPhysicalSettings. </returns>
        public ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical()
        {
            // Each accessor returns null if the section is missing or has another type.
            return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as ThorlabsMotorPhysicalSettings;
        }

        /// <summary>   Direct current servo. </summary>
        ///
        /// <returns>   null if it fails, else a DCServoSettings. </returns>
        public DCServoSettings DCServo()
        {
            return GetSettings(DeviceSettingsSectionIDs.DCServoSettings) as DCServoSettings;
        }

        /// <summary>   Scan settings. </summary>
        ///
        /// <returns>   null if it fails, else a VoiceCoilScanSettings. </returns>
        public VoiceCoilScanSettings ScanSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.VoiceCoilScan) as VoiceCoilScanSettings;
        }
        #endregion //KCubeMotorSettingsCollection Methods
    }
}
