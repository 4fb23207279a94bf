/*
 * Replace-device panel. UpdateReplaceText walks a fixed chain of checks on the shared selection
 * and writes the first failure or a confirmation prompt into ReplaceText; its result, whether
 * replacement may proceed, becomes CanReplaceDevice. A replacement must pass
 * DeviceManager.AreDevicesCompatible and must match the original in whether its reference string
 * marks a motherboard. The replace command confirms with the prompt; when the sequence reports
 * success, it revalidates the sequence and refreshes the shared device lists and this panel's
 * text.
 */
using System;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using System.Windows;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class SequenceManagerReplaceViewModel : SequenceManagerFunctionViewModel
    {
        string _replaceText;
        bool _canReplaceDevice;
        private ICommand _getReplaceRelayCommand;

        public ICommand ClickReplaceRelayCommand
        {
            get
            {
                return _getReplaceRelayCommand ??
                       (_getReplaceRelayCommand = new RelayCommand(ReplaceDevice));
            }
        }

        public SequenceManagerReplaceViewModel(SequenceManagerSequenceInfoViewModel functionData)
            : base(functionData, "Replace Device")
        { }


        public string ReplaceText
        {
            get { return _replaceText; }
            set
            {
                _replaceText = value;
                RaisePropertyChanged(() => ReplaceText);
            }
        }

        public bool CanReplaceDevice
        {
            get { return _canReplaceDevice; }
            set
            {
                _canReplaceDevice = value;
                RaisePropertyChanged(() => CanReplaceDevice);
            }
        }

        private bool UpdateReplaceText()
        {
            if (_functionData.SequenceCollection.SequenceViewModels.Count == 0)
            {
                ReplaceText = "No sequences available to be managed.";
                return false;
            }

            if (_functionData.SelectedSequence == null)
            {
                ReplaceText = "Please select a sequence to manage.";
                return false;
            }

            if (_functionData.SequenceDevices.Count == 0)
            {
                ReplaceText = "No devices available to be replaced.";
                return false;
            }

            if (_functionData.AvailableDevices.Count == 0)
            {
                ReplaceText = "No replacement devices are available.";
                return false;
            }

            // Both sides must be chosen before compatibility is tested, because the next check
            // reads their ID and DeviceRefStr.
            if (_functionData.SelectedAvailableDevice == null || _functionData.SelectedSequenceDevice == null)
            {
                ReplaceText = "Please select the device to be replaced and the replacement device";
                return false;
            }

            // Both conditions must hold: "XYZ-0" against "XYZ-1" is rejected even when the IDs are
            // compatible, because only the first ends in "-0".
            if (!DeviceManager.AreDevicesCompatible(_functionData.SelectedAvailableDevice.ID,
                                                    _functionData.SelectedSequenceDevice.ID) ||
                IsMotherboard(_functionData.SelectedAvailableDevice.DeviceRefStr) !=
                IsMotherboard(_functionData.SelectedSequenceDevice.DeviceRefStr))
            {
                ReplaceText = "The replacement device type is not compatible with the original device type";
                return false;
            }
            
            // The two devices are formatted using their own string conversion.
            ReplaceText = string.Format("Replace device {0} with device {1} in sequence {2}", _functionData.SelectedSequenceDevice,
                _functionData.SelectedAvailableDevice, _functionData.SelectedSequence.SequenceName);

            return true;
        }

        /// <summary>
        /// True only when the reference string ends with the literal suffix "-0"; EndsWith here
        /// compares using the current culture.
        /// </summary>
        private bool IsMotherboard(string deviceRefStr)
        {
            return deviceRefStr.EndsWith("-0");
        }

        public override void UpdateText()
        {
            CanReplaceDevice = UpdateReplaceText();
        }

        private void ReplaceDevice()
        {
                if (MessageBox.Show(ReplaceText, "Sequence Manager", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // The replacement uses the original device object and the replacement's
                    // Definition, and the refresh below runs only when this call returns true.
                    if (_functionData.SelectedSequence.ReplaceDevice(_functionData.SelectedSequenceDevice.Device.Device, _functionData.SelectedAvailableDevice.Definition))
                    {
                        _functionData.SelectedSequence.ValidateSequence(false, true);
                        // Runs before UpdateText so the new prompt and CanReplaceDevice are
                        // computed from the updated device data.
                        _functionData.UpdateDevices();
                        UpdateText();
                    }
                }
        }
    }
}
