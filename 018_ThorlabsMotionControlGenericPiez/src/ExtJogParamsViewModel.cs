/*
 * Extends the base jog-step editor so the piezo's jog step is kept per control mode (voltage,
 * percent or position) and written back both to the device through GenericPiezoModel and to the
 * device settings object from DeviceSettingsFactory. Initialize stores the model, configuration
 * and factory. When connected it also calls Update. Update reads the device's jog steps, makes the
 * value for CurrentMode the committed baseline, and formats JogStepStr and Units.
 * RefreshParameters switches mode and reloads. The Set and Reset commands apply or discard the
 * edited StepSize, then close the popup bound to IsOpen1 unless their argument is "1".
 */
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.Tools.WPF;
using System.Windows.Input;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public class ExtJogParamsViewModel : JogParamsViewModel
    {

        private PiezoConfiguration _deviceConfiguration;
        private GenericPiezoModel _genericPiezoModel;
        private DeviceSettingsFactory _createSettingsFactory;
        /// <summary>
        /// Last jog steps read from the device. Update and UpdateStr refresh it, and UpdateStepSize
        /// changes it in place before sending it back.
        /// </summary>
        protected ControlSettings.JogStepStruct CurrentSteps { get; set; }
        protected ControlDisplayModes CurrentMode { get; private set; }
        /// <summary>
        /// Unit text used only for position mode. It starts at the library's position unit and is
        /// replaced through UpdatePositionModeUnits.
        /// </summary>
        protected string PositionUnits { get; private set; } = DeviceUnits.DisplayUnits(ControlDisplayModes.Position);

        private ICommand _getSetCommand;
        public ICommand ClickSetCommand
        {
            // The command is created on first read and then cached, so every binding gets the same
            // instance. Its string parameter reaches Set as the keep-open flag.
            get { return _getSetCommand ?? (_getSetCommand = new RelayCommand<string>(Set)); }
        }

        private ICommand _getResetCommand;
        public ICommand ClickResetCommand
        {
            get { return _getResetCommand ?? (_getResetCommand = new RelayCommand<string>(Reset)); }
        }

        public virtual void Initialize(GenericPiezoModel genericPiezoModel, PiezoConfiguration deviceConfiguration, 
            DeviceSettingsFactory createSettingsFactory)
        {
            _genericPiezoModel = genericPiezoModel;
            _deviceConfiguration = deviceConfiguration;
            _createSettingsFactory = createSettingsFactory;
            // The base Initialize does nothing. While disconnected Update is skipped, so StepSize
            // keeps its default until a later Update or RefreshParameters.
            Initialize();
            if (_genericPiezoModel != null && _genericPiezoModel.IsConnected)
            {
                Update();
            }
        }

        public void UpdatePositionModeUnits(string units)
        {
            // Only the position branch of UpdateStr reads PositionUnits, so other modes show no
            // change. Nothing is shown while disconnected.
            PositionUnits = units;
            UpdateStr();
        }

        /// <summary>
        /// set the maximum and minimum allowable jog step sizes for the current control mode
        /// </summary>
        protected override void SetStepRange()
        {
            // RefreshDisplay calls this on every step reset. In position mode the upper bound is
            // the model's maximum travel. When disconnected, both bounds become 0.005, so only
            // that one step is in range. This case reads the model without a null check.
            switch (CurrentMode)
            {
                case ControlDisplayModes.Voltage:
                    MaxStepSize = 10.0m;
                    MinStepSize = 0.01m;
                    break;
                case ControlDisplayModes.Percent:
                    MaxStepSize = 10.0m;
                    MinStepSize = 0.01m;
                    break;
                case ControlDisplayModes.Position:
                    MinStepSize = 0.005m;
                    MaxStepSize = (_genericPiezoModel.IsConnected) ? _genericPiezoModel.GetMaxTravel() : MinStepSize;
                    break;
            }
        }

        public virtual void Update()
        {
            if (_genericPiezoModel == null || !_genericPiezoModel.IsConnected)
            {
                return;
            }
            
            // The steps are fetched before the switch so that the current mode's stored step
            // becomes the baseline. SetJogStepSize then also resets StepSize and the range.
            CurrentSteps = _genericPiezoModel.GetJogSteps();
            switch (CurrentMode)
            {
                case ControlDisplayModes.Voltage:
                    SetJogStepSize(CurrentSteps.VoltageStepSize);
                    break;
                case ControlDisplayModes.Percent:
                    SetJogStepSize(CurrentSteps.PercentageStepSize);
                    break;
                case ControlDisplayModes.Position:
                    SetJogStepSize(CurrentSteps.PositionStepSize);
                    break;
            }
            // UpdateStr fetches the jog steps again, so the text shows what the device reports
            // rather than the edited StepSize.
            UpdateStr();
        }

        /// <summary>
        /// Updates the jog step string from the current display parameter.
        /// </summary>
        protected virtual void UpdateStr()
        {
            // While disconnected, JogStepStr and Units keep their last values.
            if (_genericPiezoModel == null || !_genericPiezoModel.IsConnected)
            {
                return;
            }
            CurrentSteps = _genericPiezoModel.GetJogSteps();
            switch (CurrentMode)
            {
                case ControlDisplayModes.Voltage:
                    JogStepStr = $"{CurrentSteps.VoltageStepSize} {DeviceUnits.DisplayUnits(ControlDisplayModes.Voltage)}";
                    Units = DeviceUnits.DisplayUnits(ControlDisplayModes.Voltage);
                    break;
                case ControlDisplayModes.Percent:
                    JogStepStr = $"{CurrentSteps.PercentageStepSize} {DeviceUnits.DisplayUnits(ControlDisplayModes.Percent)}";
                    Units = DeviceUnits.DisplayUnits(ControlDisplayModes.Percent);
                    break;
                case ControlDisplayModes.Position:
                    JogStepStr = $"{CurrentSteps.PositionStepSize} {PositionUnits}";
                    Units = PositionUnits;
                    break;
            }
        }

        public void RefreshParameters(ControlDisplayModes mode)
        {
            // An unchanged mode does nothing. The model is read without a null check, so
            // Initialize must have supplied one.
            if (CurrentMode != mode)
            {
                CurrentMode = mode;
                if (_genericPiezoModel.IsConnected)
                {
                    Update(); // the jog steps can be different for different modes
                }
            }
        }

        protected virtual void UpdateStepSize()
        {
            switch (CurrentMode)
            {
                case ControlDisplayModes.Voltage:
                    CurrentSteps.VoltageStepSize = StepSize;
                    break;
                case ControlDisplayModes.Percent:
                    CurrentSteps.PercentageStepSize = StepSize;
                    break;
                case ControlDisplayModes.Position:
                    CurrentSteps.PositionStepSize = StepSize;
                    break;
            }
            // All three mode values are sent back. Only the current mode's field differs from the
            // last read.
            _genericPiezoModel.SetJogSteps(CurrentSteps);
        }

        protected virtual void UpdateSettings(PiezoDeviceSettings currentSettings)
        {
            // The settings object is only edited in place. Even when it is null or the device is
            // disconnected, the step below still becomes the new baseline, so StepSizeModified
            // turns false either way.
            if (currentSettings != null && _genericPiezoModel.IsConnected)
            {
                switch (CurrentMode)
                {
                    case ControlDisplayModes.Voltage:
                        currentSettings.Control.VoltageStepSize = StepSize;
                        break;
                    case ControlDisplayModes.Percent:
                        currentSettings.Control.PercentageStepSize = StepSize;
                        break;
                    case ControlDisplayModes.Position:
                        currentSettings.Control.PositionStepSize = StepSize;
                        break;
                }
            }

            SetJogStepSize(StepSize);
        }

        protected virtual void Set(string pars)
        {
            // Order matters here. The device is written first, then the settings object, and
            // UpdateSettings finally rebases StepSize, which clears the modified state.
            if (_genericPiezoModel.IsConnected)
            {
                UpdateStepSize(); // update current settings
            }

            DeviceSettings currentSettings = _createSettingsFactory.GetSettings(_deviceConfiguration);
            // A settings object that is not PiezoDeviceSettings becomes null here, and
            // UpdateSettings then skips the settings edit.
            PiezoDeviceSettings ps = currentSettings as PiezoDeviceSettings;
            UpdateSettings(ps);

            // close the dialog if the argument is not "1"
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                // Example: a binding that passes "1" keeps the popup open after applying. Null,
                // empty or any other text closes it.
                IsOpen1 = false;
            }
            UpdateStr();
        }

        private void Reset(string pars)
        {
            // Restores StepSize to the committed baseline without touching the device or the
            // settings.
            ResetJogParameters();

            // close the dialog if the argument is not "1"
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen1 = false;
            }
            UpdateStr();
        }

        private bool _isOpen1;

        public bool IsOpen1
        {
            get { return _isOpen1; }
            set
            {
                _isOpen1 = value;
                RaisePropertyChanged(() => IsOpen1);
            }
        }

        private string _jogStepStr;

        public string JogStepStr
        {
            get { return _jogStepStr; }
            set
            {
                _jogStepStr = value;
                RaisePropertyChanged(() => JogStepStr);
            }
        }

        private string _units;
        public string Units
        {
            get { return _units; }
            set
            {
                _units = value;
                RaisePropertyChanged(() => Units);
            }
        }
    }
}
