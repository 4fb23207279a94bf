/*
 * Groups several device user controls into one multi-channel holder entry and presents them to the
 * UI as a single device. The constructor wraps each control in a DeviceContentViewModel that
 * carries its list position. It also routes each view model's SettingsUpdated event to the owner's
 * DeviceSettingsUpdated. A combined reference view model is built lazily from the current items
 * and cached; AddDevice and RemoveDevice discard that cache so the next read rebuilds it. That
 * reference view model numbers channels from 1, takes its serial number and image from the first
 * reference, and raises DeviceDetailsChanged, which this content view model turns into name
 * property notifications.
 */
using Xceed.Wpf.Toolkit.PropertyGrid;

// ReSharper disable once CheckNamespace

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;
    using System.Windows;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.Joystick.Model.ActionManager;
    using Thorlabs.MotionControl.Tools.WPF;

    using Action = System.Action;

    public class MultiChannelContentViewModel : ObservableObject, IDeviceHolderContent
    {
        private readonly IDeviceHolderManager _owner;

        private MultiDeviceReferenceViewModel _deviceReferenceViewModel;

        private List<IDeviceContentItem> _content;

        public MultiChannelContentViewModel(IDeviceHolderManager owner, List<DeviceUserControl> deviceUserControls)
        {
            _owner = owner;
            // Each control keeps its own DeviceReference, so the wrapper pairs the control with
            // the device it shows.
            List<DeviceContentViewModel> deviceViewModels = deviceUserControls.Select(item =>  new DeviceContentViewModel(item.DeviceViewModel.DeviceReference, item)).ToList();
            foreach (DeviceContentViewModel deviceContentViewModel in deviceViewModels)
            {
                deviceContentViewModel.DeviceUserControl.DeviceViewModel.SettingsUpdated += DeviceHolderViewModel_SettingsUpdated;
                // Index is the item's position in the list, so three controls get indexes 0, 1 and
                // 2.
                deviceContentViewModel.Index = deviceViewModels.IndexOf(deviceContentViewModel);
            }

            _content = deviceViewModels.OfType<IDeviceContentItem>().ToList();

            // Reading DeviceReferenceViewModel builds the combined reference from _content, so
            // this step must come after _content is assigned. Title is captured once here and is
            // not recomputed later.
            Title = DeviceReferenceViewModel.DisplayName;

            // DisplayName, SerialNo, Title and Name are all derived, so a details change is passed
            // on as property notifications for all four.
            DeviceReferenceViewModel.DeviceDetailsChanged += DeviceReferenceViewModel_DeviceDetailsChanged;

        }

        ~MultiChannelContentViewModel()
        {
            // Detaches this object's handlers from the reference view model and from every item
            // still held in _content.
            DeviceReferenceViewModel.DeviceDetailsChanged -= DeviceReferenceViewModel_DeviceDetailsChanged;

            foreach (IDeviceContentItem deviceContentItem in _content)
            {
                deviceContentItem.DeviceUserControl.DeviceViewModel.SettingsUpdated -= DeviceHolderViewModel_SettingsUpdated;
            }
        }

        private void DeviceReferenceViewModel_DeviceDetailsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => DisplayName);
            RaisePropertyChanged(() => SerialNo);
            RaisePropertyChanged(() => Title);
            RaisePropertyChanged(() => Name);
        }

        /// <summary>
        /// Renumbers each DeviceContentViewModel to its current position and skips items of other
        /// IDeviceContentItem types. For example, after the first of three items is removed, the
        /// remaining two become 0 and 1.
        /// </summary>
        private void UpdateElementIndexes()
        {
            foreach (DeviceContentViewModel deviceContentViewModel in Devices.OfType<DeviceContentViewModel>())
            {
                deviceContentViewModel.Index = _content.IndexOf(deviceContentViewModel);
            }
        }

        /// <summary>
        /// The cached instance stays in use until AddDevice or RemoveDevice sets the field to null,
        /// and the next read then rebuilds it from the current items.
        /// </summary>
        public DeviceReferenceBaseViewModel DeviceReferenceViewModel => _deviceReferenceViewModel ??
                                                                            (_deviceReferenceViewModel =
                                                                                new
                                                                                MultiDeviceReferenceViewModel(_content.Select(item=>item.DeviceReference).ToList(),true));

        public bool UsesDevice(DeviceReference device) {
            return _content.Any(item => item.Device == device);
        }

        public bool UsesAnyDevice(List<DeviceReference> device)
        {
            // Intersect uses the default equality comparer, and an empty argument list yields
            // false.
            return _content.Select(item => item.Device).Intersect(device).Any();
        }

        public List<IDeviceViewModel> GetViewModels()
        {
            return _content.Select(item => item.DeviceUserControl.DeviceViewModel).ToList();
        }

        private void DeviceHolderViewModel_SettingsUpdated(object sender, EventArgs e)
        {
            if (sender is IDeviceViewModel model)
            {
                // Maps the sender back to its item by view model identity. Senders that belong to
                // no current item are ignored, and nothing is forwarded when there is no owner.
                DeviceReference deviceReference = _content.FirstOrDefault(item => ReferenceEquals(item.DeviceUserControl.DeviceViewModel, model))?.Device;
                if (deviceReference != null) _owner?.DeviceSettingsUpdated(deviceReference);
            }
        }

        public DeviceReference GetDevice(DeviceUserControl userControl)
        {
            // object.Equals tolerates a null control, and the method returns null when no item
            // matches.
            return _content.FirstOrDefault(item => object.Equals(item.DeviceUserControl, userControl))?.Device;
        }

        public DeviceUserControl GetUserControl(DeviceReference deviceReference)
        {
            return _content.FirstOrDefault(item => item.Device == deviceReference)?.DeviceUserControl;
        }

        public List<IDeviceContentItem> Devices
        {
            get => _content;
            set
            {
                // A replacement is accepted only when the list holds exactly one item. Any other
                // value, including null, leaves the content unchanged. Accepted lists get no index
                // update or change notification here.
                if (value != null && value.Count==1)
                {
                    // The handler is moved from the old items to the new ones, so each held view
                    // model keeps exactly one subscription.
                    _content.ForEach(item => item.DeviceUserControl.DeviceViewModel.SettingsUpdated -= DeviceHolderViewModel_SettingsUpdated);
                    _content = value;
                    _content.ForEach(item => item.DeviceUserControl.DeviceViewModel.SettingsUpdated += DeviceHolderViewModel_SettingsUpdated);
                }
            }
        }

        public void AddDevice(DeviceUserControl newItem)
        {
            // A control whose device is already present is ignored, so the same device is never
            // added twice.
            if (Devices.All(item => item.Device != newItem.DeviceViewModel.DeviceReference.Device))
            {
                newItem.DeviceViewModel.SettingsUpdated += DeviceHolderViewModel_SettingsUpdated;
                // Devices returns _content itself, so adding through the getter changes the held
                // list directly.
                Devices.Add(new DeviceContentViewModel(newItem.DeviceViewModel.DeviceReference, newItem));

                UpdateElementIndexes();
                RaisePropertyChanged(()=>Devices);
                _deviceReferenceViewModel = null;
            }
        }

        public void RemoveDevice(IDeviceContentItem oldItem)
        {
            // The guard matches on the device, and the removal itself removes the given item
            // object from the list.
            if (Devices.Any(item => item.Device == oldItem.Device))
            {
                oldItem.DeviceUserControl.DeviceViewModel.SettingsUpdated -= DeviceHolderViewModel_SettingsUpdated;
                Devices.Remove(oldItem);

                UpdateElementIndexes();
                RaisePropertyChanged(()=>Devices);
                _deviceReferenceViewModel = null;
            }
        }

        /// <summary>
        /// First throws when the list is empty, so this property needs at least one device.
        /// </summary>
        public string SerialNo => Devices.First()?.Device.SerialNo;

        public bool IsCollection => true;

        public string Title { get; }

        public string DisplayName => Title;

        public string Name => Title;

        /// <summary>
        /// Each device fills its own HID inputs first. A "Set Controller Target" action per device
        /// is registered only when an owner exists.
        /// </summary>
        public void PopulateHidInputs()
        {
            HidActionManager manager = HidActionManager.Instance();
            foreach (IDeviceContentItem item in _content)
            {
                item.DeviceUserControl.DeviceViewModel.PopulateHidInputs();
                if (_owner == null) continue;
                manager.AddAction(
                    new FireAction(item.DeviceUserControl.DeviceViewModel.DeviceReference.DisplayName,
                        "Set Controller Target",
                        () => {
                            // The foreach variable is fresh on each pass, so each action selects
                            // its own device and reports success by returning true.
                            _owner.SelectDevice(item.DeviceUserControl.DeviceViewModel); 
                            return true;
                        }), null);
            }
        }

    }


    /// <summary>
    /// Presents a list of per-channel references as one device whose identity comes from the first
    /// reference.
    /// </summary>
    public class MultiDeviceReferenceViewModel : DeviceReferenceBaseViewModel
    {
        private readonly List<DeviceReferenceViewModel> _deviceReference;
        private List<Channels> _channelList;
        private readonly string _serialNumber;
        /// <summary>
        /// The list must hold at least one reference because First throws on an empty list. When
        /// loaded is true, the name is read from the device info for the serial number; otherwise a
        /// default name is derived from the device type number.
        /// </summary>
        public MultiDeviceReferenceViewModel(List<DeviceReferenceViewModel> deviceReference, bool loaded = true)
        {
            _deviceReference = deviceReference;
            _serialNumber = deviceReference.First().SerialNo;
            
            Description = loaded
                            ? DeviceFactory.GetDeviceInfo(_serialNumber)
                                .GetStdDeviceName()
                            : StaticDeviceInfo.GetStandardDefaultName(
                                (int) deviceReference.First().Device.DeviceType);
            Image = DeviceManager.GetImage(_serialNumber);
            UpdateAlias(false);
        }
        

        public List<Channels> ChannelList
        {
            get => _channelList;
            set
            {
                _channelList = value;
                RaisePropertyChanged(()=>ChannelList);
            }
        }

        public void UpdateAlias(bool reload)
        {
            // Channel numbers are positions plus one, so three references become channels 1, 2 and
            // 3, each holding that reference's extended description and alias.
            List<Channels> newList = _deviceReference.Select((t,i) => new Channels((short) (i + 1), t.ExtendedDescription, t.AliasName)).ToList();

            ChannelList = newList;
            RaisePropertyChanged(()=>DisplayName);

            // Raising the details event lets a listening MultiChannelContentViewModel refresh its
            // name properties.
            FireDeviceDetailsChanged();
        }

        /// <summary>
        /// This is true when at least one channel has a non-empty extended description. The
        /// constructor fills _channelList through UpdateAlias, so it is set before this property is
        /// read.
        /// </summary>
        public override bool ShowExtendedDescription => _channelList.Any(item => item.ShowExtendedDescription);


        public override string SerialNo => _serialNumber;
        
        public override string ToString() {
            return SerialNo;
        }

        /// <summary>
        /// The serial number and description are joined by one space.
        /// </summary>
        public override string FullDescription => SerialNo + " " + Description;

        public override string DisplayName => Description;

        /// <summary>
        /// One row per channel, with change notification for alias and description.
        /// </summary>
        public class Channels : ObservableObject
        {
            private string _extendedDescription;

            public Channels(short channel, string extendedDescription, string aliasName)
            {
                ChannelNo = channel;
                ExtendedDescription = extendedDescription;
                AliasName = aliasName;
            }

            public short ChannelNo { get; }

            public bool HasAlias => !string.IsNullOrEmpty(AliasName);

            public string AliasName { get; private set; }


            public bool ShowExtendedDescription => !string.IsNullOrEmpty(_extendedDescription);
            public void UpdateAlias(string alias)
            {
                AliasName = alias;
                // HasAlias is derived from AliasName, so both are notified when the alias changes.
                RaisePropertyChanged(()=>HasAlias);
                RaisePropertyChanged(()=>AliasName);
            }

            public string ExtendedDescription
            {
                get => _extendedDescription;
                set
                {
                    _extendedDescription = value;
                    RaisePropertyChanged(() => ExtendedDescription);
                    // ShowExtendedDescription is derived from the stored description, so it is
                    // notified alongside it.
                    RaisePropertyChanged(() => ShowExtendedDescription);
                }
            }
        }
    }
}
