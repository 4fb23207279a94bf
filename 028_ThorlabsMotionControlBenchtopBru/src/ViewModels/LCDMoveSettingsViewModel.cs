/*
 * Edits the jog and preset-position part of a motor's LCD move settings: it turns device values
 * into bounded, unit-scaled editors and writes the edited values back. GetSettings must run first.
 * It builds six MMScaledDecimalUpDownViewModel editors whose limits come from the stage's physical
 * travel, the rotation mode and the unit converter, copies the jog and stop modes, and sets
 * IsValid only once everything has loaded. PutSettings copies the editors and modes back only
 * while IsValid is true. Unit events rescale or relabel the editors in place, and rotation mode
 * changes rebuild the jog mode list and restore the last mode that was chosen.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using System.Linq.Expressions;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    public class LCDMoveSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// The rotation link may be null, and then no mode-change handler is attached; the units
        /// manager is always subscribed. ConfigureViewModel runs before StopModes is filled.
        /// </summary>
        public LCDMoveSettingsViewModel(SettingsUnitsManager unitsManager,
                                        DeviceUnitConverter deviceUnitConverter, 
                                        IEditableSource owner,
                                        RotationSettingsViewModel.RotationModeLink rotationSettings,
                                        int column = 1) : base(unitsManager, owner, column, false)
        {
            _rotationSettings = rotationSettings;
            _deviceUnitConverter = deviceUnitConverter;
            if (_rotationSettings != null)
            {
                _rotationSettings.ModeChanged += rotationSettings_ModeChanged;
            }
            ConfigureViewModel();
            StopModes =
                new Dictionary<StopModesX, string>
                    {
                        { StopModesX.Profiled, "Profiled" }, 
                        { StopModesX.Immediate, "Immediate" }, 
                    };

            unitsManager.UnitsUpdated += UnitsManagerUnitsUpdated;
        }

        #region Configuration
        /// <summary>
        /// Rebuilds the two-entry jog mode list and reapplies _desiredJogMode with desired set to
        /// false. The active mode therefore returns to the last one chosen through JogMode, and
        /// that recorded choice is not overwritten. At construction, _desiredJogMode still holds
        /// its default value. Each call also marks the settings as modified, through SetJogMode.
        /// </summary>
        private void ConfigureViewModel()
        {
            JogModes =
                new Dictionary<JogModesX, string>
                {
                    { JogModesX.Jog, "Jog" }, 
                    { JogModesX.Continuous, "Continuous" }, 
                };
            SetJogMode(_desiredJogMode, false);
        }

        /// <summary>
        /// Every rotation mode change triggers the same rebuild; the mode argument is not read.
        /// </summary>
        private void rotationSettings_ModeChanged(object sender, RotationSettings.RotationModes mode)
        {
            ConfigureViewModel();
        }
        #endregion

        #region UnitsManagerUnitsUpdated
        private void UnitsManagerUnitsUpdated(object sender, SettingsUnitsManager.UnitsUpdatedArgs e)
        {
            // The editors exist only after a successful GetSettings, so unit events that arrive
            // earlier are ignored.
            if (JogStepSizeViewModel == null || JogMaxVelocityViewModel == null || JogAccelerationViewModel == null
                || PresetPosition1ViewModel == null || PresetPosition2ViewModel == null || PresetPosition3ViewModel == null)
            {
                return;
            }
            // UpdateType is a flag set, so one event can carry both a new factor and new texts and
            // run both blocks.
            if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Factor))
            {
                JogStepSizeViewModel.SetFactor(e.Factor);
                JogMaxVelocityViewModel.SetFactor(e.Factor);
                JogAccelerationViewModel.SetFactor(e.Factor);
                PresetPosition1ViewModel.SetFactor(e.Factor);
                PresetPosition2ViewModel.SetFactor(e.Factor);
                PresetPosition3ViewModel.SetFactor(e.Factor);
            }
            if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Texts))
            {
                // Step size and the presets show length units, while velocity and acceleration
                // each get their own unit text.
                JogStepSizeViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
                JogMaxVelocityViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Velocity));
                JogAccelerationViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Acceleration));
                PresetPosition1ViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
                PresetPosition2ViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
                PresetPosition3ViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
            }
        }
        #endregion
        #region GetSettings
        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Cleared first, so every early return below leaves the view model invalid and
            // PutSettings then writes nothing.
            IsValid = false;
            var currentPosition = deviceSettings.Physical;

            // Without physical settings there are no travel limits to bound the editors. An error
            // box is shown and nothing is loaded, not even the base settings.
            if (currentPosition == null)
            {
                System.Windows.MessageBox.Show("Settings not available", "Error");
                return;
            }
            base.GetSettings(deviceSettings, settingsLoadType);

            var lcdMoveSettings = deviceSettings as ILCDMoveSettings;
            // Settings that expose no LCD move data return here after the base has loaded, with
            // IsValid still false.
            if (lcdMoveSettings == null || lcdMoveSettings.LCDMove == null) return;

            var moveSettings = lcdMoveSettings.LCDMove;
            var rotationSettings = deviceSettings.Rotation;

            // The range is the travel span in device units; for example, limits of 0 and 25 give
            // 25.
            var range = currentPosition.MaxPosUnit - currentPosition.MinPosUnit;
            decimal 
                minSmallStepDeviceUnits = 0.1M, 
                maxSmallStepDeviceUnits = 0.1M;
            // For linear travel, the loop multiplies by ten from 0.1 while the next value still
            // fits. It ends on the largest power of ten not above the range, and never below 0.1.
            // A range of 25 steps through 0.1, 1 and 10, then stops because 100 exceeds 25; a
            // range of 0.05 leaves 0.1. The minimum comes from the converter's
            // DeviceUnitToSmallestNonZeroReal for one length unit.
            if (currentPosition.TravelMode == PhysicalSettings.TravelModes.Linear)
            {
                // Make tight fit to allowable range!
                for (maxSmallStepDeviceUnits = 0.1M; maxSmallStepDeviceUnits*10 <= range; maxSmallStepDeviceUnits *= 10);
                minSmallStepDeviceUnits = _deviceUnitConverter.DeviceUnitToSmallestNonZeroReal(1, DeviceUnitConverter.UnitType.Length);
                
                JogStepSizeViewModel = new MMScaledDecimalUpDownViewModel(_owner,
                   moveSettings.JogStepSize,
                   minSmallStepDeviceUnits,
                   maxSmallStepDeviceUnits,
                   UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
            }
            else
            {
                // Make tight fit to allowable range!
                for (maxSmallStepDeviceUnits = 360.0M; maxSmallStepDeviceUnits > range && maxSmallStepDeviceUnits > 10.0M; maxSmallStepDeviceUnits -= 10);
                // For rotational travel, the preceding loop counts down from 360 by tens while the
                // value exceeds the range and is above 10. It ends on the largest multiple of ten,
                // up to 360, that does not exceed the range, and never below 10: a range of 45
                // gives 40, and a range of 5 gives 10. The minimum is taken from the converter, as
                // in the linear case.
                minSmallStepDeviceUnits = _deviceUnitConverter.DeviceUnitToSmallestNonZeroReal(1, DeviceUnitConverter.UnitType.Length);

                // The computed maximum is used only when there are no rotation settings or the
                // mode is unlimited. A rotational range mode caps the step at 360, and any other
                // mode uses 0.0001 to 360 without the converter minimum.
                if (rotationSettings == null || rotationSettings.RotationMode == RotationSettings.RotationModes.RotationalUnlimited )
                {
                    JogStepSizeViewModel = new MMScaledDecimalUpDownViewModel(
                        _owner,
                        moveSettings.JogStepSize,
                        minSmallStepDeviceUnits,
                        maxSmallStepDeviceUnits,
                        UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
                }
                else if (rotationSettings.RotationMode == RotationSettings.RotationModes.RotationalRange)
                {
                    JogStepSizeViewModel = new MMScaledDecimalUpDownViewModel(
                        _owner,
                        moveSettings.JogStepSize,
                        minSmallStepDeviceUnits,
                        360,
                        UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
                }
                else
                {
                    JogStepSizeViewModel = new MMScaledDecimalUpDownViewModel(
                        _owner,
                        moveSettings.JogStepSize,
                        0.0001M,
                        360,
                        UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
                }
            }
            // Each editor gets the current unit factor right after it is created, since
            // UnitsUpdated events only reach editors that already exist.
            JogStepSizeViewModel.SetFactor(UnitsManager.Factor);

            // Jog velocity and acceleration run from 0 up to the stage's maximum velocity and
            // maximum acceleration.
            JogMaxVelocityViewModel = new MMScaledDecimalUpDownViewModel(
                                                _owner, moveSettings.JogMaxVel,
                                                0,
                                                currentPosition.MaxVelUnit ,
                                                UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Velocity));
            JogMaxVelocityViewModel.SetFactor(UnitsManager.Factor);

            JogAccelerationViewModel = new MMScaledDecimalUpDownViewModel(
                                                        _owner,
                                                        moveSettings.JogAccn,
                                                        0,
                                                        currentPosition.MaxAccnUnit ,
                                                        UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Acceleration));
            JogAccelerationViewModel.SetFactor(UnitsManager.Factor);

            // All three presets share the stage's position limits.
            PresetPosition1ViewModel = new MMScaledDecimalUpDownViewModel(
                _owner,
                moveSettings.PresetPosition1,
                currentPosition.MinPosUnit,
                currentPosition.MaxPosUnit,
                UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
            PresetPosition1ViewModel.SetFactor(UnitsManager.Factor);

            PresetPosition2ViewModel = new MMScaledDecimalUpDownViewModel(
                _owner,
                moveSettings.PresetPosition2,
                currentPosition.MinPosUnit,
                currentPosition.MaxPosUnit,
                UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
            PresetPosition2ViewModel.SetFactor(UnitsManager.Factor);

            PresetPosition3ViewModel = new MMScaledDecimalUpDownViewModel(
                _owner,
                moveSettings.PresetPosition3,
                currentPosition.MinPosUnit,
                currentPosition.MaxPosUnit,
                UnitsManager.DeviceUnits.DisplayUnits(DeviceUnitConverter.UnitType.Length));
            PresetPosition3ViewModel.SetFactor(UnitsManager.Factor);

            // The loaded modes are assigned while _updateOwner is cleared, and it is restored
            // afterwards; both setters call MarkAsModified. Going through JogMode also records the
            // loaded mode as the desired one, so a later rotation mode change restores it.
            _updateOwner = false; ;
            JogMode = (JogModesX)moveSettings.ControlMode;
            JogStopMode = (StopModesX)moveSettings.JogStopMode;
            _updateOwner = true;
            // IsValid is set only after every editor exists; PutSettings relies on this.
            IsValid = true;

            // Whether these settings count as active depends on the load option passed in.
            ActiveSettings = moveSettings.IsActiveSettings(settingsLoadType);
        }
        #endregion

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            // When the last load failed or returned early, the device settings are left as they
            // were.
            if (IsValid)
            {
                var lcdMoveSettings = deviceSettings as ILCDMoveSettings;
                if (lcdMoveSettings != null)
                {
                    var moveSettings = lcdMoveSettings.LCDMove;
                    if (moveSettings != null)
                    {
                        // Each editor's ValueMM is written back. The mode casts convert by
                        // underlying numeric value, so the enums on the two sides must share their
                        // numbering.
                        moveSettings.JogStepSize = _jogStepSizeViewModel.ValueMM;
                        moveSettings.JogMaxVel = _jogMaxVelocityViewModel.ValueMM;
                        moveSettings.JogAccn = _jogAccelerationViewModel.ValueMM;
                        moveSettings.ControlMode = (JogParametersBase.JogModes) _jogMode;
                        moveSettings.JogStopMode = (JogParametersBase.StopModes) _jogStopMode;
                        moveSettings.PresetPosition1 = _presetPosition1ViewModel.ValueMM;
                        moveSettings.PresetPosition2 = _presetPosition2ViewModel.ValueMM;
                        moveSettings.PresetPosition3 = _presetPosition3ViewModel.ValueMM;
                    }
                }
            }
        }
        #region Properties
        /// <summary>
        /// Each editor setter raises a change notification, so bindings pick up the replacement
        /// editors that GetSettings builds on every load.
        /// </summary>
        public MMScaledDecimalUpDownViewModel JogAccelerationViewModel
        {
            get { return _jogAccelerationViewModel; }

            set
            {
                _jogAccelerationViewModel = value;
                RaisePropertyChanged(() => JogAccelerationViewModel);
            }
        }

        public MMScaledDecimalUpDownViewModel JogMaxVelocityViewModel
        {
            get { return _jogMaxVelocityViewModel; }

            set
            {
                _jogMaxVelocityViewModel = value;
                RaisePropertyChanged(() => JogMaxVelocityViewModel);
            }
        }

        public MMScaledDecimalUpDownViewModel JogStepSizeViewModel
        {
            get { return _jogStepSizeViewModel; }

            set
            {
                _jogStepSizeViewModel = value;
                RaisePropertyChanged(() => JogStepSizeViewModel);
            }
        }

        public MMScaledDecimalUpDownViewModel PresetPosition1ViewModel
        {
            get { return _presetPosition1ViewModel; }

            set
            {
                _presetPosition1ViewModel = value;
                RaisePropertyChanged(() => PresetPosition1ViewModel);
            }
        }

        public MMScaledDecimalUpDownViewModel PresetPosition2ViewModel
        {
            get { return _presetPosition2ViewModel; }

            set
            {
                _presetPosition2ViewModel = value;
                RaisePropertyChanged(() => PresetPosition2ViewModel);
            }
        }

        public MMScaledDecimalUpDownViewModel PresetPosition3ViewModel
        {
            get { return _presetPosition3ViewModel; }

            set
            {
                _presetPosition3ViewModel = value;
                RaisePropertyChanged(() => PresetPosition3ViewModel);
            }
        }
        /// <summary>Gets or sets the jog modes drop down.</summary>
        /// <value>
        /// The jog mode.
        /// </value>
        public Dictionary<JogModesX, string> JogModes
        {
            get { return _jogModes; }

            set
            {
                _jogModes = value;
                RaisePropertyChanged(()=>JogModes);
            }
        }
        /// <summary>Gets or sets the jog stop modes drop down.</summary>
        /// <value>
        /// The stop mode.
        /// </value>
        public Dictionary<StopModesX, string> StopModes
        {
            get { return _stopModes; }

            set
            {
                _stopModes = value;
                RaisePropertyChanged(()=>StopModes);
            }
        }
        /// <summary>
        /// desired is true only for changes made through JogMode. ConfigureViewModel passes false,
        /// so restoring a mode keeps the recorded choice. Every call raises a change notification
        /// and marks the settings as modified.
        /// </summary>
        private void SetJogMode(JogModesX jogMode, bool desired)
        {
            if (desired)
            {
                _desiredJogMode = jogMode;    
            }
            _jogMode = jogMode;
            RaisePropertyChanged(() => JogMode);
            MarkAsModified();
        }

        /// <summary>Gets or sets the mode.</summary>
        /// <value>
        /// The JogMode.
        /// </value>
        public JogModesX JogMode
        {
            get { return _jogMode; }

            set
            {
                SetJogMode(value, true);
            }
        }
        /// <summary>
        /// Gets or sets the jog stop mode.
        /// </summary>
        public StopModesX JogStopMode
        {
            get { return _jogStopMode; }

            set
            {
                _jogStopMode = value;
                RaisePropertyChanged(() => JogStopMode);
                MarkAsModified();
            }
        }
        #endregion
        #region Implementation
        private MMScaledDecimalUpDownViewModel _jogStepSizeViewModel;
        private MMScaledDecimalUpDownViewModel _jogAccelerationViewModel;
        private MMScaledDecimalUpDownViewModel _jogMaxVelocityViewModel;
        private MMScaledDecimalUpDownViewModel _presetPosition1ViewModel;
        private MMScaledDecimalUpDownViewModel _presetPosition2ViewModel;
        private MMScaledDecimalUpDownViewModel _presetPosition3ViewModel;

        /// <summary>
        /// The last jog mode set through JogMode; ConfigureViewModel restores it whenever it
        /// rebuilds the jog mode list.
        /// </summary>
        private JogModesX _desiredJogMode;
        private JogModesX _jogMode;
        private StopModesX _jogStopMode;

        private Dictionary<JogModesX, string> _jogModes;
        private Dictionary<StopModesX, string> _stopModes;

        
        /// <summary>
        /// Null when the view model is built without a rotation link; only the constructor reads
        /// it.
        /// </summary>
        private readonly RotationSettingsViewModel.RotationModeLink _rotationSettings;
        /// <summary>
        /// Supplies the smallest nonzero step that serves as the jog step editor's lower bound for
        /// linear travel, unlimited rotation and rotational range modes.
        /// </summary>
        private readonly DeviceUnitConverter _deviceUnitConverter;

        #endregion
    }
}
