/*
 * Front-panel lock control: check whether locking is supported, request and read the lock state,
 * set it, and pass exceptions on through ForwardException.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System.Runtime.InteropServices;

    public interface ILockableDeviceCLI
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool CanDeviceLockFrontPanel();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetFrontPanelLocked();
        void RequestFrontPanelLocked();
        void SetFrontPanelLock([MarshalAs(UnmanagedType.U1)] bool locked);
        void ForwardException(object sender, ExceptionUpdateEventArgs exceptionArgs);
    }
}
