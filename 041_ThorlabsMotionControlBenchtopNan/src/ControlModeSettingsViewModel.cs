/*
 * Edits the NanoTrak control mode and the two channel enable flags on a settings page. GetSettings
 * copies these from the ControlMode section of ThorlabsNanoTrakSettings into the bound properties.
 * It marks the editor valid only when that section exists. PutSettings copies the properties back
 * into the same section. ConfigSettingsViewModel calls PutSettings only for editors left valid by
 * the last load.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels
{
    public class ControlModeSettingsViewModel : NanoTrakSettingsViewModel
    { 
        // private data fields
        private Dictionary<ControlModeSettings.NanoTrakControlModeTypes, string> _controlModesTable;
        private bool _chan1Enable;
        private bool _chan2Enable;
        private ControlModeSettings.NanoTrakControlModeTypes _controlMode;

        // Constructors
        public ControlModeSettingsViewModel( IEditableSource owner) : base(owner, false) 
        {
            // Filled once from the descriptions of the control mode enum; it does not change when
            // settings are loaded.
            ControlModesTable = EnumAttribute.EnumDescriptions<ControlModeSettings.NanoTrakControlModeTypes>();
        }

        // Get the settings to be displayed on this page
        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so any path without a ThorlabsNanoTrakSettings object or ControlMode
            // section leaves the editor invalid.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            var thorlabsNanoTrakSettings = deviceSettings as ThorlabsNanoTrakSettings;

            // True exactly when the as cast above produced a non-null value.
            if (thorlabsNanoTrakSettings  is ThorlabsNanoTrakSettings)
            {
                var settings = thorlabsNanoTrakSettings.ControlMode;
                if ( settings != null )
                {
                    // Each property setter below calls MarkAsModified. _updateOwner is false while
                    // the loaded values are assigned and is restored to true afterwards, so those
                    // calls happen with it false.
                    _updateOwner = false;

                    // ValidateValue is given OpenLoop as the default for the stored mode.
                    ControlMode = settings.ControlMode.ValidateValue(ControlModeSettings.NanoTrakControlModeTypes.OpenLoop);
                    Channel1Enable = settings.Chan1Enable;
                    Channel2Enable = settings.Chan2Enable;

                    _updateOwner = true;

                    // Depends on settingsLoadOption as well as on the section itself.
                    ActiveSettings = settings.IsActiveSettings(settingsLoadOption);

                    // Mark as valid
                    IsValid = true;
                }
            }
        }

        // Sends the settings to the controller from the VM
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            var thorlabsNanoTrakSettings = deviceSettings as ThorlabsNanoTrakSettings;

            if (thorlabsNanoTrakSettings != null)
            {
                var settings = thorlabsNanoTrakSettings.ControlMode;
                if (settings != null)
                {
                    // There is no IsValid check here. Input that is not ThorlabsNanoTrakSettings,
                    // or that lacks a ControlMode section, is left unchanged.
                    settings.ControlMode = ControlMode;
                    settings.Chan1Enable = Channel1Enable;
                    settings.Chan2Enable = Channel2Enable;
                }
            }
        }

        public ControlModeSettings.NanoTrakControlModeTypes ControlMode
        {
            get => _controlMode;
            // The setters raise change notification and call MarkAsModified on every assignment,
            // even when the value is unchanged.
            set
            {
                _controlMode = value;
                RaisePropertyChanged(() => ControlMode);
                MarkAsModified();
            } 
        }

        public Dictionary<ControlModeSettings.NanoTrakControlModeTypes, string> ControlModesTable
        {
            get => _controlModesTable;
            set
            {
                _controlModesTable = value;
                RaisePropertyChanged(() => ControlModesTable);
            }
        }

        public bool Channel1Enable
        {
            get => _chan1Enable;
            set
            {
                _chan1Enable = value;
                RaisePropertyChanged(() => Channel1Enable);
                MarkAsModified();
            }
        }

        public bool Channel2Enable
        {
            get => _chan2Enable;
            set
            {
                _chan2Enable = value;
                RaisePropertyChanged(() => Channel2Enable);
                MarkAsModified();
            }
        }
    }
}
