using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public interface IDeviceHolderContent
    {
        /// <summary>
        /// The Device View Model.
        /// </summary>
        DeviceReferenceBaseViewModel DeviceReferenceViewModel { get; }
        /// <summary>
        /// Each item pairs a device reference with the user control that shows it.
        /// </summary>
        List<IDeviceContentItem> Devices { get; set; }
        DeviceReference GetDevice(DeviceUserControl userControl);

        /// <summary>
        /// Retrieves the user control, no matter what state the user control is in.
        /// </summary>
        /// <param name="deviceReference">The deviceReference creteria.</param>
        DeviceUserControl GetUserControl(DeviceReference deviceReference);

        /// <summary>
        /// Gets the view models in the proper order of the devices.
        /// </summary>
        List<IDeviceViewModel> GetViewModels(); //you can't depend on the order because the devices can be moved

        /// <summary>
        /// The holder can be asked about one device or any of several, so callers can find which
        /// holders are affected by a change.
        /// </summary>
        bool UsesDevice(DeviceReference device);

        bool UsesAnyDevice(List<DeviceReference> device);

        /// <summary>
        /// Identifies the hardware this holder shows; a collection may report one serial number for
        /// all its devices.
        /// </summary>
        string SerialNo {get; }

        /// <summary>
        /// Whether this DeviceHolderContent handles more than one devices at once.
        /// </summary>
        bool IsCollection { get; }

        //it works like a title, however we have separate properities because the requirements for the two properities are different
        string Title { get; }
        string DisplayName { get; }
        string Name { get; }

        void PopulateHidInputs();
    }
}
