using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    /// <summary>
    /// The list of open devices and channels that can be closed.
    /// </summary>
    public class DeviceDisconnectViewModel : DeviceSelectionViewModel
    {
        public DeviceDisconnectViewModel() : base(MultipleSelectableItemViewModel.ChildSelectionMode.SelectIfAll)
        {
            ActionLabel = "Disconnect";
        }
    }
}
