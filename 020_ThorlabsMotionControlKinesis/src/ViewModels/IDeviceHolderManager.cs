using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    /// <summary>
    /// Interface for a setting manager for device holders.
    /// </summary>
    public interface IDeviceHolderManager
    {
        /// <summary>
        /// Members take the holder view model, except settings updates, which identify the device
        /// only by its reference.
        /// </summary>
        void CloseDevice(DeviceHolderViewModel deviceHolder);

        /// <summary>
        /// The flags give the holder's requested view size and window state.
        /// </summary>
        void MoveDevice(DeviceHolderViewModel deviceHolder, bool smallView, bool maximised);

        void DeviceSettingsUpdated(DeviceReference deviceReference);

        void SelectDevice(DeviceHolderViewModel device);
    }
}
