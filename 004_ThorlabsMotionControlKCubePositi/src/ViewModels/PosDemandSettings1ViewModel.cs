/*
 * Edits the position-demand limits, a minimum and a maximum for each of X and Y, on a settings
 * page. GetSettings reads the PositionDemanding section and pulls out-of-range values back into
 * the converter's position range. It then wraps each value in a spin-box model bounded by that
 * range, with a step of 1.0 and unit "V". PutSettings copies the four spin-box values back into
 * the section. GetSettings has to run first, because the four spin-box fields are only created
 * there and PutSettings reads their values.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    public class PosDemandSettings1ViewModel : PositionAlignerSettingsViewModel
    {
        private DoubleUpDownViewModel _minXPosition;
        private DoubleUpDownViewModel _maxXPosition;
        private DoubleUpDownViewModel _minYPosition;
        private DoubleUpDownViewModel _maxYPosition;
        
        public PosDemandSettings1ViewModel(IEditableSource owner)
            : base(owner, false)
        { }

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Stays false when the device settings carry no PositionDemanding section, since
            // nothing below runs in that case.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            PositionDemandingSettings settings = deviceSettings.PositionDemanding;

            if (settings != null)
            {
                double valueX = settings.MinXDemand;
                double maxX = settings.MaxXDemand;
                double valueY = settings.MinYDemand;
                double maxY = settings.MaxYDemand;
                
                double min = PositionAlignerConverter.MinPosition;
                double max = PositionAlignerConverter.MaxPosition;

                // Only the minimums are raised to the range floor and only the maximums are
                // lowered to the ceiling; for instance, if the floor were -10, a stored MinXDemand
                // of -12 would come back as -10.
                if (valueX < min)
                {
                    valueX = min;
                }
                if (maxX > max)
                {
                    maxX = max;
                }
                if (valueY < min)
                {
                    valueY = min;
                }
                if (maxY > max)
                {
                    maxY = max;
                }

                // The base-class flag is off while the four spin boxes are replaced and is set
                // back on afterwards, so the change notifications raised by these assignments
                // happen with it cleared.
                _updateOwner = false;

                MinXPosition = new DoubleUpDownViewModel(_owner, valueX, min, max, 1.0, "V");
                MaxXPosition = new DoubleUpDownViewModel(_owner, maxX, min, max, 1.0, "V");
                MinYPosition = new DoubleUpDownViewModel(_owner, valueY, min, max, 1.0, "V");
                MaxYPosition = new DoubleUpDownViewModel(_owner, maxY, min, max, 1.0, "V");

                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
        }

        /// <summary>
        /// Writes nothing when the device settings have no PositionDemanding section.
        /// </summary>
        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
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
        /// Each setter swaps in a whole new spin-box model and raises a change, so bindings pick up
        /// the new instance.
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
