/*
 * Edits the solenoid cycle: open time, closed time and number of cycles. GetSettings divides the
 * device times by 1000 and shows them in seconds on spinners limited to 0.01–10000 in 0.01 steps.
 * A stored count of zero or less becomes the UnlimitedCycles flag. PutSettings reverses this: it
 * multiplies by 1000, truncates to int and writes 0 cycles when the flag is set. _updateOwner is
 * false while the controls are rebuilt and true again afterwards.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    public class CycleSettingsViewModel : KCubeSolenoidSettingsViewModel
    {
        #region Fields
        private DecimalUpDownViewModel _onCycleTimeViewModel;
        private DecimalUpDownViewModel _offCycleTimeViewModel;
        private IntegerUpDownViewModel _cycleCountViewModel;
        private bool _unlimitedCycles;
        /// <summary>
        /// The count spinner never goes below 1, so "unlimited" is kept in its own flag instead of
        /// as a count of 0.
        /// </summary>
        private const int _minCycles = 1;
        private const int _maxCycles = 1000000;

        const decimal _minDuration = 0.01M;
        const decimal _maxDuration = 10000.00M;
        #endregion

        #region Properties
        public CycleSettingsViewModel(IEditableSource owner) : base(owner)
        {
        }

        protected string DisplayUnits(int mode)
        {
            return "";
        }

        public override void GetSettings(IKCubeSolenoidDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so a null Cycle leaves the section invalid; the page is then invalid
            // and PutSettings skips this section.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.Cycle;
            if (settings != null)
            {
                // Stays false while the spinners and the flag are replaced, including the
                // MarkAsModified call in the UnlimitedCycles setter.
                _updateOwner = false;

                // The decimal cast comes before the division, so the fraction is kept: 250 becomes
                // 0.25 s and not 0.
                OnCycleTimeViewModel = new DecimalUpDownViewModel(_owner, (decimal)settings.OpenTime / 1000, _minDuration, _maxDuration, _minDuration, "s");
                OffCycleTimeViewModel = new DecimalUpDownViewModel(_owner, (decimal)settings.ClosedTime / 1000, _minDuration, _maxDuration, _minDuration, "s");
                // Zero or a negative count is read as unlimited.
                if (settings.NumberOfCycles > 0)
                {
                    UnlimitedCycles = false;
                    CycleCountViewModel = new IntegerUpDownViewModel(_owner, settings.NumberOfCycles, _minCycles, _maxCycles, 1);
                }
                else
                {
                    UnlimitedCycles = true;
                    // In unlimited mode the spinner gets 1000, so clearing the flag shows a count
                    // inside the 1–1000000 range.
                    CycleCountViewModel = new IntegerUpDownViewModel(_owner, 1000, _minCycles, _maxCycles, 1);
                }

                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IKCubeSolenoidDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.Cycle;
            if (settings != null)
            {
                // The cast truncates toward zero: 0.255 s gives 255, and 0.0105 s gives 10.
                settings.OpenTime = (int) (_onCycleTimeViewModel.Value * 1000);
                settings.ClosedTime = (int) (_offCycleTimeViewModel.Value * 1000);
                // Unlimited writes 0, the value GetSettings reads back as unlimited.
                settings.NumberOfCycles = _unlimitedCycles ? 0 : _cycleCountViewModel.Value;
            }
        }
        public DecimalUpDownViewModel OffCycleTimeViewModel
        {
            get => _offCycleTimeViewModel;
            set
            {
                _offCycleTimeViewModel = value;
                RaisePropertyChanged(() => OffCycleTimeViewModel);
            }
        }

        public DecimalUpDownViewModel OnCycleTimeViewModel
        {
            get => _onCycleTimeViewModel;
            set
            {
                _onCycleTimeViewModel = value;
                RaisePropertyChanged(() => OnCycleTimeViewModel);
            }
        }

        public IntegerUpDownViewModel CycleCountViewModel
        {
            get => _cycleCountViewModel;
            set
            {
                _cycleCountViewModel = value;
                RaisePropertyChanged(() => CycleCountViewModel);
            }
        }

        public bool UnlimitedCycles
        {
            get => _unlimitedCycles;
            set
            {
                _unlimitedCycles = value;
                RaisePropertyChanged(() => UnlimitedCycles);
                // Unlike the spinner properties, toggling the flag also marks the section
                // modified.
                MarkAsModified();
            }
        
        }
#endregion
    }
}
