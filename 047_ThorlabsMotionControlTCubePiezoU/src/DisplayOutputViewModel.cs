/*
 * Shows a piezo reading as either output voltage (Output mode) or travel (Control mode), on top of
 * a base class that holds the current mode and a data record per mode. The object starts in
 * Control mode, but the constructor permits only Output and then switches to voltage. The
 * ShowVoltage and ShowTravel setters change Mode, and UpdateDisplay re-raises change notifications
 * for every property derived from the mode. SetModeData stores a value for any permitted mode,
 * even when that mode is not the one on screen.
 */
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;

namespace Thorlabs.MotionControl.TCube.PiezoUI.ViewModels
{
    public sealed class DisplayOutputViewModel : DisplayOutputBaseViewModel
    {
        public DisplayOutputViewModel(ConnectionState connectionState)
            : base(connectionState, ControlDisplayModes.Control)
        {
            // Only voltage is allowed at first; the device view model widens this to Control once
            // a status reports closed loop.
            SetPermittedModes(ControlDisplayModes.Output);
            // Going through the setter switches Mode to Output and also refreshes every bound
            // property.
            ShowVoltage = true;
        }

        public override void UpdateDisplay()
        {
            base.UpdateDisplay();
            // Each of these is computed from the current mode, so bindings only refresh when told
            // explicitly.
            RaisePropertyChanged(() => CurrentValue);
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => DisplayTooltip);
            RaisePropertyChanged(() => ShowTravel);
            RaisePropertyChanged(() => ShowVoltage);
            RaisePropertyChanged(() => CanShowTravel);
        }

        public decimal CurrentValue
        {
            get => _currentMode.CurrentValue;
            set
            {
                _currentMode.CurrentValue = value;
                RaisePropertyChanged(() => CurrentValue);
                RaisePropertyChanged(() => Display);
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        public void SetModeData(ControlDisplayModes mode, decimal value)
        {
            if (_permittedModesCollection.ContainsKey(mode))
            {
                // The value goes into the named mode's record, which may not be the mode on
                // screen; Display changes only if that mode is current.
                _modeData[mode].CurrentValue = value;
                RaisePropertyChanged(() => CurrentValue);
                RaisePropertyChanged(() => Display);
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        /// <summary>
        /// While disconnected, the connection text replaces the value; otherwise the value is
        /// formatted and given the mode's short unit.
        /// </summary>
        public string Display =>  !State.Connected ? State.ConnectionText : CurrentValue.ToString(_currentMode.DisplayFormat) + _currentMode.ShortDisplayUnits;

        /// <summary>
        /// Unlike Display, the tooltip ignores connection state and uses the long unit name.
        /// </summary>
        public string DisplayTooltip => _currentMode.TooltipTitle + CurrentValue.ToString(_currentMode.DisplayFormat)+  _currentMode.DisplayUnits;

        public bool ShowVoltage
        {
            get => Mode == ControlDisplayModes.Output;

            set
            {
                // Setting false leaves Mode unchanged and only refreshes, so clearing one option
                // never selects the other.
                if (value)
                    Mode = ControlDisplayModes.Output;
                UpdateDisplay();
            }
        }

        public bool ShowTravel
        {
            get => Mode == ControlDisplayModes.Control;

            set
            {
                if (value)
                    Mode = ControlDisplayModes.Control;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// The travel option is offered only while Control is among the permitted modes.
        /// </summary>
        public bool CanShowTravel => PermittedModes.HasFlag(ControlDisplayModes.Control);

    }
}
