/*
 * Exposes one motor channel's drive settings (maximum voltage, step rate and step acceleration) as
 * three bounded integer editors. GetSettings builds the editors from that channel's values in the
 * device settings, and PutSettings writes the editors' values back into the same channel. The
 * channel is fixed at construction. GetSettings must have built the editors before PutSettings
 * runs, because PutSettings reads the editor fields directly.
 */
#region Using Directives

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;

#endregion

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class DriveSettingsViewModel : InertialMotorSettingsViewModel
    {
        protected string DisplayUnits(int mode)
        {
            return "";
        }

        public override void GetSettings(IInertialMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false until the Drive section is found and all three editors are
            // rebuilt. If Drive is null, the view model stays invalid and any earlier editors are
            // kept.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            DriveSettings drive = deviceSettings.Drive;
            if (drive != null)
            {
                // The inherited _updateOwner flag is held false for the whole rebuild. It is set
                // back to true only after all three editors exist.
                _updateOwner = false;
                // Each editor starts from the channel's stored value and gets a minimum and
                // maximum from DriveParams, a step of 1 and a unit label. Only the voltage limits
                // need an int cast.
                MaxVoltageViewModel = new IntegerUpDownViewModel(_owner, drive.Channel(_channel).MaxVoltage,
                                                             (int)DriveParams.MaxVoltage_Min, (int)DriveParams.MaxVoltage_Max, 1, "V", "");
                StepRateViewModel = new IntegerUpDownViewModel(_owner, drive.Channel(_channel).StepRate,
                                                             DriveParams.StepRate_Min, DriveParams.StepRate_Max, 1, "Steps/s", "");
                StepAccelerationViewModel = new IntegerUpDownViewModel(_owner, drive.Channel(_channel).StepAcceleration,
                                                             DriveParams.Acceleration_Min, DriveParams.Acceleration_Max, 1, "Steps/s²", "");
                _updateOwner = true;
                // ActiveSettings is taken from the Drive section's answer for the load option
                // passed in.
                ActiveSettings = drive.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Copies the three editor values into the channel, and writes nothing when Drive is null.
        /// If GetSettings never built the editors, the .Value reads throw NullReferenceException.
        /// </summary>
        public override void PutSettings(IInertialMotorDeviceSettings deviceSettings)
        {
            DriveSettings drive = deviceSettings.Drive;
            if (drive != null)
            {
                drive.Channel(_channel).MaxVoltage =_maxVoltageViewModel.Value;
                drive.Channel(_channel).StepRate = _stepRateViewModel.Value;
                drive.Channel(_channel).StepAcceleration = _stepAccelerationViewModel.Value;
            }
        }


        /// <summary>
        /// Each editor setter raises a change notification, so a binding picks up the new instance
        /// that every successful GetSettings creates.
        /// </summary>
        public IntegerUpDownViewModel StepRateViewModel
        {
            get => _stepRateViewModel;
            set
            {
                _stepRateViewModel = value;
                RaisePropertyChanged(() => StepRateViewModel);
            }
        }

        public IntegerUpDownViewModel StepAccelerationViewModel
        {
            get => _stepAccelerationViewModel;
            set
            {
                _stepAccelerationViewModel = value;
                RaisePropertyChanged(() => StepAccelerationViewModel);
            }
        }

        public IntegerUpDownViewModel MaxVoltageViewModel
        {
            get => _maxVoltageViewModel;
            set
            {
                _maxVoltageViewModel = value;
                RaisePropertyChanged(() => MaxVoltageViewModel);
            }
        }


        private IntegerUpDownViewModel _maxVoltageViewModel;
         private IntegerUpDownViewModel _stepRateViewModel;
        private IntegerUpDownViewModel _stepAccelerationViewModel;



        /// <summary>
        /// The motor channel whose drive settings are read and written; it cannot change after
        /// construction.
        /// </summary>
        private readonly InertialMotorStatus.MotorChannels _channel;

        public DriveSettingsViewModel(IEditableSource owner, InertialMotorStatus.MotorChannels channel) : base(owner)
        {
            _channel = channel;
        }
    }
}
