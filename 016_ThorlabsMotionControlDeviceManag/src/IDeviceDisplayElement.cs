/*
 * A draggable display element that holds device content for an owning holder manager. It tracks
 * maximised and small-view state, a zoom level and an optional sort order. SetPosition takes the
 * same two flags that the manager's MoveDevice receives with the element.
 */
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF.UI.DragDrop;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public interface IDeviceDisplayElement : IDraggableItem
    {
        IDeviceHolderManager Owner { get; }

        IDeviceHolderContent Content { get; }

        bool Maximised { get; }

        bool SmallView { get; }

        void UpdateDeviceFocus(IDeviceViewModel selectedDevice);

        decimal ZoomLevel { get; set; }

        /// <summary>
        /// Order this device appears within the device panel, lower values first
        /// </summary>
        int? PreferredOrder { get; set; }

        void SetPosition(bool smallView, bool maximised);

        void PopulateHidInputs();

        List<IDeviceDisplayElement> RemoveItemFromGroup(List<DeviceReference> devices);
    }
}
