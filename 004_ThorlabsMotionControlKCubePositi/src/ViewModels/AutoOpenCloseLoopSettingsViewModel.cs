/*
 * Edits the auto open/close loop flag together with the Trig1SumMin trigger value, and keeps that
 * value in step with another editor through a shared sum handler. GetSettings loads both values
 * from the device settings and wires change handlers in both directions. PutSettings writes both
 * values back, casting the sum to short. The same handler instance is given to the trigger config
 * section, so a change made in either section shows in the other.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using System.ComponentModel;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    /// <summary>
    /// A view model for the KPA101 auto open/close loop settings.
    /// </summary>
    public class AutoOpenCloseLoopSettingsViewModel : PositionAlignerSettingsViewModel
    {
        private bool _autoOpenCloseLoop;

        private IntegerUpDownViewModel _trig1SumMinViewModel;

        /// <summary>
        /// Shared with the trigger config view model; its SharedSum holds the value that both
        /// editors show.
        /// </summary>
        private readonly TriggerConfigSettingsViewModel.SharedSumHandler _sharedSumHandler;

        public AutoOpenCloseLoopSettingsViewModel(IEditableSource owner, TriggerConfigSettingsViewModel.SharedSumHandler sharedSumHandler)
            : base(owner, false)
        {
            _sharedSumHandler = sharedSumHandler;
        }

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false unless both the trigger config and auto loop sections exist. The
            // page host only calls PutSettings on valid sections, so PutSettings never runs
            // without a Trig1SumMin view model.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            TriggerConfigSettings tcSetting = deviceSettings.TriggerConfig;
            AutoOpenCloseLoopSettings lrSetting = deviceSettings.AutoOpenCloseLoop;

            if (lrSetting != null && tcSetting != null)
            {
                // Cleared while the loaded values are assigned and set back before ActiveSettings,
                // so the AutoOpenCloseLoop setter (which calls MarkAsModified) runs during loading
                // with the flag off.
                _updateOwner = false;

                Trig1SumMinViewModel = new IntegerUpDownViewModel(_owner, tcSetting.Trig1SumMin, 1, 99, 1, "", "");
                Trig1SumMinViewModel.PropertyChanged += Trig1SumMinViewModel_PropertyChanged;

                AutoOpenCloseLoop = lrSetting.AutoOpenCloseLoop;
                _sharedSumHandler.SharedSumChanged += _sharedSumHandler_SharedSumChanged;

                _updateOwner = true;
                ActiveSettings = lrSetting.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }


        /// <summary>
        /// Runs when the other editor changes the sum. The inequality check avoids writing the same
        /// value back, which would raise Value again and call SetSum in a loop.
        /// </summary>
        void _sharedSumHandler_SharedSumChanged(int sharedSum)
        {
            if (Trig1SumMinViewModel.Value != sharedSum)
                Trig1SumMinViewModel.Value = sharedSum;
        }

        void Trig1SumMinViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sends local edits of Value to the shared handler. Only a differing value is sent, so
            // an update that came from the shared handler does not bounce back.
            if (e.PropertyName == "Value")
                if (_sharedSumHandler.SharedSum != Trig1SumMinViewModel.Value)
                    _sharedSumHandler.SetSum(Trig1SumMinViewModel.Value);
        }


        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            AutoOpenCloseLoopSettings lrSetting = deviceSettings.AutoOpenCloseLoop;
            TriggerConfigSettings tcSetting = deviceSettings.TriggerConfig;
            if (lrSetting != null && tcSetting != null)
            {
                lrSetting.AutoOpenCloseLoop = _autoOpenCloseLoop;
                // The up/down value is an int and is cast to short for the device field.
                tcSetting.Trig1SumMin = (short)_trig1SumMinViewModel.Value;
            }
        }

        public bool AutoOpenCloseLoop
        {
            get { return _autoOpenCloseLoop; }
            set
            {
                _autoOpenCloseLoop = value;
                RaisePropertyChanged(() => AutoOpenCloseLoop);
                MarkAsModified();
            }
        }

        public IntegerUpDownViewModel Trig1SumMinViewModel
        {
            get { return _trig1SumMinViewModel; }
            set
            {
                _trig1SumMinViewModel = value;
                RaisePropertyChanged(() => Trig1SumMinViewModel);
            }
        }
    }
}
