/*
 * Holds a lockable device's front-panel lock state as a bindable flag and pushes each change of
 * that flag to the device.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class DeviceLockingContentViewModel : ExtMoreItemContentBase
    {
        private bool _lockDevice;
        private ILockableDeviceCLI _device;

        public DeviceLockingContentViewModel(ILockableDeviceCLI device)
        {
            _device = device;
        }

        public bool LockDevice
        {
            get { return _lockDevice; }
            set
            {
                // Setting the same value again does nothing: no change notification and no call to
                // the device.
                if (_lockDevice != value)
                {
                    _lockDevice = value;
                    RaisePropertyChanged(() => LockDevice);
                    // The device call comes after the notification, so bindings update even if the
                    // device call then fails.
                    _device.SetFrontPanelLock(_lockDevice);
                }
            }
        }
    }
}
