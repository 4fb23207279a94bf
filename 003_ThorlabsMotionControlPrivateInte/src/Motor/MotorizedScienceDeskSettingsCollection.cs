/*
 * Defines the settings collection for one device type. It derives from the DC motor collection and
 * adds no sections of its own. A static registration maps a device type ID to a factory that
 * builds a new collection for each settings state, and Clone copies an existing collection through
 * the copy constructor. Every XML override wraps the inherited behaviour and logs, under group
 * 1073, any exception that reaches it.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System;
    using System.Xml;

    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.PrivateInternal.Settings;
    using Thorlabs.MotionControl.Tools.Logging;


    #region MotorizedScienceDeskSettingsCollection

    public class MotorizedScienceDeskSettingsCollection : DCMotorSettingsCollection
    {
        #region Constructors

        public MotorizedScienceDeskSettingsCollection(DeviceSettingsDetails settingsState)
            :base(settingsState)
        {
        }

        public MotorizedScienceDeskSettingsCollection(DeviceSettingsDetails settingsState, MotorizedScienceDeskSettingsCollection source)
            : base(settingsState, source)
        { }

        ~MotorizedScienceDeskSettingsCollection() { }
        #endregion

        #region DeviceSettings

        /// <summary>
        /// Once this registration is made, the settings manager calls ConstructDeviceSettings for
        /// the given device type ID.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new MotorizedScienceDeskSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // The copy is built from this instance through the copy constructor chain, which
            // supplies the new settingsState.
            return new MotorizedScienceDeskSettingsCollection(settingsState, this);
        }

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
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
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", e);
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
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", e);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // The defaults must be a MotorizedScienceDeskSettingsCollection or one of its
                // subclasses. For any other defaults, nothing is written, even when the base class
                // would accept them.
                MotorizedScienceDeskSettingsCollection kcubeDeviceSettings = defaultSettings as MotorizedScienceDeskSettingsCollection;
                if (kcubeDeviceSettings == null)
                {
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", e);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // No sections are added to the merge, so the result depends entirely on the base class
            // merge.
            base.Merge(deviceSettings, mergeOption, mergeMode);
        }
        #endregion

    }

    #endregion
}
