/*
 * A more-bar item with expandable content for front-panel locking. It builds its own content view
 * model for the device, and Refresh reads back from the device whether locking is possible and
 * whether the panel is locked.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class DeviceLockingViewModel : ExtMoreItemBase
    {
        private ILockableDeviceCLI _device;

        public DeviceLockingViewModel(MoreBarViewModel owner, ILockableDeviceCLI device) :
            base(owner, new DeviceLockingContentViewModel(device))
        {
            _device = device;
        }

        private DeviceLockingContentViewModel Content
        {
            get
            {
                return ExtContent as DeviceLockingContentViewModel;
            }
        }
        public void Refresh()
        {
            // Setting CanShow also makes the owning bar recompute its visibility and its first and
            // last items.
            CanShow = _device.CanDeviceLockFrontPanel();
            if (Content != null)
                Content.LockDevice = _device.GetFrontPanelLocked();
        }
    }
}
