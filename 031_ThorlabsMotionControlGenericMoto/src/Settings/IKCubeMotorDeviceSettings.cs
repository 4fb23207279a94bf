/*
 * Extends motor device settings with three K-Cube sections: MMI, trigger configuration and trigger
 * parameters. Each section getter wraps a new object around data drawn from the base's internal
 * collection, which is found by a lazy cast and cached. FullPropertyList adds these sections to
 * the base list only when the settings are valid.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IKCubeMotorDeviceSettings
    {
    }

    public abstract class KCubeMotorDeviceSettings : MotorDeviceSettings, IKCubeMotorDeviceSettings
    {
        private KinesisMotorDeviceSettingsCollection _internal;
        /// <summary>
        /// The internal KBase reference.
        /// </summary>
        private KinesisMotorDeviceSettingsCollection InternalKBaseRef
        {
            get
            {
                // The cast result is cached once it is non-null. If the base reference is not a
                // KinesisMotorDeviceSettingsCollection, the field stays null and the cast is tried
                // again on the next access.
                if (_internal == null)
                {
                    _internal = base._internal as KinesisMotorDeviceSettingsCollection;
                }
                return _internal;
            }
        }


        protected KCubeMotorDeviceSettings()
            : base()
        {
        }
        #region Public methods

        /// <summary>
        /// Gets the MMI settings.
        /// </summary>
        public virtual KCubeMMISettings MMISettings
        {
            // A new wrapper is built on every access, so two reads give two distinct objects.
            get { return new KCubeMMISettings(InternalKBaseRef.MMISettings()); }
        }

        /// <summary>
        /// Gets the trigger configuration settings.
        /// </summary>
        public virtual KCubeTriggerConfigSettings TriggerConfigSettings
        {
            get { return new KCubeTriggerConfigSettings(InternalKBaseRef.TriggerConfigSettings()); }

        }

        /// <summary>
        /// Gets the trigger parameters settings.
        /// </summary>
        public virtual KCubeTriggerParamsSettings TriggerParamsSettings
        {
            get { return new KCubeTriggerParamsSettings(InternalKBaseRef.TriggerParamsSettings()); }

        }

        public override List<DeviceManagerCLI.DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceManagerCLI.DeviceSettingsSectionItems> list = base.FullPropertyList();
            // When the settings are not valid, only the base list is returned, with no K-Cube
            // sections.
            if (IsSettingsValid)
            {
                // Each line reads its section property twice, once for the property list and once
                // for the use type, so it builds two wrappers.
                list.Add(new DeviceSettingsSectionItems("MMI Settings", MMISettings.PropertyList(), MMISettings.UseType));
                list.Add(new DeviceSettingsSectionItems("Trigger Config Settings", TriggerConfigSettings.PropertyList(), TriggerConfigSettings.UseType));
                list.Add(new DeviceSettingsSectionItems("Trigger Params Settings", TriggerParamsSettings.PropertyList(), TriggerParamsSettings.UseType));
            }
            return list;
        }
        #endregion
    }
}
