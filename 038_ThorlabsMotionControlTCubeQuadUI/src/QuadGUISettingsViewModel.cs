/*
 * Settings page content that copies the GUI section of an IQuadDeviceSettings object into four
 * bindable properties and back. GetSettings marks the page invalid and runs the base load. Only
 * when a GUI section exists does it fill the properties and mark the page valid. A missing section
 * leaves the page invalid, so ConfigSettingsViewModel skips it when saving. PutSettings writes the
 * backing fields directly and does nothing when the section is missing.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    /// <summary>
    /// Settings page for the GUI section: the detector type and the display options of the position
    /// graphic.
    /// </summary>
    public class QuadGUISettingsViewModel : QuadSettingsViewModel
    {
        private GUISettings.Detectors _detector;
        private bool _normalizeXYToSum;
        private bool _displayLabels;
        private bool _overlaySumMask;

        public QuadGUISettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        public override void GetSettings(IQuadDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            GUISettings guiSettings = deviceSettings.GUI;
            if (guiSettings != null)
            {
                // _updateOwner is held false while the values are loaded through the setters, each
                // of which calls MarkAsModified. It is set back before ActiveSettings is read.
                _updateOwner = false;
                Detector = guiSettings.Detector;
                NormalizeXYToSum = guiSettings.NormalizeXYToSum;
                DisplayLabels = guiSettings.DisplayLabels;
                OverlaySumMask = guiSettings.OverlaySumMask;
                _updateOwner = true;
                // ActiveSettings comes from the section itself for the chosen load option, after
                // the values are in place.
                ActiveSettings = guiSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IQuadDeviceSettings deviceSettings)
        {
            GUISettings guiSettings = deviceSettings.GUI;
            if (guiSettings != null)
            {
                // The backing fields are used here, so writing back raises no property change and
                // calls no MarkAsModified.
                guiSettings.Detector = _detector;
                guiSettings.NormalizeXYToSum = _normalizeXYToSum;
                guiSettings.DisplayLabels = _displayLabels;
                guiSettings.OverlaySumMask = _overlaySumMask;
            }
        }

        public GUISettings.Detectors Detector
        {
            get { return _detector; }
            set
            {
                _detector = value;
                RaisePropertyChanged(() => Detector);
                // Every set marks the page as changed, even when the new value equals the old one.
                MarkAsModified();
            }
        }

        public bool NormalizeXYToSum
        {
            get { return _normalizeXYToSum; }
            set
            {
                _normalizeXYToSum = value;
                RaisePropertyChanged(() => NormalizeXYToSum);
                MarkAsModified();
            }
        }

        public bool DisplayLabels
        {
            get { return _displayLabels; }
            set
            {
                _displayLabels = value;
                RaisePropertyChanged(() => DisplayLabels);
                MarkAsModified();
            }
        }

        public bool OverlaySumMask
        {
            get { return _overlaySumMask; }
            set
            {
                _overlaySumMask = value;
                RaisePropertyChanged(() => OverlaySumMask);
                MarkAsModified();
            }
        }
    }
}
