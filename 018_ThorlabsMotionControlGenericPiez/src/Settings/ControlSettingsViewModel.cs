/*
 * Edits the step sizes used for voltage, percentage and position moves on a piezo device. The
 * maximum travel given to the constructor decides whether position (travel above zero) or
 * percentage (zero or below) is shown, and caps the position step. GetSettings builds a new
 * up/down editor for each step from the Control section, and PutSettings copies their values back.
 * UpdatePositionUnits relabels the position editor now and for later loads.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    public class ControlSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>, IUnitsUser
    {
        #region Fields

        private DecimalUpDownViewModel _voltageStepViewModel;

        private DecimalUpDownViewModel _percentageStepViewModel;

        private DecimalUpDownViewModel _positionStepViewModel;
        private readonly bool _showPercentage;
        private readonly bool _showPosition;
        private readonly decimal _maxTravel;

        private string _positionString;

        #endregion Fields

        #region Constructors

        public ControlSettingsViewModel(IEditableSource owner, decimal maxTravel) : base(owner, false)
        {
            _maxTravel = maxTravel;
            // The two flags are complements, so exactly one is true: maxTravel 20 shows position
            // and hides percentage, maxTravel 0 does the reverse.
            _showPercentage = maxTravel <= 0.0M;
            _showPosition = maxTravel > 0;
            // Default position unit label, kept until UpdatePositionUnits replaces it and reused
            // each time GetSettings rebuilds the editor.
            _positionString = DisplayUnits(2);
        }

        #endregion Constructors

        #region Properties

        public DecimalUpDownViewModel VoltageStepViewModel
        {
            get => _voltageStepViewModel;
            set
            {
                _voltageStepViewModel = value;
                RaisePropertyChanged(() => VoltageStepViewModel);
            }
        }

        public DecimalUpDownViewModel PercentageStepViewModel
        {
            get => _percentageStepViewModel;
            set
            {
                _percentageStepViewModel = value;
                RaisePropertyChanged(() => PercentageStepViewModel);
            }
        }

        public DecimalUpDownViewModel PositionStepViewModel
        {
            get => _positionStepViewModel;
            set
            {
                _positionStepViewModel = value;
                RaisePropertyChanged(() => PositionStepViewModel);
            }
        }

        public bool ShowPosition => _showPosition;
        public bool ShowPercentage => _showPercentage;

        #endregion Properties

        #region Methods

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            var controlSettings = deviceSettings.Control;

            if (controlSettings != null)
            {
                _updateOwner = false;
                // The editors are rebuilt on every load rather than updated, and each one is given
                // _owner along with the device value and fixed numbers: 0.01, 75 and 0.1 for
                // voltage, and 0.01, 100 and 0.1 for percentage.
                VoltageStepViewModel = new DecimalUpDownViewModel(_owner, controlSettings.VoltageStepSize, 0.01M, 75.0M, 0.1M, DisplayUnits(0), "");
                PercentageStepViewModel = new DecimalUpDownViewModel(_owner, controlSettings.PercentageStepSize, 0.01M, 100.0M, 0.1M, DisplayUnits(1), "");
                // The position editor takes 0.005 and _maxTravel, so with zero or negative travel
                // it receives that value as its bound; that is the case where ShowPosition is
                // false.
                PositionStepViewModel = new DecimalUpDownViewModel(_owner, controlSettings.PositionStepSize, 0.005M, _maxTravel, 0.1M, _positionString, "");
                _updateOwner = true;
                ActiveSettings = controlSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Implements IUnitsUser; may be called before any load, when only the stored label
        /// changes.
        /// </summary>
        public void UpdatePositionUnits(string units)
        {
            _positionString = units;
            // No editor exists until the first successful GetSettings; it then picks up
            // _positionString.
            if (PositionStepViewModel != null)
            {
                PositionStepViewModel.Units = units;
            }
        }

        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            var controlSettings = deviceSettings.Control;

            if (controlSettings != null)
            {
                // Reads the editors directly, so it relies on GetSettings having built them;
                // ConfigSettingsBaseViewModel calls PutSettings only on items whose IsValid is
                // true, which GetSettings sets only after building them.
                controlSettings.VoltageStepSize = _voltageStepViewModel.Value;
                controlSettings.PercentageStepSize = _percentageStepViewModel.Value;
                controlSettings.PositionStepSize = _positionStepViewModel.Value;
            }
        }

        #endregion Methods
    }
}
