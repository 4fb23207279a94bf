/*
 * Edits the laser polarity section of the device settings as one section of a settings editor.
 * GetSettings reads deviceSettings.Polarity into PolarityMode and sets ActiveSettings and IsValid.
 * PutSettings writes the selection back. PolarityModes pairs each polarity value with its
 * description so a selector can list them.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.Tools.Common;
using CLILaserPolaritySettings = Thorlabs.MotionControl.KCube.LaserDiodeCLI.LaserPolaritySettings;
using PolarityMode = Thorlabs.MotionControl.KCube.LaserDiodeCLI.LaserDiodeStatus.PolarityModes;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    public class LaserPolaritySettingsViewModel : LaserSettingsViewModel
    {
        private PolarityMode _polarityMode;
        private Dictionary<PolarityMode, string> _polarityModes;

        public LaserPolaritySettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Filled once in the constructor from the descriptions attached to the PolarityModes
            // enum values.
            PolarityModes = EnumAttribute.EnumDescriptions<PolarityMode>();
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so that an absent Polarity section leaves the section invalid when the
            // method returns early.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.Polarity;
            if (settings == null)
            {
                return;
            }

            // The polarity is assigned while _updateOwner is false, so the setter's MarkAsModified
            // call runs with the flag off. The flag is restored to true straight afterwards.
            _updateOwner = false;
            PolarityMode = settings.LaserPolarity.ValidateValue(PolarityMode.Fwd);
            _updateOwner = true;

            ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        /// <summary>
        /// A missing Polarity section means nothing is written.
        /// </summary>
        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.Polarity;
            if (settings == null)
            {
                return;
            }
            settings.LaserPolarity = PolarityMode;
        }

        public Dictionary<PolarityMode, string> PolarityModes
        {
            get { return _polarityModes; }
            set
            {
                _polarityModes = value;
                RaisePropertyChanged(() => PolarityModes);
            }
        }

        public PolarityMode PolarityMode
        {
            get { return _polarityMode; }
            // Every assignment marks the section modified, even when the mode is unchanged.
            set
            {
                _polarityMode = value;
                RaisePropertyChanged(() => PolarityMode);
                MarkAsModified();
            }
        }
    }
}
