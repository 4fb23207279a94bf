/*
 * Loads the quad's position-demand X and Y limits into four up/down editors held to the position
 * aligner's voltage range, then writes the edited values back. GetSettings replaces all four
 * editors and marks the page valid only when the PositionDemanding section exists. PutSettings
 * copies each editor's Value into that same section. The editor fields are assigned only in
 * GetSettings, so PutSettings reads editors that a GetSettings call has already built.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;
using PositionAlignerConverter = Thorlabs.MotionControl.KCube.PositionAlignerCLI.PositionAlignerConverter;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    /// <summary>
    /// Settings page for the PositionDemanding section: the X and Y output limits, each within the
    /// position aligner's MinPosition to MaxPosition volts.
    /// </summary>
    public class QuadPosDemandSettingsViewModel : QuadSettingsViewModel
    {
        private DoubleUpDownViewModel _minXPosition;
        private DoubleUpDownViewModel _maxXPosition;
        private DoubleUpDownViewModel _minYPosition;
        private DoubleUpDownViewModel _maxYPosition;

        public QuadPosDemandSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        public override void GetSettings(IQuadDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so that a missing PositionDemanding section leaves the page invalid,
            // with the previous editors untouched.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            PositionDemandingSettings settings = deviceSettings.PositionDemanding;
            if (settings != null)
            {
                double min = PositionAlignerConverter.MinPosition;
                double max = PositionAlignerConverter.MaxPosition;

                // The base class's _updateOwner flag stays false while the four editors are
                // replaced, and is set back to true before ActiveSettings changes.
                _updateOwner = false;
                // Each stored value is clamped on one side only: minima are raised to MinPosition
                // and maxima lowered to MaxPosition. A MinXDemand below MinPosition therefore
                // opens as MinPosition. Every editor spans MinPosition to MaxPosition in steps of
                // 1.0 V.
                MinXPosition = new DoubleUpDownViewModel(_owner, System.Math.Max(settings.MinXDemand, min), min, max, 1.0, "V");
                MaxXPosition = new DoubleUpDownViewModel(_owner, System.Math.Min(settings.MaxXDemand, max), min, max, 1.0, "V");
                MinYPosition = new DoubleUpDownViewModel(_owner, System.Math.Max(settings.MinYDemand, min), min, max, 1.0, "V");
                MaxYPosition = new DoubleUpDownViewModel(_owner, System.Math.Min(settings.MaxYDemand, max), min, max, 1.0, "V");
                _updateOwner = true;
                // Whether these are the active settings depends on the load option passed in, as
                // the settings section reports it.
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Writes the editor values exactly as they stand, and does nothing when the device
        /// settings have no PositionDemanding section.
        /// </summary>
        public override void PutSettings(IQuadDeviceSettings deviceSettings)
        {
            PositionDemandingSettings settings = deviceSettings.PositionDemanding;
            if (settings != null)
            {
                settings.MinXDemand = _minXPosition.Value;
                settings.MaxXDemand = _maxXPosition.Value;
                settings.MinYDemand = _minYPosition.Value;
                settings.MaxYDemand = _maxYPosition.Value;
            }
        }

        /// <summary>
        /// Each setter raises a change for the whole editor, so bound controls pick up the
        /// replacement editors that GetSettings creates.
        /// </summary>
        public DoubleUpDownViewModel MinXPosition
        {
            get { return _minXPosition; }
            set
            {
                _minXPosition = value;
                RaisePropertyChanged(() => MinXPosition);
            }
        }

        public DoubleUpDownViewModel MaxXPosition
        {
            get { return _maxXPosition; }
            set
            {
                _maxXPosition = value;
                RaisePropertyChanged(() => MaxXPosition);
            }
        }

        public DoubleUpDownViewModel MinYPosition
        {
            get { return _minYPosition; }
            set
            {
                _minYPosition = value;
                RaisePropertyChanged(() => MinYPosition);
            }
        }

        public DoubleUpDownViewModel MaxYPosition
        {
            get { return _maxYPosition; }
            set
            {
                _maxYPosition = value;
                RaisePropertyChanged(() => MaxYPosition);
            }
        }
    }
}
