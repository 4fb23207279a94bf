/*
 * Wraps a logged device event as a sequence step: the base step holds the event detail, and Device
 * exposes a view model for the event's device.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceDeviceStepViewModel : SequenceStepViewModel
    {
        public SequenceDeviceStepViewModel(SequenceEvent.LogDeviceEvent logEvent) : base(logEvent.EventDetail) { Device = DeviceReferenceViewModel.GetDeviceReferenceViewModel(logEvent.Device, false); }

        public DeviceReferenceViewModel Device { get; }
    }
}
