/*
 * Exposes one channel's jog settings (mode, step size, rate and acceleration) as a settings page.
 * GetSettings reads the channel's Jog section into a mode value and three bounded integer editors,
 * and PutSettings writes them back to the same channel. The mode choices come from enum
 * descriptions loaded once in the constructor. GetSettings must run before PutSettings, which
 * reads the editor fields directly.
 */
#region Using Directives

using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.Tools.Common;

#endregion

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class JogSettingsViewModel : InertialMotorSettingsViewModel
    {
        protected string DisplayUnits(int mode)
        {
            return "";
        }

        public override void GetSettings(IInertialMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false until the Jog section is found and all editors are rebuilt; a
            // null Jog leaves the page invalid.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            JogSettings jog = deviceSettings.Jog;
            if (jog != null)
            {
                // While _updateOwner is false, setting JogMode still runs its setter, and that
                // setter calls MarkAsModified.
                _updateOwner = false;
                JogMode = jog.Channel(_channel).JogMode;
                // The step editor's range of 1 to 1,000,000 is fixed here and matches the range
                // ExtJogParamsViewModel uses. Rate and acceleration reuse the DriveParams limits
                // that the drive page also uses.
                JogStepViewModel = new IntegerUpDownViewModel(_owner, jog.Channel(_channel).JogStep,
                                                             1, 1000000, 1, "Steps", "");
                JogRateViewModel = new IntegerUpDownViewModel(_owner, jog.Channel(_channel).JogRate,
                                                             DriveParams.StepRate_Min, DriveParams.StepRate_Max, 1, "Steps/s", "");
                JogAccelerationViewModel = new IntegerUpDownViewModel(_owner, jog.Channel(_channel).JogAcceleration,
                             DriveParams.Acceleration_Min, DriveParams.Acceleration_Max, 1, "Steps/s²", "");

                _updateOwner = true;
                ActiveSettings = jog.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Writes the mode field and the three editor values into the channel, and does nothing
        /// when Jog is null.
        /// </summary>
        public override void PutSettings(IInertialMotorDeviceSettings deviceSettings)
        {
            JogSettings jog = deviceSettings.Jog;
            if (jog != null)
            {
                jog.Channel(_channel).JogMode = _jogMode;
                jog.Channel(_channel).JogStep = _jogStepViewModel.Value;
                jog.Channel(_channel).JogRate = _jogRateViewModel.Value;
                jog.Channel(_channel).JogAcceleration = _jogAccelerationViewModel.Value;
            }
        }

        public IntegerUpDownViewModel JogRateViewModel
        {
            get => _jogRateViewModel;
            set
            {
                _jogRateViewModel = value;
                RaisePropertyChanged(() => JogRateViewModel);
            }
        }

        public IntegerUpDownViewModel JogAccelerationViewModel
        {
            get => _jogAccelerationViewModel;
            set
            {
                _jogAccelerationViewModel = value;
                RaisePropertyChanged(() => JogAccelerationViewModel);
            }
        }


        public IntegerUpDownViewModel JogStepViewModel
        {
            get => _jogStepViewModel;
            set
            {
                _jogStepViewModel = value;
                RaisePropertyChanged(() => JogStepViewModel);
            }
        }

        /// <summary>
        /// Maps each jog mode to its description text, for a selection list.
        /// </summary>
        public Dictionary<InertialMotorJogMode, string> JogModes
        {
            get => _jogModesTable;
            set { _jogModesTable = value; RaisePropertyChanged(() => JogModes); }
        }

        public InertialMotorJogMode JogMode
        {
            get => _jogMode;
            // MarkAsModified runs on every assignment, even when the value is unchanged.
            set { _jogMode = value; RaisePropertyChanged(() => JogMode); MarkAsModified(); }
        }

        private IntegerUpDownViewModel _jogStepViewModel;
        private IntegerUpDownViewModel _jogRateViewModel;
        private IntegerUpDownViewModel _jogAccelerationViewModel;

        private readonly InertialMotorStatus.MotorChannels _channel;

        private Dictionary<InertialMotorJogMode, string> _jogModesTable;
        private InertialMotorJogMode _jogMode;

        public JogSettingsViewModel(IEditableSource owner, InertialMotorStatus.MotorChannels channel) : base(owner)
        {
            _channel = channel;
            // Filled once from the enum's descriptions. The table is never rebuilt by GetSettings.
            JogModes = EnumAttribute.EnumDescriptions<InertialMotorJogMode>();
        }
    }
}
