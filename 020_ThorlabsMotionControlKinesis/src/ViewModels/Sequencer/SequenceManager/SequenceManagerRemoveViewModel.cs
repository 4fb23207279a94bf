/*
 * Remove-device panel. UpdateRemoveText checks, in order, that sequences exist, that one is
 * selected, that it has devices and that one of them is selected. It writes the first failing
 * reason or a confirmation prompt into RemoveText, and its result becomes CanRemoveDevice. On OK,
 * the remove command takes the devices out of the sequence's events, then revalidates the sequence
 * and refreshes the shared device lists and this panel's text.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.Tools.WPF;
using System.Windows.Input;
using System.Windows;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    /// <summary>
    /// Remove operation: strips the selected devices from the events of the selected sequence.
    /// </summary>
    public class SequenceManagerRemoveViewModel : SequenceManagerFunctionViewModel
    {
        string _removeText;
        bool _canRemoveDevice;
        private ICommand _getRemoveRelayCommand;

        public ICommand ClickRemoveRelayCommand
        {
            get
            {
                return _getRemoveRelayCommand ??
                       (_getRemoveRelayCommand = new RelayCommand(RemoveDevice));
            }
        }

        public SequenceManagerRemoveViewModel(SequenceManagerSequenceInfoViewModel functionData)
            : base(functionData, "Remove Device")
        { }

        public string RemoveText
        {
            get { return _removeText; }
            set
            {
                _removeText = value;
                RaisePropertyChanged(() => RemoveText);
            }
        }

        public bool CanRemoveDevice
        {
            get { return _canRemoveDevice; }
            set
            {
                _canRemoveDevice = value;
                RaisePropertyChanged(() => CanRemoveDevice);
            }
        }

        private bool UpdateRemoveText()
        {
            // The order of the checks decides which message wins; an empty collection is reported
            // before any selection problem.
            if (_functionData.SequenceCollection.SequenceViewModels.Count == 0)
            {
                RemoveText = "No sequences available to be managed.";
                return false;
            }

            if (_functionData.SelectedSequence == null)
            {
                RemoveText = "Please select a sequence to manage.";
                return false;
            }

            if (_functionData.SequenceDevices.Count == 0)
            {
                RemoveText = "No devices available to be removed.";
                return false;
            }

            if (_functionData.SelectedSequenceDevice == null)
            {
                RemoveText = "Please select the device to be removed";
                return false;

            }

            // Aggregate seeds with an empty string and adds a comma before each device, so devices
            // X and Y in sequence S give "Remove devices, X, Y from sequence S".
            RemoveText = "Remove devices" + _functionData.SelectedDevices.Aggregate("", (i, j) => i + ", " + j) + " from sequence " + _functionData.SelectedSequence.SequenceName;

            return true;
        }

        public override void UpdateText()
        {
            CanRemoveDevice = UpdateRemoveText();
        }

        private void RemoveDevice()
        {
            if (MessageBox.Show(RemoveText, "Sequence Manager", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // The devices listed in the prompt, SelectedDevices, are the ones removed.
                var devices = _functionData.SelectedDevices.Select(item => item.Device.Device).ToList();
                // RemoveEmptyEvents and RemoveMergeTimes come from the shared options, and the
                // follow-up refresh runs only when this call returns true.
                if (_functionData.SelectedSequence.SequenceViewModel.RemoveDevicesFromEvents(devices, _functionData.RemoveEmptyEvents, _functionData.RemoveMergeTimes))
                {
                    _functionData.SelectedSequence.ValidateSequence(false, true);
                    // Ordered before UpdateText so the rebuilt prompt and CanRemoveDevice are
                    // computed after the shared device data is updated.
                    _functionData.UpdateDevices();
                    UpdateText();
                }
            }
        }
    }
}
