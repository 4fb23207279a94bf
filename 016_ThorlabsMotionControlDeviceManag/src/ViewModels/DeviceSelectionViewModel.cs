namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DeviceManagerCLI;
    using Tools.WPF.UI.ViewModels.FactoryInterfaces;

    /// <summary>
    /// A enhanced 'DeviceListViewModel' which addresses thorlabs devices and device channels separately.
    /// </summary>
    public class DeviceSelectionViewModel : SelectableCollectionViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSelectionViewModel" /> class.
        /// </summary>
        /// <param name="selectionMode">The items selection mode.</param>
        public DeviceSelectionViewModel(MultipleSelectableItemViewModel.ChildSelectionMode selectionMode)
            : base(selectionMode)
        {
            // base constructor does (almost) everything we need
		}

        public IDialogCloseFactory DialogCloseFactory { get; set; }

        /// <summary>
        /// Adds a device item to the view model items - build up a group of all device channels.
        /// </summary>
        /// <param name="deviceReference">The device reference.</param>
        /// <param name="description">The device description.</param>
        /// <param name="channels">The list of device channels (device channel id numbers).</param>
        public List<DeviceReference> AddGroupItem(DeviceReference deviceReference, String description, List<short> channels)
        {
            // Each channel number becomes its own reference built from the device reference, so a
            // list of channels 1 and 2 yields two entries sharing one serial number.
            List<DeviceReference> items = channels.Select((channel) => new DeviceReference(deviceReference, channel)).ToList();
            // The returned list is the same set of channel references handed to the group, so
            // callers can track exactly what was added.
            AddGroupItem(deviceReference, description, items);
            return items;
        }

        /// <summary>
        /// Adds a device item to the view model items - build up a group of all device channels.
        /// </summary>
        /// <param name="deviceReference">The device reference.</param>
        /// <param name="description">The device description.</param>
        /// <param name="channels">The list of device channels (device channel id numbers).</param>
        /// <param name="delayEnableTime">The device delay enable time in [ms].</param> 
        public List<DeviceReference> AddGroupDelayedItem(DeviceReference deviceReference, String description, List<short> channels, int delayEnableTime)
        {
            // Same per-channel expansion as the undelayed overload; the delay in milliseconds is
            // only passed through to the group item.
            List<DeviceReference> items = channels.Select((channel) => new DeviceReference(deviceReference, channel)).ToList();
            AddGroupDelayedItem(deviceReference, description, items, delayEnableTime);
            return items;
        }

        /// <summary>
        /// Adds a device item to the view model items - build up a group of device channels (where there is only one channel assigned).
        /// </summary>
        /// <param name="deviceReference">The device reference.</param>
        /// <param name="description">The device description.</param>
        /// <param name="channel">The device channel (device channel id number).</param>
        /// <returns>The items added.</returns>
        public List<DeviceReference> AddGroupItem(DeviceReference deviceReference, String description, Int16 channel)
        {
            // A single channel is wrapped in a one-element list so both overloads add groups the
            // same way.
            return AddGroupItem(deviceReference, description, new List<short> { channel });
        }

        /// <summary>
        /// Adds a device item to the view model items - build up a group of device channels (where there is only one channel assigned).
        /// </summary>
        /// <param name="deviceReference">The device reference.</param>
        /// <param name="description">The device description.</param>
        /// <param name="channel">The device channel (device channel id number).</param>
        /// <param name="delayEnableTime">The device delay enable time in [ms].</param> 
        /// <returns>The items added.</returns>
        public List<DeviceReference> AddGroupDelayedItem(DeviceReference deviceReference, String description, Int16 channel, int delayEnableTime)
        {
            // Wrapped in a one-element list so the delayed group is built exactly like a
            // multi-channel one.
            return AddGroupDelayedItem(deviceReference, description, new List<short> { channel }, delayEnableTime);
        }

        /// <summary>
        /// Removes an item as defined by the devices device reference and a list of channels.
        /// </summary>
        /// <param name="deviceReference">The device reference.</param>
        /// <param name="channels">The channels belonging to the device referenced.</param>
        public void RemoveItem(DeviceReference deviceReference, List<short> channels)
        {
            // Removal matches on the serial number plus freshly built channel references, so the
            // channel numbers must equal those used when the group was added.
            RemoveItem(deviceReference.SerialNo, channels.Select((channel) => new DeviceReference(deviceReference, channel)).ToList());
        }

        /// <summary>
        /// Removes an item as defined by the devices device reference and a channel number.
        /// </summary>
        /// <param name="deviceReference">The device reference.</param>
        /// <param name="channel">The channel belonging to the device referenced.</param>
        public void RemoveItem(DeviceReference deviceReference, Int16 channel)
        {
            // A single channel goes through the list overload so removal rules stay in one place.
            RemoveItem(deviceReference, new List<short> { channel });
        }

        /// <summary>
        /// Determines whether the item with the specified device ID and channel number is present.
        /// </summary>
        /// <param name="deviceID">The device ID (serial number).</param>
        /// <param name="channel">The channel number.</param>
        /// <returns><c>true</c> if the channel is present; otherwise, <c>false</c>.</returns>
        public bool ContainsChannel(String deviceID, Int16 channel)
        {
            // Only group items count here; a plain single-selectable item with the same serial
            // number is never matched by channel.
            List<MultipleSelectableItemViewModel> availableItems = SelectableItems.Where((item) => item.Device.SerialNo == deviceID).OfType<MultipleSelectableItemViewModel>().ToList();
            // An empty match list returns false without looking at channels; otherwise any group
            // for the serial number holding the channel number is enough.
            return availableItems.Any() && availableItems.Any((item) => item.SelectableItems.Any((ch) => ch.Device.Channel == channel));
        }

        /// <summary>
        /// Gets the flag determining whether any children are selected.
        /// </summary>
        public Boolean ChildrenSelected
        {
            get
            {
                // Only channels inside group items are checked; a selected top-level single item
                // does not make this true.
                return SelectableItems.AsEnumerable().OfType<MultipleSelectableItemViewModel>().Any((item) => item.SelectableItems.Any((it) => it.Selected));
            }
        }

        /// <summary>
        /// Gets the selected devices (including the device channels).
        /// </summary>
        public List<DeviceReference> SelectedDevices
        {
            get
            {
                // get all device items which are selected
                List<DeviceReference> devices = SelectableItems.AsEnumerable().OfType<SingleSelectableItemViewModel>().Where((item) => item.Selected).Select((device) => device.Device).ToList();

                // Group items are gathered separately because their own selection is ignored here;
                // only their selected channels are added.
                List<MultipleSelectableItemViewModel> availableItems = SelectableItems.AsEnumerable().OfType<MultipleSelectableItemViewModel>().ToList();

                // add all selected device channel items
                foreach (MultipleSelectableItemViewModel selectableItem in availableItems)
                {
                    // Selected single items come first in the result, followed by selected
                    // channels in group order.
                    devices.AddRange(selectableItem.SelectableItems.Where((item) => item.Selected).Select((item) => item.Device));
                }

                // A new list is built on every read, so changes to it do not affect the selection.
                return devices;
            }
        }
    }
}
