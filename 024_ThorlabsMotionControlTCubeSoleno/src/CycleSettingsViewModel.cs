/*
 * Edits the solenoid's cycle timing: the open time, the closed time and the number of cycles,
 * where zero means no limit. GetSettings converts the device's cycle section into up/down controls
 * and an unlimited flag, and PutSettings converts the same state back. IsValid is set only after a
 * successful load, and the owning page skips PutSettings when it is false.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.SolenoidCLI;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    public class CycleSettingsViewModel : TCubeSolenoidSettingsViewModel
    {
        public CycleSettingsViewModel(IEditableSource owner) : 
            base(owner)
        {
        }
        /// <summary>
        /// Limits shared by both time controls (seconds, step 0.01) and by the cycle-count control
        /// (step 1).
        /// </summary>
        private static readonly int _minCycles = 1;
        private static readonly int _maxCycles = 1000000;
        private static readonly decimal _minDuration = 0.01M;
        private static readonly decimal _maxDuration = 10000M;

        protected string DisplayUnits(int mode)
        {
            return "";

        }
        private DecimalUpDownViewModel _onCycleTimeViewModel;
        private DecimalUpDownViewModel _offCycleTimeViewModel;
        private IntegerUpDownViewModel _cycleCountViewModel;
        private bool _unlimitedCycles;

        public override void GetSettings(ITCubeSolenoidDeviceSettings deviceSettings, DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so a settings object without a cycle section leaves this view model
            // invalid instead of keeping the state of an earlier load.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            // get the settings to display from the settings file
            var cycleSettings = deviceSettings.Cycle;
            if (cycleSettings != null)
            {
                // ensure no settings changed messages.
                _updateOwner = false;
                // populate the controls
                OnCycleTimeViewModel = new DecimalUpDownViewModel(_owner, (decimal)cycleSettings.OpenTime / 1000, _minDuration, _maxDuration, _minDuration, "s");
                OffCycleTimeViewModel = new DecimalUpDownViewModel(_owner, (decimal)cycleSettings.ClosedTime / 1000, _minDuration, _maxDuration, _minDuration, "s");

                // A count of zero or less is shown as unlimited, with the count control preset to
                // 1000 so a value is ready if unlimited is turned off.
                if (cycleSettings.NumberOfCycles > 0)
                {
                    UnlimitedCycles = false;
                    CycleCountViewModel = new IntegerUpDownViewModel(_owner, cycleSettings.NumberOfCycles, _minCycles, _maxCycles,1);
                }
                else
                {
                    UnlimitedCycles = true;
                    CycleCountViewModel = new IntegerUpDownViewModel(_owner, 1000, _minCycles, _maxCycles,1);
                }

                _updateOwner = true;
                ActiveSettings = cycleSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ITCubeSolenoidDeviceSettings deviceSettings)
        {
            var cycleSettings = deviceSettings.Cycle;
            if (cycleSettings != null)
            {
                // Multiplying back by 1000 and casting truncates any further fraction, so 0.25 s
                // is written as 250 and 0.0125 s as 12.
                cycleSettings.OpenTime = (int)(_onCycleTimeViewModel.Value * 1000);
                cycleSettings.ClosedTime = (int)(_offCycleTimeViewModel.Value * 1000);
                // Unlimited writes zero, which GetSettings reads back as unlimited, and the count
                // control's value is ignored.
                if (_unlimitedCycles)
                {
                    cycleSettings.NumberOfCycles = 0;
                }
                else
                {
                    cycleSettings.NumberOfCycles = _cycleCountViewModel.Value;
                }
            }
        }

        public DecimalUpDownViewModel OffCycleTimeViewModel
        {
            get { return _offCycleTimeViewModel; }
            set 
            {
                _offCycleTimeViewModel = value;
                RaisePropertyChanged(() => OffCycleTimeViewModel);
            }
        }

        public DecimalUpDownViewModel OnCycleTimeViewModel
        {
            get { return _onCycleTimeViewModel; }
            set
            {
                _onCycleTimeViewModel = value;
                RaisePropertyChanged(() => OnCycleTimeViewModel);
            }
        }

        public IntegerUpDownViewModel CycleCountViewModel
        {
            get { return _cycleCountViewModel; }
            set
            {
                _cycleCountViewModel = value;
                RaisePropertyChanged(() => CycleCountViewModel);
            }
        }

        public bool UnlimitedCycles
        {
            get { return _unlimitedCycles; }
            set
            {
                _unlimitedCycles = value;
                RaisePropertyChanged(() => UnlimitedCycles);
                // Calls MarkAsModified on every change, including when GetSettings sets the flag
                // during loading.
                MarkAsModified();
            }
        }
    }
}
