/*
 * Callbacks that a display element uses to tell its owner about closing, moving, grouping or
 * ungrouping itself. It also reports device selection and changed device settings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public interface IDeviceHolderManager
    {
        void CloseDevice(IDeviceDisplayElement deviceHolder);
        void MoveDevice(IDeviceDisplayElement deviceHolder, bool smallView, bool maximised);
        void DeviceSettingsUpdated(DeviceReference deviceReference);
        void SelectDevice(IDeviceViewModel device);
        void GroupDevice(IDeviceDisplayElement deviceViewHolder);
        void UngroupDevice(IDeviceDisplayElement deviceViewHolder);
    }
}
