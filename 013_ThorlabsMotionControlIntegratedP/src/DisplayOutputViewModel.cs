using Thorlabs.MotionControl.DeviceManagerUI.Models;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels
{
    public sealed class DisplayOutputViewModel : DisplayOutputBaseViewModel
    {
        /// <summary>
        /// Stays at 1 until UpdateMaxTravel is called with the range of the connected device.
        /// </summary>
        private decimal _maxTravel = 1;

        public DisplayOutputViewModel(ConnectionState connectionState) : base(connectionState, ControlDisplayModes.Position)
        {
            //the permitted modes are set to position, the initial display is voltage
            SetPermittedModes(ControlDisplayModes.Position);
            // This goes through the setter, which switches Mode away from the Position mode given
            // to the base and raises UpdateDisplay.
            ShowVoltage = true;
        }

        public void UpdatePositionModeUnits(bool angular, decimal maxTravel)
        {
            //the device never changes between angular and linear modes so this method isn't needed
        }

        /// <summary>
        /// Overridden used RaisePropertyChanged to raise the property changed events for the specific controller.
        /// </summary>
        public override void UpdateDisplay()
        {
            // The base refresh runs first, so the events below report the updated state.
            base.UpdateDisplay();
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => DisplayTooltip);
            RaisePropertyChanged(() => ShowPosition);
            RaisePropertyChanged(() => ShowVoltage);
            RaisePropertyChanged(() => CanShowPosition);
        }

        /// <summary>
        /// This updates the max travel range of the connected device. 
        /// This event is also called when the model number is changed, i.e 20 --> 80
        /// </summary>
        /// <param name="maxTravel"></param>
        public void UpdateMaxTravel(decimal maxTravel)
        {
            _maxTravel = maxTravel;
            UpdateDisplay();
        }


        /// <summary>
        /// Sets the mode data of a specific mode.
        /// This allows updates to position with a timer that is different to the GUI update rate.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="value"></param>
        public void SetModeData(ControlDisplayModes mode, decimal value)
        {
            // Values for modes that are not permitted are dropped without error. Only the two text
            // properties are raised, so a fast position timer does not also refresh the mode
            // flags.
            if (_permittedModesCollection.ContainsKey(mode))
            {
                _modeData[mode].CurrentValue = value;
                RaisePropertyChanged(() => Display);
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        /// <summary>
        /// Gets the display string of the current recorded values
        /// </summary>
        public string Display
        {
            get
            {
                // While disconnected, the connection text is shown whatever mode is selected.
                if (!State.Connected)
                {
                    return State.ConnectionText;
                }
                // Voltage is checked before Position; if Mode is neither, the display is empty.
                if (ShowVoltage)
                {
                    ModeData voltageData = _modeData[ControlDisplayModes.Voltage];
                    return voltageData.CurrentValue.ToString(voltageData.DisplayFormat) + voltageData.ShortDisplayUnits;
                }
                if (ShowPosition)
                {
                    ModeData positionData = _modeData[ControlDisplayModes.Position];
                    return PositionDisplayString(positionData);
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// Shared by Display and DisplayTooltip so that both show the position with the same format
        /// and short units.
        /// </summary>
        private string PositionDisplayString(ModeData positionData)
        {
            return positionData.CurrentValue.ToString(positionData.DisplayFormat) + positionData.ShortDisplayUnits;
        }

        /// <summary>
        /// This is the tootip string that is set on hover over the display
        /// </summary>
        public string DisplayTooltip
        {
            get
            {
                if (!State.Connected)
                {
                    return State.ConnectionText;
                }
                // Voltage uses the title and the long units, while the main display uses the short
                // units.
                string retVal = "";
                if (ShowVoltage)
                {

                    ModeData voltageData = _modeData[ControlDisplayModes.Voltage];
                    retVal += voltageData.TooltipTitle + voltageData.CurrentValue.ToString(voltageData.DisplayFormat) + voltageData.DisplayUnits;
                }
                if (ShowPosition)
                {
                    ModeData positionData = _modeData[ControlDisplayModes.Position];
                    string positionText = PositionDisplayString(positionData);
                    // Returning here leaves out the voltage text, which cannot be set anyway,
                    // since only one mode flag can be true.
                    return string.Format("Extension: {0}", positionText);
                }
                return retVal;
            }
        }


        public bool ShowVoltage
        {
            get
            {
                return Mode == ControlDisplayModes.Voltage;
            }
            set
            {
                // A false value leaves Mode unchanged and only refreshes the bindings, so clearing
                // this flag never selects Position. The two flags read the same Mode, so at most
                // one of them is true.
                if (value)
                {
                    Mode = ControlDisplayModes.Voltage;
                }
                UpdateDisplay();
            }
        }


        public bool ShowPosition
        {
            get
            {
                return Mode == ControlDisplayModes.Position;
            }
            set
            {
                // As with ShowVoltage, false only refreshes; it never switches back to Voltage.
                if (value)
                {
                    Mode = ControlDisplayModes.Position;
                }
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Returns true if the position display mode is permitted for the device.
        /// </summary>
        public bool CanShowPosition
        {
            get
            {
                // HasFlag means PermittedModes is read as a set of flags, so other permitted modes
                // do not affect this result.
                return PermittedModes.HasFlag(ControlDisplayModes.Position);
            }
        }


        /// <summary>
        /// Sets display mode based on whether the device is closed loop or not
        /// </summary>
        /// <param name="isClosedLoop"></param>
        public void ToggleDisplayMode(bool isClosedLoop)
        {
            if (isClosedLoop)
            {
                ShowPosition = true;
                // Assigning false here changes no mode and only raises the display events again,
                // because a false value is ignored by the setter.
                ShowVoltage = !ShowPosition;
            }
            else
            {
                // The mode is set first, so the negated assignment below always passes false and
                // leaves Voltage selected.
                ShowVoltage = true;
                ShowPosition = !ShowVoltage;
            }
        }
    }
}
