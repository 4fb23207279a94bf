/*
 * Lets the user choose the TEC sensor type from the values of TECLimits.SensorTypes and announces
 * every choice through SensorSettingsUpdated. The constructor fills SensorTypes with each enum
 * value and its description for a selector; GetSettings loads and checks the device's value, and
 * PutSettings writes the selection back. Assigning SensorType, whether from a load or from the UI,
 * raises the property change, marks the page modified and fires the event with the new type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class SensorSettingsViewModel : TECSettingsViewModel, ISensorSettingsChanged
    {
        /// <summary>
        /// Event data carrying the sensor type that was just assigned; the value is fixed at
        /// construction.
        /// </summary>
        public class SensorSettingsChangedArgs : EventArgs
        {
            public SensorSettingsChangedArgs(TECLimits.SensorTypes sensorType)
            {
                SensorType = sensorType;
            }

            public TECLimits.SensorTypes SensorType { get; private set; }
        }

        private TECLimits.SensorTypes _displayMode;
        private Dictionary<TECLimits.SensorTypes, String> _displayModes;

        public event EventHandler<SensorSettingsChangedArgs> SensorSettingsUpdated;
        
        public SensorSettingsViewModel(IEditableSource owner) : base(owner)
        {
            SensorTypes = EnumAttribute.EnumDescriptions<TECLimits.SensorTypes>();
        }

        /// <summary>
        ///     Gets the sensor type from the device.
        /// </summary>
        public override void GetSettings(ITECDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            SensorSettings settings = deviceSettings.SensorType;
            if (settings != null)
            {
                _updateOwner = false;

                // The raw device value passes through EnumAttribute.ValidateValue, with a fallback
                // enum member as its second argument, before it reaches the setter, which also
                // fires SensorSettingsUpdated during the load.
                SensorType = EnumAttribute.ValidateValue(settings.SensorType, TECLimits.SensorTypes.Thorlabs_LTC610_20K);

                _updateOwner = true;

                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        ///     Writes the sensor type to the device.
        /// </summary>
        public override void PutSettings(ITECDeviceSettings deviceSettings)
        {
            SensorSettings settings = deviceSettings.SensorType;
            if (settings != null)
            {
                settings.SensorType = SensorType;
            }
        }

        public Dictionary<TECLimits.SensorTypes, String> SensorTypes
        {
            get
            {
                return _displayModes;
            }
            set
            {
                _displayModes = value;
                RaisePropertyChanged(() => SensorTypes);
            }
        }

        public TECLimits.SensorTypes SensorType
        {
            get { return _displayMode; }
            set
            {
                _displayMode = value;

                RaisePropertyChanged(() => SensorType);
                MarkAsModified();
                // Fires on every assignment, even when the value is unchanged, because the setter
                // does no comparison.
                SensorSettingsUpdated(this, new SensorSettingsChangedArgs(value));
            }
        }
    }
}
