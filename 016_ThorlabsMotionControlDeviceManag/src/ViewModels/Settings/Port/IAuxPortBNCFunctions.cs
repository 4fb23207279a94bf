using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings.Port
{
    /// <summary>
    /// Lets a BNC port set as a digital output keep its level in the aux I/O state word.
    /// </summary>
    public interface IAuxPortBNCFunctions
    {
        void OnPortChanged(uint portNo, PortModeTypes portMode, bool isSetHigh);

        bool GetIsHigh(uint portNumber, ushort auxIOBits);
    }
}
