/*
 * Edits one motor channel's button settings: a button mode and two positions counted in steps.
 * GetSettings reads the device's button section for the stored channel into ButtonMode and into
 * two newly built integer editors, and PutSettings writes the same three values back. While the
 * loaded values are assigned, _updateOwner is false and is set back to true afterwards.
 * PutSettings depends on GetSettings having run with a non-null section first, because that is the
 * only place the position editors are created.
 */
namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    using System.Collections.Generic;
    using System.Linq.Expressions;

    using DeviceManagerUI.ViewModels;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.TCube.InertialMotorCLI;
    using InertialMotorButtonModes = Thorlabs.MotionControl.TCube.InertialMotorCLI.ButtonParams.InertialMotorButtonModes;
    using Thorlabs.MotionControl.Tools.WPF;

    /// <summary>
    /// Provides the ViewModel for the Inertial Motor channel button parameters.
    /// </summary>
    public class ButtonSettingsViewModel : InertialMotorSettingsViewModel
    {
        private IntegerUpDownViewModel _position1ViewModel;
        private IntegerUpDownViewModel _position2ViewModel;
        /// <summary>
        /// Fixed at construction. It picks which channel entry of the button section is read and
        /// written.
        /// </summary>
        private readonly InertialMotorStatus.MotorChannels _channel;

        /// <summary>
        /// Maps each button mode to the text returned by EnumDescriptions. It is filled once in the
        /// constructor and is not rebuilt on later loads.
        /// </summary>
        private Dictionary<InertialMotorButtonModes, string> _buttonModesTable;
        private InertialMotorButtonModes _buttonMode;

        public ButtonSettingsViewModel(IEditableSource owner, InertialMotorStatus.MotorChannels channel) : base(owner)
        {
            _channel = channel;

            ButtonModes = EnumAttribute.EnumDescriptions<InertialMotorButtonModes>();
        }

        protected string DisplayUnits(int mode)
        {
            return "";
        }

        public override void GetSettings(IInertialMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared before loading, so a null button section leaves this section invalid.
            // Invalid sections are excluded from the page's validity and from PutSettings.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            var settings = deviceSettings.Button;
            if (settings != null)
            {
                // Off while the loaded values are assigned, including the ButtonMode setter that
                // calls MarkAsModified.
                _updateOwner = false;

                ButtonMode = settings.Channel(_channel).ButtonMode;
                // The editors are rebuilt on every load. Each is bounded by
                // DriveParams.Position_Min and Position_Max, uses a step of 1, and is labelled
                // "Steps".
                Position1ViewModel = new IntegerUpDownViewModel(_owner, settings.Channel(_channel).Position1, DriveParams.Position_Min, DriveParams.Position_Max, 1, "Steps", "");
                Position2ViewModel = new IntegerUpDownViewModel(_owner, settings.Channel(_channel).Position2, DriveParams.Position_Min, DriveParams.Position_Max, 1, "Steps", "");

                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }
        public override void PutSettings(IInertialMotorDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.Button;
            if (settings != null)
            {
                // Writes the backing fields directly, so no change notification or MarkAsModified
                // runs on save.
                settings.Channel(_channel).ButtonMode = _buttonMode;
                settings.Channel(_channel).Position1 = _position1ViewModel.Value;
                settings.Channel(_channel).Position2 = _position2ViewModel.Value;
            }
        }
        public IntegerUpDownViewModel Position2ViewModel
        {
            get { return _position2ViewModel; }
            set
            {
                _position2ViewModel = value;
                RaisePropertyChanged(() => Position2ViewModel);
            }
        }
        public IntegerUpDownViewModel Position1ViewModel
        {
            get { return _position1ViewModel; }
            set
            {
                _position1ViewModel = value;
                RaisePropertyChanged(() => Position1ViewModel);
            }
        }
        public Dictionary<InertialMotorButtonModes, string> ButtonModes
        {
            get { return _buttonModesTable; }
            set
            {
                _buttonModesTable = value;
                RaisePropertyChanged(() => ButtonModes);
            }
        }
        public InertialMotorButtonModes ButtonMode
        {
            get { return _buttonMode; }
            set
            {
                _buttonMode = value;
                RaisePropertyChanged(() => ButtonMode);
                // Runs after the change notification, so any user edit of the mode flags the
                // section as modified.
                MarkAsModified();
            }
        }
    }
}
