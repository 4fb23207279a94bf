using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public interface ICustomUIFactory : IUIFactory
    {
        /// <summary>
        /// Gets the custom device holder content that contains the given device user controls.
        /// This should return the owner if and only if the owner has the same device list (each devices in the same order).
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="individualUserControls">The individual user controls that is to be hosted by this DeviceHolderContent.</param>
        IDeviceHolderContent GetCustomDeviceHolderContent(IDeviceHolderManager owner, List<DeviceUserControl> individualUserControls, DisplayTypeEnum viewType);

        /// <summary>
        /// Rebuilds an existing custom control for a different display type and returns the control
        /// to use.
        /// </summary>
        CustomDeviceUserControl UpdateCustomeDeviceHolderContent(CustomDeviceUserControl userControl, DisplayTypeEnum viewType);
    }
}
