/*
 * Provides the settings collection for TCube DC servo devices, adding no sections beyond those of
 * the DC motor base collection. Its constructors, factory registration and Clone follow the same
 * pattern as the other motor collections. The read, write and override methods only wrap the base
 * calls in try blocks that log failures instead of rethrowing them. WriteOverrideSettings also
 * requires the defaults to be of this same type before delegating.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using static Thorlabs.MotionControl.PrivateInternal.Internal.DeviceSettingsSectionBase;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Encapsulates all settings sections for TCube DC Servo motor devices.
    /// This currently only consists of the following section:
    /// - Motor specific settings.
    /// </summary>
    public class TCubeDCServoMotorSettingsCollection : DCMotorSettingsCollection
    {
        #region Construction

        /// <summary>
        /// All sections come from the base constructor; nothing is added here.
        /// </summary>
        public TCubeDCServoMotorSettingsCollection(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
        }

        /// <summary>
        /// Used by Clone; the base constructor given the source builds the contents.
        /// </summary>
        public TCubeDCServoMotorSettingsCollection(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState, TCubeDCServoMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }

        ~TCubeDCServoMotorSettingsCollection()
        {
        }
        #endregion

        #region Static Methods
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // Registers ConstructDeviceSettings with the shared manager instance as the factory
            // for deviceTypeId.
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings ConstructDeviceSettings(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
        {
            return new TCubeDCServoMotorSettingsCollection(settingsState);
        }

        #endregion

        #region Methods

        public override Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings Clone(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
        {
            // Builds the copy through the copy constructor, with this instance as its source and
            // the new settings state.
            return new TCubeDCServoMotorSettingsCollection(settingsState, this);
        }


        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // Any exception from the base read is logged and swallowed, so callers cannot tell
                // a failed read from a successful one.
                base.ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", e);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", e);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings defaultSettings)
        {
            try
            {
                // A null or differently typed defaults object makes this cast null, and then no
                // override settings are written at all.
                TCubeDCServoMotorSettingsCollection defTCubeDCServoMotorSettings = defaultSettings as TCubeDCServoMotorSettingsCollection;
                if (defTCubeDCServoMotorSettings != null)
                {
                    base.WriteOverrideSettings(xmlElement, defaultSettings);
                }
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", e);
            }
        }
        #endregion

        #region Merge
        public override void Merge(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings deviceSettings, DeviceSettingsUseOptionType mergeOption, MergeMode mergeMode)
        {
            // Passes all three arguments through unchanged; there are no extra sections to merge.
            base.Merge(deviceSettings, mergeOption, mergeMode);
        }
        #endregion
    }
}
