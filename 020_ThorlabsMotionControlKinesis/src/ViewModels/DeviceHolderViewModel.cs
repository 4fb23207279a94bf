/*
 * Wraps either one device panel or a group of channel panels as a single element in the device
 * display area. Three private constructors sit behind static factories: single device, group built
 * from a list of controls, or group from content supplied by the caller. Each one sets the
 * content, the group and ungroup flags, the simulation flag and the starting position. Commands
 * are created on first use, and most of them pass the layout request on to the owning
 * IDeviceHolderManager. SetPosition works out which of minimise, maximise and tile are offered
 * from the current view mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.DragDrop;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    public class DeviceHolderViewModel : ObservableObject, IDeviceDisplayElement, IDraggableItem
    {
        #region AsyncProcedures
        // The method signature must match the delegate signature
        public delegate bool AsyncMethodCaller(int callDuration, out int threadId);
        #endregion AsyncProcedures

        #region Declarations
        /// <summary>
        /// The stored zoom starts at 1, but every constructor overwrites it with 0.1. While
        /// SmallView is true the ZoomLevel getter ignores this field, so the stored value is kept
        /// for when the holder leaves small view.
        /// </summary>
        private decimal _zoomLevel = 1;
        bool _smallView;
        bool _maximised;
        bool _canMinimise;
        bool _canMaximise;
        bool _canTile;
        /// <summary>
        /// These fields back the command properties below and stay null until a binding first reads
        /// the matching property.
        /// </summary>
        private ICommand _getMinimiseDeviceRelayCommand;
        private ICommand _getTileDeviceRelayCommand;
        private ICommand _getMaximiseDeviceRelayCommand;
        private ICommand _getCloseRelayCommand;
        private ICommand _getDeviceInfoCommand;
        private ICommand _getGroupDeviceRelayCommand;
        private ICommand _getUngroupDeviceRelayCommand;
        #endregion

        /// <summary>
        /// Every layout and close action is handed to this manager through a null-conditional call,
        /// so a null owner makes those commands do nothing.
        /// </summary>
        public IDeviceHolderManager Owner { get; }

        #region Public Methods
        public ICommand ClickMinimiseDeviceCommand
        {
            // The null-coalescing assignment builds the command once and returns the same instance
            // on every later read.
            get { return _getMinimiseDeviceRelayCommand ?? (_getMinimiseDeviceRelayCommand = new RelayCommand(MinimiseDevice)); }
        }

        public ICommand ClickTileDeviceCommand
        {
            get { return _getTileDeviceRelayCommand ?? (_getTileDeviceRelayCommand = new RelayCommand(TileDevice)); }
        }

        public ICommand ClickMaximiseDeviceCommand
        {
            get { return _getMaximiseDeviceRelayCommand ?? (_getMaximiseDeviceRelayCommand = new RelayCommand(MaximiseDevice)); }
        }

        public ICommand ClickDeviceInfoCommand
        {
            get { return _getDeviceInfoCommand ?? (_getDeviceInfoCommand = new RelayCommand(ShowDeviceInfo)); }
        }

        public ICommand ClickCloseCommand
        {
            get { return _getCloseRelayCommand ?? (_getCloseRelayCommand = new RelayCommand(CloseRequest)); }
        }
        
        public ICommand ClickGroupDeviceCommand
        {
            get { return _getGroupDeviceRelayCommand ?? (_getGroupDeviceRelayCommand = new RelayCommand(GroupDevice)); }
        }

        public ICommand ClickUngroupDeviceCommand
        {
            get { return _getUngroupDeviceRelayCommand ?? (_getUngroupDeviceRelayCommand = new RelayCommand(UngroupDevice)); }
        }
        #endregion

        DeviceHolderViewModel(IDeviceHolderManager owner, bool smallview, DeviceUserControl deviceUserControl, int? preferredOrder)
        {
            Owner = owner;
            Content = new SingleDeviceContentViewModel(owner, deviceUserControl);
            PreferredOrder = preferredOrder;
            // The holder always starts not maximised. For example, smallview true gives
            // CanMinimise false, CanMaximise false and CanTile true.
            SetPosition(smallview, false);
            ZoomLevel = 0.1m;
            CanUngroup = false;
            // Grouping is first offered for any multichannel device and then narrowed by the rack
            // check below.
            CanGroup = deviceUserControl.DeviceViewModel.DeviceReference.Device.MultiChannel;
            if (CanGroup)
            {
                if (deviceUserControl.DeviceViewModel is IChannelDeviceViewModel channeldevice)
                {
                    RackDeviceInfo rackInfo = channeldevice.RackInfo;
                    // If RackInfo is null, the comparison is false and CanGroup stays true. Only a
                    // rack reporting exactly one channel turns grouping off.
                    if (rackInfo?.NumChannels == 1)
                    {
                        CanGroup = false; // Can't have separate channels of the same device in a group
                    }
                }
            }
            // The info factory is tied to the application's main window, so Application.Current
            // must exist when a holder is built.
            ShowDeviceInfoFactory = new DeviceInfoFactory(Application.Current.MainWindow);
            IsSimulation = deviceUserControl.DeviceViewModel.IsSimulation;

        }
        

        public static IDeviceDisplayElement CreateSingle(IDeviceHolderManager owner, bool smallview, DeviceUserControl deviceUserControl, int? preferredOrder)
        {
            return new DeviceHolderViewModel(owner, smallview, deviceUserControl, preferredOrder);
        }

        /// <summary>
        /// Group holder: ungrouping is offered and grouping is not, whatever the devices inside
        /// support.
        /// </summary>
        DeviceHolderViewModel(IDeviceHolderManager owner, bool smallview, List<DeviceUserControl> deviceUserControls, int? preferredOrder)
        {
            Owner = owner;
            Content = new MultiChannelContentViewModel(owner, deviceUserControls);
            PreferredOrder = preferredOrder;
            SetPosition(smallview, false);
            ZoomLevel = 0.1m;
            CanGroup = false;
            CanUngroup = true;
            ShowDeviceInfoFactory = new DeviceInfoFactory(Application.Current.MainWindow);
            // Takes the simulation flag from the first control only. An empty list gives false
            // instead of throwing.
            IsSimulation = deviceUserControls.Any() && deviceUserControls.First().DeviceViewModel.IsSimulation;
        }


        public static IDeviceDisplayElement CreateGroup(IDeviceHolderManager owner, bool smallview, List<DeviceUserControl> deviceUserControls, int? preferredOrder)
        {
            return new DeviceHolderViewModel(owner, smallview, deviceUserControls, preferredOrder);
        }

        DeviceHolderViewModel(IDeviceHolderManager owner, bool smallview, IDeviceHolderContent deviceHolderContent, int? preferredOrder)
        {
            Owner = owner;
            Content = deviceHolderContent;
            PreferredOrder = preferredOrder;
            SetPosition(smallview, false);
            ZoomLevel = 0.1m;
            CanGroup = false;
            CanUngroup = true;
            ShowDeviceInfoFactory = new DeviceInfoFactory(Application.Current.MainWindow);
            // Same rule as the list constructor, applied to the view models the supplied content
            // returns. GetViewModels is called twice here.
            IsSimulation = deviceHolderContent.GetViewModels().Any() && deviceHolderContent.GetViewModels().First().IsSimulation;
        }

        public static IDeviceDisplayElement CreateCustomGroup(IDeviceHolderManager owner, bool smallview, IDeviceHolderContent deviceHolderContent, int? preferredOrder)
        {
            return new DeviceHolderViewModel(owner, smallview, deviceHolderContent, preferredOrder);
        }

        #region Public Methods

        /// <summary>
        /// Removes the specified devices from this holder into a separate list of holders
        /// </summary>
        /// <param name="devices"></param>
        /// <returns></returns>
        public List<IDeviceDisplayElement> RemoveItemFromGroup(List<DeviceReference> devices)
        {
            // Holders whose content is not a multichannel group are left unchanged and return an
            // empty list.
            if (!(Content is MultiChannelContentViewModel content))
            {
                return new List<IDeviceDisplayElement>();
            }
            var newholders = new List<IDeviceDisplayElement>();
            // ToList copies the matches first, so RemoveDevice does not change the sequence while
            // it is being enumerated. References that are not in this group are ignored. Each new
            // single holder inherits this holder's SmallView and PreferredOrder.
            foreach (var removed in content.Devices.Where(item => devices.Contains(item.Device)).ToList())
            {
                newholders.Add(CreateSingle(Owner, SmallView, removed.DeviceUserControl, PreferredOrder));
                content.RemoveDevice(removed);
            }
            return newholders;
        }

        #endregion

        public bool IsSimulation { get; }

        public bool CanGroup { get; }
        public bool CanUngroup { get; }
        public IDeviceHolderContent Content { get; }
        public int? PreferredOrder { get; set; }

        public string Name => Content.Name;
        public string Title => Content.Title;

        public bool SmallView
        {
            get { return _smallView; }
            private set
            {
                _smallView = value;
                RaisePropertyChanged(() => SmallView);
            }
        }

        public bool Maximised
        {
            get { return _maximised; }
            private set
            {
                _maximised = value;
                RaisePropertyChanged(() => Maximised);
            }
        }

        public bool CanMinimise
        {
            get { return _canMinimise; }
            private set
            {
                _canMinimise = value;
                RaisePropertyChanged(() => CanMinimise);
            }
        }

        public bool CanMaximise
        {
            get { return _canMaximise; }
            private set
            {
                _canMaximise = value;
                RaisePropertyChanged(() => CanMaximise);
            }
        }

        public bool CanTile
        {
            get { return _canTile; }
            private set
            {
                _canTile = value;
                RaisePropertyChanged(() => CanTile);
            }
        }

        public decimal ZoomLevel
        {
            // Small view forces 0.1 whatever was stored. For example, with _zoomLevel 1.5 and
            // SmallView true this returns 0.1, and with SmallView false it returns 1.5.
            get { return SmallView ? 0.1m : _zoomLevel; }
            set
            {
                _zoomLevel = value;
                RaisePropertyChanged(() => ZoomLevel);
            }
        }
        public void UpdateDeviceFocus(IDeviceViewModel selectedDevice)
        {
            // Matching is by reference to the view model instance. Every content item whose
            // control holds the selected view model becomes the input target.
            foreach (IDeviceContentItem deviceModel in Content.Devices)
            {
                if (deviceModel.DeviceUserControl.DeviceViewModel == selectedDevice)
                {
                    deviceModel.DeviceUserControl.SetInputTarget();
                }
            }
        }

        public void CloseRequest()
        {
            Owner?.CloseDevice(this);
        }
        /// <summary>
        /// Leads to three states. Small: only tile is offered. Maximised: minimise and tile are
        /// offered. Normal: minimise and maximise are offered. Passing both flags true acts like
        /// small view, because SmallView takes priority.
        /// </summary>
        public void SetPosition(bool smallView, bool maximised)
        {
            SmallView = smallView;
            Maximised = maximised;
            CanMinimise = !SmallView;
            CanMaximise = !SmallView && !Maximised;
            CanTile = SmallView || Maximised;
        }

        private void MinimiseDevice()
        {
            // Minimise, maximise and tile differ only in the flag pair they pass to MoveDevice:
            // (true, false), (false, true) and (false, false).
            Owner?.MoveDevice(this, true, false);
        }

        private void MaximiseDevice()
        {
            Owner?.MoveDevice(this, false, true);
        }

        private void TileDevice()
        {
            Owner?.MoveDevice(this, false, false);
        }

        private void UngroupDevice()
        {
            // Only a multichannel group is passed to the owner. A custom group holder reports
            // CanUngroup true, yet this does nothing unless its content is a
            // MultiChannelContentViewModel.
            if (Content is MultiChannelContentViewModel)
            {
                Owner?.UngroupDevice(this);
            }
        }

        private void GroupDevice()
        {
            // Checks the device's MultiChannel flag directly. It does not repeat the
            // single-channel rack rule the constructor used to set CanGroup.
            if ((Content as SingleDeviceContentViewModel)?.DeviceViewModel.MultiChannel == true)
            {
                Owner?.GroupDevice(this);
            }
        }

        private void ShowDeviceInfo()
        {
            if (Content is SingleDeviceContentViewModel singleDeviceContent)
            {
                singleDeviceContent.DeviceUserControl.DeviceViewModel.ShowDeviceInfo();
            }
            else if (Content is MultiChannelContentViewModel multiDeviceContent)
            {
                // Only channel-aware view models add channel info, but actuator names are
                // collected for every device in the group.
                var InfoViewModels = multiDeviceContent.Devices.Select(item => item.DeviceUserControl.DeviceViewModel).OfType<IChannelDeviceViewModel>().ToList();
                // Keys are channel numbers, so two devices on the same channel make ToDictionary
                // throw. Devices that are not AdvancedMotorDisplayViewModel map to a null actuator
                // ID.
                var ActuatorNames = multiDeviceContent.Devices.Select(item => item.DeviceUserControl.DeviceViewModel).ToDictionary(item => item.DeviceReference.Device.Channel, item => (item as AdvancedMotorDisplayViewModel)?.ActuatorProductID);
                var firstInfoViewModel = InfoViewModels.FirstOrDefault();
                // If no device in the group is channel-aware, no info window is shown.
                if (firstInfoViewModel != null)
                {
                    // Rack info and the image come from the first channel-aware device, on the
                    // assumption that every channel shares the same rack.
                    var rackInfo = firstInfoViewModel.RackInfo;
                    var channelInfo = InfoViewModels.Select(item => item.ChannelInfo).ToList();
                    var multiInfodata = new DeviceInfoViewModel.MultiDeviceInfoData
                    {
                        Image = firstInfoViewModel.DeviceImage,
                        ActuatorNames = ActuatorNames
                    };
                    ShowDeviceInfoFactory.ShowDeviceInfo(rackInfo, channelInfo, multiInfodata);
                }
            }
        }
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }
        /// <summary>
        /// Passes the HID input setup straight through to the content, which decides how it applies
        /// to one device or several.
        /// </summary>
        public void PopulateHidInputs()
        {
            Content.PopulateHidInputs();
        }
    }
}
