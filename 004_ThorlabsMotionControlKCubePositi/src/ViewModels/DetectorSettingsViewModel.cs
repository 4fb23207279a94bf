/*
 * Lets the user pick the detector type stored in the device's GUI settings, offering every
 * Detectors value with its description as a choice. GetSettings loads the stored detector and
 * marks the section valid only when the GUI section exists. PutSettings writes the choice back
 * under the same condition.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    /// <summary>
    /// A view model for the KPA101 detector settings.
    /// </summary>
    public class DetectorSettingsViewModel : PositionAlignerSettingsViewModel
    {
        private Dictionary<GUISettings.Detectors, string> _availableDetectors;
        private GUISettings.Detectors _detector;

        public DetectorSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
            // Filled once at construction, because the list of choices does not depend on the
            // device settings.
            AvailableDetectors = EnumAttribute.EnumDescriptions<GUISettings.Detectors>();
        }

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            GUISettings guiSetting = deviceSettings.GUI;

            if (guiSetting != null)
            {
                // Cleared while the loaded value goes through the Detector setter, which calls
                // MarkAsModified, and set back before ActiveSettings.
                _updateOwner = false;

                // The stored value is passed through ValidateValue, with Undefined as its
                // argument, before it is used.
                Detector = guiSetting.Detector.ValidateValue(GUISettings.Detectors.Undefined);

                _updateOwner = true;
                ActiveSettings = guiSetting.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            GUISettings guiSetting = deviceSettings.GUI;
            if (guiSetting != null)
            {
                // Only the detector field is written; the rest of the GUI section is left as it
                // was.
                guiSetting.Detector = Detector;
            }
        }

        public Dictionary<GUISettings.Detectors, string> AvailableDetectors
        {
            get { return _availableDetectors; }
            set
            {
                _availableDetectors = value;
                RaisePropertyChanged(() => AvailableDetectors);
            }
        }

        public GUISettings.Detectors Detector
        {
            get { return _detector; }
            set
            {
                _detector = value; 
                MarkAsModified();
                RaisePropertyChanged(() => Detector);
            }
        }
    }
}
