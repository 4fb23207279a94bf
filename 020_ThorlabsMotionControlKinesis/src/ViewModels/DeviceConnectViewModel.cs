using System.Windows.Threading;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    /// <summary>
    /// The list of detected devices and channels that can be opened; the device scan fills it.
    /// </summary>
    public class DeviceConnectViewModel : DeviceSelectionViewModel
    {
        public DeviceConnectViewModel(Dispatcher dispatcher, DeviceDisconnectViewModel deviceDisconnectViewModel, int rangeScanOpenTimeout)
            : base(MultipleSelectableItemViewModel.ChildSelectionMode.SelectIfAll)
        {
            ActionLabel = "Connect";
        }

        /// <summary>
        /// Called on every device scan, before the scan's changes are read. Entries are only made
        /// by the scan in this program, so there are no entries typed in by hand to update.
        /// </summary>
        public void UpdateManualDeviceEntries()
        {
        }
    }
}
