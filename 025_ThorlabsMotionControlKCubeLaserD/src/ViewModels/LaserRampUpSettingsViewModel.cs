/*
 * Edits the laser ramp-up mode in the device settings' RampUp section. GetSettings loads the mode
 * and sets ActiveSettings and IsValid. PutSettings writes the selection back. RampUpModes supplies
 * a description for each enum value so a selector can list them.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.Tools.Common;
using CLILaserRampUpSettings = Thorlabs.MotionControl.KCube.LaserDiodeCLI.LaserRampUpSettings;
using RampUpMode = Thorlabs.MotionControl.KCube.LaserDiodeCLI.LaserRampUpSettings.LaserRampUpModes;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    public class LaserRampUpSettingsViewModel : LaserSettingsViewModel
    {
        private RampUpMode _rampUpMode;
        private Dictionary<RampUpMode, string> _rampUpModes;

        public LaserRampUpSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Built once from the descriptions on the LaserRampUpModes enum values.
            RampUpModes = EnumAttribute.EnumDescriptions<RampUpMode>();
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Left false if the RampUp section is missing, because the early return skips the last
            // line.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.RampUp;
            if (settings == null)
            {
                return;
            }

            // The flag is turned off while loading, so the MarkAsModified call in the setter runs
            // with _updateOwner false.
            _updateOwner = false;
            // Ramped is the value passed to ValidateValue alongside the stored mode.
            RampUpMode = settings.LaserRampUp.ValidateValue(RampUpMode.Ramped);
            _updateOwner = true;

            ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        /// <summary>
        /// Writes nothing when the RampUp section is absent.
        /// </summary>
        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.RampUp;
            if (settings == null)
            {
                return;
            }
            settings.LaserRampUp = RampUpMode;
        }
        public Dictionary<RampUpMode, string> RampUpModes
        {
            get { return _rampUpModes; }
            set
            {
                _rampUpModes = value;
                RaisePropertyChanged(() => RampUpModes);
            }
        }

        public RampUpMode RampUpMode
        {
            get { return _rampUpMode; }
            // Each assignment raises the notification and marks the section modified, whether or
            // not the value changed.
            set
            {
                _rampUpMode = value;
                RaisePropertyChanged(() => RampUpMode);
                MarkAsModified();
            }
        }
    }
}
