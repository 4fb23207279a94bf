/*
 * Manages the set of loaded motion devices shown in the main window. It builds a view for each
 * device and places it in a small, large or maximised display collection. It also keeps the
 * connect and disconnect selection lists in step with what is loaded. Initialize fills the
 * disconnect list from devices already loaded, rebuilds the connect list and starts a self
 * re-arming timer that polls for connection changes and hands added or removed serial numbers to
 * the dispatcher. New views flow from DisplayNewDeviceViewsEx into AddDeviceView, which moves a
 * device's entry from the connect list to the disconnect list; RemoveDeviceView with closing set
 * does the reverse. _deviceViewModelList, rebuilt from the three display collections, drives
 * selection navigation and shutdown, while zoom, grouping and layout saving all work on the same
 * collections.
 */
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    using DeviceManagerCLI;
    using DeviceManagerUI;
    using DeviceManagerUI.ViewModels;
    using Model;
    using Model.Sequencer.XML;
    using Sequencer;
    using Tools.Common;
    using Tools.Logging;
    using Tools.WPF.UI.ViewModels;
    using MultipleSelectableItemViewModel = DeviceManagerUI.ViewModels.MultipleSelectableItemViewModel;
    using SelectableCollectionViewModel = DeviceManagerUI.ViewModels.SelectableCollectionViewModel;
    using SingleSelectableItemViewModel = DeviceManagerUI.ViewModels.SingleSelectableItemViewModel;
    using DeviceManagerUI.Views;
    using Joystick.Model;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class DevicesCollectionViewModel : DevicesCollectionBaseViewModel, IDeviceHolderManager
    {
        /// <summary>
        /// ParallelOptions treats -1 as no limit, so Uninitialize tears down every view model, and
        /// closes every serial number, concurrently.
        /// </summary>
        private const int MaxDegreeDegreeOfParallelism = -1;

        /// <summary>
        /// Records which of the three display collections a view model was found in when
        /// RebuildDisplayViewList last ran; the spelling Maximixed is used consistently below.
        /// </summary>
        private enum DisplayState { Small, Large, Maximixed }

        private bool _canLoadDevice;
        private bool _canUnloadDevice;

        private bool _showMaximisedDevice;

        /// <summary>
        /// Position the maximised holder had in its small or large collection before it was
        /// maximised, so SetMaximisedDisplay can put it back at the same place; null when nothing
        /// is maximised.
        /// </summary>
        private int? _maximisedIndex;

        /// <summary>
        /// Every displayed device view model, mapped to its display state. It is rebuilt by
        /// concatenating the maximised, large and small collections, so a view model appearing in
        /// two collections at once would make ToDictionary throw on the duplicate key.
        /// </summary>
        private Dictionary<IDeviceViewModel, DisplayState> _deviceViewModelList;

        private bool _displayDirection;
        /// <summary>
        /// List snapshot of the dictionary keys used by NextSelected and PrevSelected;
        /// RebuildDisplayViewList sets it to null so the ViewModels property re-creates it on next
        /// use.
        /// </summary>
        private List<IDeviceViewModel> _viewModelCache;

        private string _availableDevicesStr;

        /// <summary>
        /// One-shot timer with no period; each callback re-arms it, and Uninitialize disposes it
        /// and sets it to null, which is what stops further re-arming.
        /// </summary>
        private Timer _deviceScanTimer;

        private readonly DeviceDisconnectViewModel _deviceDisconnectViewModel;

        private readonly DeviceConnectViewModel _deviceConnectViewModel;

        /// <summary>
        /// Wraps the dispatcher that view creation and collection changes are sent through, because
        /// scans arrive on a timer thread and loads may run elsewhere.
        /// </summary>
        private readonly ViewModelDispatcher _dispatcher = new ViewModelDispatcher();

        private ObservableCollection<IDeviceDisplayElement> _smallDisplayCollection;

        private ObservableCollection<IDeviceDisplayElement> _largeDisplayCollection;

        private ICommand _getCollapseAllCommand;
        private ICommand _getExpandAllCommand;
        private ICommand _getZoomCommand;

        /// <summary>
        /// Settings checks postponed during loading, keyed by device full name and run with a
        /// parent window by PostInitialize; cleared at the start of Initialize and of every
        /// LoadDevices call so only the latest load's checks remain.
        /// </summary>
        protected ThreadSafeDictionary<string, Action<Window>> DeferredList { get; } = new ThreadSafeDictionary<string, Action<Window>>();

        /// <summary>
        /// Initialised inline because the constructor's call to RebuildDisplayViewList reads this
        /// collection, while the small and large collections are assigned in the constructor just
        /// before that call.
        /// </summary>
        private ObservableCollection<IDeviceDisplayElement> _maximisedDisplayCollection = new ObservableCollection<IDeviceDisplayElement>(new List<IDeviceDisplayElement>());


        public override SequenceCollectionViewModel SequenceCollection { get; } =
            new SequenceCollectionViewModel();

        /// <summary>
        /// Zoom presets
        /// </summary>
        public Dictionary<string, decimal> ZoomLevels { get; } = new Dictionary<string, decimal>
        {
            {"50%", 0.5m},
            {"100%", 1.0m},
            {"150%", 1.5m},
            {"200%", 2.0m},
            {"250%", 2.5m},
            {"300%", 3.0m},
            {"350%", 3.5m},
            {"400%", 4.0m}
        };

        /// <summary>
        /// Raised, with null event arguments, every time SelectedDevice is assigned, even when the
        /// new value equals the old one.
        /// </summary>
        public event EventHandler SelectedChanged;

        private IDeviceViewModel _selectedDevice;

        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesCollectionViewModel"/> class.
        /// </summary>
        /// <param name="appConfig">The application configuration.</param>
        /// <param name="backgroundProcessing">The background processing.</param>
        public DevicesCollectionViewModel(AppConfig appConfig, BackgroundProcessing backgroundProcessing) : base(appConfig, backgroundProcessing)
        {
            // The disconnect view model is created first because the connect view model takes it
            // as a constructor argument, together with the range scan timeout from the
            // configuration.
            _deviceDisconnectViewModel = new DeviceDisconnectViewModel();
            _deviceConnectViewModel = new DeviceConnectViewModel(_dispatcher.Dispatcher, _deviceDisconnectViewModel, _appConfig.RangeScanOpenTimeout);

            _deviceViewModelList = new Dictionary<IDeviceViewModel, DisplayState>();
            SmallDisplayCollection = new ObservableCollection<IDeviceDisplayElement>();
            LargeDisplayCollection = new ObservableCollection<IDeviceDisplayElement>();

            // These handlers correct the size flag of any holder inserted into the wrong-sized
            // collection; see OnSmallDisplayCollectionChanged.
            SmallDisplayCollection.CollectionChanged += OnSmallDisplayCollectionChanged;
            LargeDisplayCollection.CollectionChanged += OnLargeDisplayCollectionChanged;
            
            // ActionRaised is how each selection dialog asks for its selected devices to be loaded
            // or unloaded; SerialNumbersUpdated forwards the list contents to the devices
            // collection.
            _deviceConnectViewModel.ActionRaised += OnConnectDevices;
            _deviceConnectViewModel.SerialNumbersUpdated += OnDeviceConnectViewModelSerialNumbersUpdated;

            _deviceDisconnectViewModel.ActionRaised += OnDisconnectDevices;
            _deviceDisconnectViewModel.SerialNumbersUpdated += OnDeviceDisconnectViewModelSerialNumbersUpdated;

            // With all three collections still empty this leaves an empty dictionary and clears
            // the navigation cache.
            RebuildDisplayViewList();
        }

        #endregion

        #region Initialization

        public override void Initialize(Action onComplete, Action<string> updateSplashScreen, Action<bool> updateStartupAction)
        {
            // If the current application is not an App the cancel checks below all evaluate false,
            // because a null result of ?. never equals true.
            var app = Application.Current as App;
            // Deferred checks from an earlier run are dropped before the base class starts
            // loading.
            DeferredList.Clear();

            base.Initialize(onComplete, updateSplashScreen, updateStartupAction);
            // Loading can be cancelled during start-up, so this check is repeated after each
            // lengthy stage and Initialize simply returns, leaving the timer unstarted.
            if (app?.IsLoadCancelRequested() == true)
            {
                return;
            }

            // Assigned directly rather than through SetZoomLevel, so a stored value outside 0.5 to
            // 4.0 is not clamped here; the default is 100%.
            ZoomLevel = UserSettings.ReadUserSetting(SettingsNames.DeviceZoomLevel, 1.0m);

            SequenceCollection.IsOpen = UserSequencerOptions.Instance.ShowSequencerCollection;

            // The disconnect list is rebuilt from scratch from the devices the collection reports
            // as loaded.
            _deviceDisconnectViewModel.ClearAll();
            foreach (var deviceID in _devicesCollection.LoadedDevices)
            {
                if (app?.IsLoadCancelRequested() == true)
                {
                    return;
                }

                var staticInfo = _devicesCollection.GetDeviceInfo(deviceID);
                // A rack device appears as one group entry with a child per channel; the group
                // reference is built with channel 1 and each child reference is derived from it
                // with its own channel number.
                if (staticInfo.IsRack())
                {
                    var gdh = new DeviceReference((ushort)staticInfo.GetTypeID(), deviceID, 1);

                    var avaialbeChannels = _devicesCollection.GetChannels(deviceID);

                    var deviceRefList = new List<DeviceReference>();

                    foreach (var channel in avaialbeChannels)
                    {
                        var di = new DeviceReference(gdh, channel);
                        if (di != null)
                        {
                            deviceRefList.Add(di);
                        }
                    }
                    _deviceDisconnectViewModel.AddGroupItem(gdh, staticInfo.GetStdDeviceName(), deviceRefList);
                }
                else
                {
                    // Non-rack devices are listed as a single entry identified by type and serial
                    // number only.
                    var itemToRemove = new DeviceReference((ushort)staticInfo.GetTypeID(), deviceID);
                    if (itemToRemove != null)
                    {
                        _deviceDisconnectViewModel.AddItem(itemToRemove, staticInfo.GetStdDeviceName());
                    }
                }
            }

            if (app?.IsLoadCancelRequested() == true)
            {
                return;
            }

            // Fills the stage-name descriptions of the disconnect list; it also rebuilds
            // _deviceViewModelList, which FirstSelected below depends on.
            RefreshSelectionViewData(_deviceDisconnectViewModel);
            
            // Fills the connect list with devices not yet loaded; the list of auto-load candidates
            // it returns is not needed at start-up.
            RebuildLoadSelectionView();

            UpdateDeviceLoadButtons();

            // Selects the first maximised view model if there is one, otherwise the first other
            // one, or clears the selection when nothing is displayed.
            FirstSelected();

            // Due in 1 ms with an infinite period, so the first scan happens almost at once; the
            // callback then re-arms itself for 2000 ms, which means scans never overlap.
            _deviceScanTimer = new Timer(OnDeviceScanTimerElapsed, this, 1,
                Timeout.Infinite);
        }
        
        /// <summary>
        /// Runs the settings checks deferred during loading now that a parent window exists; each
        /// runs directly when already on the dispatcher thread, otherwise it is invoked
        /// synchronously at DataBind priority.
        /// </summary>
        public void PostInitialize(Window parent)
        {
            foreach (var fun in DeferredList.GetCollection(true, true).Values)
            {
                if (_dispatcher.Dispatcher.CheckAccess())
                {
                    fun.Invoke(parent);
                }
                else
                {
                    _dispatcher.Dispatcher.Invoke(DispatcherPriority.DataBind, fun, parent);
                }
            }
        }

        /// <summary>
        /// Derives both button states from the selection view models and builds the count text, for
        /// example 0 gives "0 Devices", 1 gives "1 Device" and 3 gives "3 Devices". A rack group
        /// counts as one selectable item.
        /// </summary>
        private void UpdateDeviceLoadButtons()
        {
            CanLoadDevice = _deviceConnectViewModel.IsEnabled;
            CanUnloadDevice = _deviceDisconnectViewModel.IsEnabled;
            
            var availableDevices = _deviceConnectViewModel.SelectableItems.Count;
            AvailableDevicesStr = (availableDevices == 1) ? "1 Device" : $"{availableDevices} Devices";
        }

        /// <summary>
        /// Maps every view model in each display holder to its display state, taking maximised,
        /// large and small in that order; for example maximised [A], large [B, group C1+C2] and
        /// small [D] give A Maximixed, B, C1 and C2 Large and D Small. FirstSelected, LastSelected
        /// and the navigation list rely on the enumeration order of this dictionary.
        /// </summary>
        private void RebuildDisplayViewList()
        {
            //Build a dictionary for quick retrieval later
            _deviceViewModelList = _maximisedDisplayCollection
                .SelectMany(item => item.Content.GetViewModels()).ToDictionary(item => item, item => DisplayState.Maximixed)
                .Concat(
                    _largeDisplayCollection.SelectMany(item => item.Content.GetViewModels())
                        .ToDictionary(item => item, item => DisplayState.Large))
                .Concat(
                    _smallDisplayCollection.SelectMany(item => item.Content.GetViewModels()).ToDictionary(item => item,
                        item => DisplayState.Small))
                .ToDictionary(item => item.Key, item => item.Value);

            // Invalidates the navigation snapshot so NextSelected and PrevSelected see the new set
            // of view models.
            _viewModelCache = null;
        }

        #endregion

        #region Device Changed

        /// <summary>
        /// Refresh the device views to update with new aliases
        /// </summary>
        public void UpdateAliases(OptionsModel.DeviceOptionsItem deviceOptions)
        {
            // Refreshes the alias of only the first view model whose device ID matches the changed
            // options, then every multi-device reference, since grouped holders show aliases
            // through that reference instead.
            _deviceViewModelList.Keys.FirstOrDefault(item => item.DeviceReference.Device == deviceOptions.DeviceId)?.DeviceReference.UpdateAlias(true);

            foreach (var view in _deviceViewList.Select(item => item.Content.DeviceReferenceViewModel).OfType<MultiDeviceReferenceViewModel>())
            {
                view.UpdateAlias(true);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always
        /// receive the same instance.
        /// </summary>
        public ICommand ClickCollapseAllCommand => _getCollapseAllCommand ?? (_getCollapseAllCommand = new RelayCommand(CollapseAll));

        public ICommand ClickExpandAllCommand => _getExpandAllCommand ?? (_getExpandAllCommand = new RelayCommand(ExpandAll));

        public ICommand ClickZoomCommand => _getZoomCommand ?? (_getZoomCommand = new RelayCommand<string>(Zoom));

        public ObservableCollection<IDeviceDisplayElement> SmallDisplayCollection
        {
            get { return _smallDisplayCollection; }
            set
            {
                _smallDisplayCollection = value;
                RaisePropertyChanged(() => SmallDisplayCollection);
            }
        }

        public ObservableCollection<IDeviceDisplayElement> LargeDisplayCollection
        {
            get { return _largeDisplayCollection; }
            set
            {
                _largeDisplayCollection = value;
                RaisePropertyChanged(() => LargeDisplayCollection);
            }
        }

        public ObservableCollection<IDeviceDisplayElement> MaximisedDisplayCollection
        {
            get { return _maximisedDisplayCollection; }
            set
            {
                _maximisedDisplayCollection = value;
                RaisePropertyChanged(() => MaximisedDisplayCollection);
            }
        }

        public bool CanLoadDevice
        {
            get { return _canLoadDevice; }
            set
            {
                _canLoadDevice = value;
                RaisePropertyChanged(() => CanLoadDevice);
            }
        }

        public string AvailableDevicesStr
        {
            get { return _availableDevicesStr; }
            set
            {
                _availableDevicesStr = value;
                RaisePropertyChanged(() => AvailableDevicesStr);
            }
        }

        public bool CanUnloadDevice
        {
            get { return _canUnloadDevice; }
            set
            {
                _canUnloadDevice = value;
                RaisePropertyChanged(() => CanUnloadDevice);
            }
        }

        public bool DisplayDirection
        {
            get { return _displayDirection; }
            set
            {
                _displayDirection = value;
                RaisePropertyChanged(() => DisplayDirection);
            }
        }

        /// <summary>
        /// Zoom level
        /// </summary>
        private decimal _zoomLevel = 1.0M;

        /// <summary>
        /// The setter does no range check; callers that need the 0.5 to 4.0 range go through
        /// SetZoomLevel or their own checks. It also raises the change for ZoomLevelStr and pushes
        /// the new value to every device holder.
        /// </summary>
        public decimal ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                _zoomLevel = value;
                RaisePropertyChanged(() => ZoomLevel);
                RaisePropertyChanged(() => ZoomLevelStr);
                UpdateDeviceZoomLevels();
            }
        }

        public string ZoomLevelStr
        {
            get
            {
                // Percent format with no decimals, so 1.5 is shown as 150 percent and 0.75 as 75
                // percent; spacing and symbol follow the current culture.
                return _zoomLevel.ToString("P0");
            }
        }

        public void SetZoomLevel(decimal zoomLevel)
        {
            // Clamps to 50%..400%, for example 4.3 becomes 4.0 and 0.4 becomes 0.5.
            ZoomLevel = Math.Max(0.5M, Math.Min(4.0M, zoomLevel));
        }
        
        /// <summary>
        /// Write-only binding target; values that are not one of the ZoomLevels presets are
        /// silently ignored.
        /// </summary>
        public decimal SelectedZoomLevel
        {
            set
            {
                if (ZoomLevels.ContainsValue(value))
                {
                    SetZoomLevel(value);
                }
            }
        }

        /// <summary>
        /// "+" and "-" step by 10 points and "0" resets to 100%; for example 3.95 plus 0.1 is
        /// clamped to 4.0. Any other string does nothing.
        /// </summary>
        private void Zoom(string obj)
        {
            switch (obj)
            {
                case "+":
                    SetZoomLevel(ZoomLevel + 0.1M);
                    break;
                case "-":
                    SetZoomLevel(ZoomLevel - 0.1M);
                    break;
                case "0":
                    SetZoomLevel(1.0M);
                    break;
            }
        }

        /// <summary>
        /// Sets the selected device to the first device in the DeviceCollection
        /// </summary>
        public void FirstSelected()
        {
            // When something is maximised only a maximised view model is chosen; otherwise the
            // first non-maximised one. With an empty dictionary the default pair's Key is null,
            // which makes SetSelected clear the selection.
            if (MaximisedDisplayCollection.Count > 0)
            {
                SetSelected(_deviceViewModelList.FirstOrDefault(item => item.Value == DisplayState.Maximixed).Key);
            }
            else
            {
                SetSelected(_deviceViewModelList.FirstOrDefault(item => item.Value != DisplayState.Maximixed).Key);
            }
        }

        /// <summary>
        /// Sets the selected device to the last device in the DeviceCollection
        /// </summary>
        public void LastSelected()
        {
            if (MaximisedDisplayCollection.Count > 0)
            {
                SetSelected(_deviceViewModelList.LastOrDefault(item => item.Value == DisplayState.Maximixed).Key);
            }
            else
            {
                SetSelected(_deviceViewModelList.LastOrDefault(item => item.Value != DisplayState.Maximixed).Key);
            }
        }

        /// <summary>
        /// Built lazily from the dictionary keys and reused until RebuildDisplayViewList clears it.
        /// </summary>
        private List<IDeviceViewModel> ViewModels => _viewModelCache ?? (_viewModelCache = _deviceViewModelList.Keys.ToList());

        /// <summary>
        /// Sets the selected index in the DeviceCollections
        /// </summary>
        public void NextSelected()
        {
            // With nothing selected this picks the first view model. Otherwise the next index is
            // clamped, so selection stops at the last item instead of wrapping: with 3 items,
            // index 2 plus 1 clamps back to 2. A selection missing from the list gives IndexOf -1,
            // which moves to index 0.
            SetSelected(SelectedDevice == null ? ViewModels.FirstOrDefault() : CheckedListItem(ViewModels, ViewModels.IndexOf(SelectedDevice) + 1));
        }

        /// <summary>
        /// Sets the selected device to the previous device in the DeviceCollection
        /// </summary>
        public void PrevSelected()
        {
            // The previous index is clamped at 0, so the first item stays selected; a selection
            // missing from the list gives -2, which also clamps to 0.
            SetSelected(SelectedDevice == null ? ViewModels.LastOrDefault() : CheckedListItem(ViewModels, (ViewModels.IndexOf(SelectedDevice) - 1)));
        }

        /// <summary>
        /// Enlarges the selected device
        /// </summary>
        public void EnlargeSelected()
        {
            // A small holder becomes large and a large holder becomes maximised, because the
            // maximised argument is true only when the holder is already in the large collection;
            // an already maximised holder is left as it is.
            if (SelectedDevice != null)
            {
                var deviceViewHolder = GetParentOf(_deviceViewList, SelectedDevice);
                if (deviceViewHolder != null && (!deviceViewHolder.Maximised))
                {
                    MoveDevice(deviceViewHolder, false, LargeDisplayCollection.Contains(deviceViewHolder));
                }
            }
        }

        /// <summary>
        /// Reduces the size of the selected device
        /// </summary>
        public void ReduceSelected()
        {
            // A holder that is already small is left alone; the other two cases are handled by the
            // flags passed below.
            if (SelectedDevice != null)
            {
                var deviceViewHolder = GetParentOf(_deviceViewList, SelectedDevice);
                if (deviceViewHolder != null && !SmallDisplayCollection.Contains(deviceViewHolder))
                {
                    //This changes it to small if not maximised, but we change the value to large if it was in the maximised collection
                    MoveDevice(deviceViewHolder, !MaximisedDisplayCollection.Contains(deviceViewHolder), false);
                }
            }
        }

        /// <summary>
        /// Changes the the next larger Zoom
        /// </summary>
        public void ZoomIn()
        {
            // Steps by 50 points only when the result stays within 400%; for example 3.7 is left
            // unchanged rather than snapped to 4.0 as SetZoomLevel would do.
            if (ZoomLevel + 0.5M <= 4.0M)
            {
                ZoomLevel += 0.5M;
            }
        }

        /// <summary>
        /// Changes the the next smaller Zoom
        /// </summary>
        public void ZoomOut()
        {
            // Steps down by 50 points only while the result stays at or above 50%; 0.8 is left
            // unchanged.
            if (ZoomLevel - 0.5M >= 0.5M)
            {
                ZoomLevel -= 0.5M;
            }
        }

        /// <summary>
        /// Changes the the next larger/smaller Zoom
        /// </summary>
        /// <param name="value">Set to use ZoomIn/ZoomOut</param>
        public void ZoomInOut(short value)
        {
            // The step per unit is four times finer below 100%. For example a value of 120 at 1.0
            // adds 0.12 giving 1.12, while at 0.8 it adds 0.03 giving 0.83; the result is then
            // clamped to 0.5..4.0.
            decimal newZoom = ZoomLevel;
            if (newZoom >= 1)
            {
                newZoom += 0.001M * value;
            }
            else
            {
                newZoom += 0.00025M * value;
            }

            ZoomLevel = Math.Min(4.0M, Math.Max(0.5M, newZoom));
        }

        /// <summary>
        /// Selects the given device
        /// </summary>
        /// <param name="device">The device to select</param>
        public void SelectDevice(IDeviceViewModel device)
        {
            // Ignoring null and the current device avoids raising SelectedChanged needlessly;
            // unlike SetSelected, this method can never clear the selection.
            if (SelectedDevice == device || device == null)
            {
                return;
            }
            SetSelected(device);
        }

        /// <summary>
        /// Assigning updates the focus indication on every holder before SelectedChanged is raised,
        /// so listeners see the views already refocused.
        /// </summary>
        public IDeviceViewModel SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                RaisePropertyChanged(() => SelectedDevice);
                UpdateDeviceFocus(value);

                SelectedChanged?.Invoke(this, null);
            }
        }

        private void UpdateDeviceFocus(IDeviceViewModel selectedDevice)
        {
            foreach (var deviceView in _deviceViewList)
            {
                deviceView.UpdateDeviceFocus(selectedDevice);
            }
        }

        #endregion

        #region Device Grouping

        /// <summary>
        /// Collects every holder whose first device has the same serial number as the given one,
        /// including the given holder, takes them off screen and rebuilds them as one group. Only
        /// single-device holders of multichannel devices qualify. If grouping fails the original
        /// holders are put back and the exception thrown below is logged by the catch.
        /// </summary>
        public void GroupDevice(IDeviceDisplayElement deviceViewHolder)
        {
            var deviceView = deviceViewHolder.Content as SingleDeviceContentViewModel;

            if (deviceView == null)
            {
                return;
            }

            if (!deviceView.DeviceViewModel.MultiChannel)
            {
                return;
            }

            try
            {
                var serialNo = deviceView.DeviceViewModel.SerialNo;

                var selectedViews = _deviceViewList.Where(item => item.Content.Devices.First().Device.SerialNo == serialNo).ToList();

                foreach (var view in selectedViews)
                {
                    // Removing with closing false only takes the view off the display; the device
                    // stays loaded.
                    _dispatcher.Execute(() => { RemoveDeviceView(view, false); });
                }

                // Fails and returns null when any collected holder is not single-device content,
                // for example a channel that is already part of another group.
                var viewModel = ConvertToGroup(selectedViews);
                if (viewModel == null)
                {
                    selectedViews.ForEach(RedisplayDeviceView);
                    throw new InvalidOperationException("Channels of " + serialNo + " could not be grouped");
                }

                // The group keeps the size of the first collected holder and is never maximised on
                // creation.
                viewModel.SetPosition(selectedViews.First().SmallView, false);

                // The grouping choice is saved in the device settings so it can be restored the
                // next time the device loads.
                _appConfig.DeviceSettings(deviceView.DeviceViewModel).GroupChannels = true;

                RedisplayDeviceView(viewModel);
            }
            catch(Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(12), "Error during GroupDevice", ex);
            }
        }

        /// <summary>
        /// Splits the given references out of a group into their own holders and saves
        /// GroupChannels false for each. When only one device remains in the group, that holder is
        /// also replaced by a single-device holder. The returned list holds only the split-off
        /// holders, not that replacement.
        /// </summary>
        protected override List<IDeviceDisplayElement> UngroupDeviceViewEx(IDeviceDisplayElement view, List<DeviceReference> deviceViews)
        {
            var views = view.RemoveItemFromGroup(deviceViews);

            foreach (var device in deviceViews)
            {
                _appConfig.DeviceSettings(device).GroupChannels = false;
            }
            foreach (var deviceView in views)
            {
                RedisplayDeviceView(deviceView);
            }
            if (view.Content.Devices.Count == 1)
            {
                _dispatcher.Execute(() => { RemoveDeviceView(view, false); });
                view = ConvertToUngroup(view).FirstOrDefault();
                RedisplayDeviceView(view);
            }
            return views;
        }

        /// <summary>
        /// Only multichannel group holders can be ungrouped; the group is removed and replaced by
        /// one single-device holder per channel.
        /// </summary>
        public void UngroupDevice(IDeviceDisplayElement deviceViewHolder)
        {
            if (!(deviceViewHolder.Content is MultiChannelContentViewModel))
            {
                return;
            }

            try
            {
                _dispatcher.Execute(() => { RemoveDeviceView(deviceViewHolder, false); });
                var viewModels = ConvertToUngroup(deviceViewHolder);
                foreach (var device in deviceViewHolder.Content.Devices)
                {
                    _appConfig.DeviceSettings(device.Device).GroupChannels = false;
                }
                foreach (var viewModel in viewModels)
                {
                    // Keeps the holder's size but clears the maximised flag before it is displayed
                    // again.
                    viewModel.SetPosition(viewModel.SmallView, false);
                    RedisplayDeviceView(viewModel);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The holder must be removed before its position changes, because RemoveDeviceView picks
        /// the collection to remove from using the current SmallView flag. Redisplaying then adds
        /// it to the new collection, re-sorts it, and maximises it when the maximised flag is set.
        /// </summary>
        public void MoveDevice(IDeviceDisplayElement deviceHolder, bool smallView, bool maximised)
        {
            try
            {
                _dispatcher.Execute(() => { RemoveDeviceView(deviceHolder, false); });
                deviceHolder.SetPosition(smallView, maximised);
                RedisplayDeviceView(deviceHolder);
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region Close Device

        /// <summary>
        /// Formally closes all devices and stops polling, releasing locks on the hardware.
        /// </summary>
        public void Uninitialize()
        {
            // Zoom and sequencer settings are only written when loading was not cancelled, so a
            // cancelled start-up does not overwrite saved preferences.
            var app = Application.Current as App;
            if (app != null && !app.IsLoadCancelRequested())
            {
                UserSettings.WriteUserSetting(SettingsNames.DeviceZoomLevel, ZoomLevel);
            }

            UserSequencerOptions.Instance.ShowSequencerCollection = SequenceCollection.IsOpen;
            
            SequenceCollection.CloseAll();
            if (app != null && !app.IsLoadCancelRequested())
            {
                UserSequencerOptions.SaveSettings();
            }

            try
            {
                // Both display collections are emptied before the devices are closed; the
                // maximised collection is not cleared here.
                DisplayCollection(true).Clear();
                DisplayCollection(false).Clear();

                // Serial numbers are collected before the dictionary is cleared, and Distinct
                // ensures each multichannel device is closed once rather than once per channel.
                var serialNos = _deviceViewModelList.Keys.Select(item => item.DeviceReference.SerialNo).Distinct().ToList();

                var parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = MaxDegreeDegreeOfParallelism };

                // Each view model is uninitialised and unhooked from the error and stop events
                // before its device is closed in the next step.
                Parallel.ForEach(_deviceViewModelList.Keys, parallelOptions, viewModel =>
                {
                    viewModel.Uninitialize();
                    viewModel.DeviceErrorUpdate -= OnDeviceErrorUpdate;
                    viewModel.DeviceStopActivated -= OnDeviceStopActivated;
                });
                
                Parallel.ForEach(serialNos, parallelOptions, serialNo =>
                {
                    _devicesCollection.CloseDevice(serialNo);

                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(10), $"Closed {serialNo}");
                });

                _devicesCollection.ClearDevices();

                _deviceViewList.Clear();
                _deviceViewModelList.Clear();

                // Checked again inside the lock because the timer callback re-arms under the same
                // lock; once the field is null the callback's own check stops any further
                // re-arming.
                if (_deviceScanTimer != null)
                {
                    lock (_deviceScanTimer)
                    {
                        if (_deviceScanTimer != null)
                        {
                            _deviceScanTimer.Change(Timeout.Infinite, Timeout.Infinite);
                            _deviceScanTimer.Dispose();
                            _deviceScanTimer = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(12), "Error during CloseDevice", ex);
            }
        }

        #endregion

        #region Device Settings

        /// <summary>
        /// The sequences are updated first so their display reflects the new settings; both
        /// selection lists are then refreshed so their stage-name descriptions change too.
        /// </summary>
        public void DeviceSettingsUpdated(DeviceReference deviceReference)
        {
            SequenceCollection.DoDeviceSettingsUpdated(deviceReference); //We need to update sequences so the display is correct
            RefreshSelectionViewData(_deviceDisconnectViewModel);
            RefreshSelectionViewData(_deviceConnectViewModel);
        }

        #endregion

        #region Maximse Device

        public bool ShowMaximisedDevice
        {
            get { return _showMaximisedDevice; }
            set
            {
                _showMaximisedDevice = value;
                RaisePropertyChanged(() => ShowMaximisedDevice);
            }
        }

        #endregion

        #region Serialize / Deserialize

        /// <summary>
        /// Store the current device layout in the configuration
        /// </summary>
        /// <param name="appConfig"></param>

        public void GetDeviceLayout(AppConfig appConfig)
        {                       
            // First marks the settings of every serial number in the connect list as not loaded,
            // with Index set to Int32.MaxValue. Then each small or large holder records Load,
            // DisplayFull, its position in that collection and whether it is grouped. A holder in
            // the maximised collection is not in either collection at this point, so it is not
            // written.
            foreach (var serialNo in _deviceConnectViewModel.SerialNos)
            {
                foreach (var xml in appConfig.DeviceSettingsList(serialNo))
                {
                    xml.Load = false;
                    xml.Index = Int32.MaxValue;
                }
            }

            // Indexes count separately per collection and every device in a holder gets the
            // holder's index; for example small [X, group Y1+Y2] gives X index 0 and Y1 and Y2
            // index 1 with GroupChannels true.
            foreach (var deviceHolderViewModel in _smallDisplayCollection)
            {
                foreach (var device in deviceHolderViewModel.Content.Devices)
                {
                    var xml = appConfig.DeviceSettings(device.Device.SerialNo, device.Device.Channel);
                    xml.Load = true;
                    xml.DisplayFull = false;
                    xml.Index = _smallDisplayCollection.IndexOf(deviceHolderViewModel);
                    xml.GroupChannels = deviceHolderViewModel.Content.IsCollection;
                    // The holder's PreferredOrder is updated too, so the next sort keeps this
                    // saved order.
                    deviceHolderViewModel.PreferredOrder = xml.Index;
                }
            }
            foreach (var deviceHolderViewModel in _largeDisplayCollection)
            {
                foreach (var device in deviceHolderViewModel.Content.Devices)
                {
                    var xml = appConfig.DeviceSettings(device.Device.SerialNo, device.Device.Channel);
                    xml.Load = true;
                    xml.DisplayFull = true;
                    xml.Index = _largeDisplayCollection.IndexOf(deviceHolderViewModel);
                    xml.GroupChannels = deviceHolderViewModel.Content.IsCollection;
                    deviceHolderViewModel.PreferredOrder = xml.Index;
                }
            }
        }

        #endregion

        #region Connect

        /// <summary>
        /// Loads the selected devices and then closes the dialog through its close factory, when
        /// one is set.
        /// </summary>
        private void OnConnectDevices(object sender, EventArgs eventArgs)
        {
            if (_deviceConnectViewModel.SelectedDevices.Count > 0)
            {
                LoadDevices(_deviceConnectViewModel.SelectedDevices);
                if (_deviceConnectViewModel.DialogCloseFactory != null)
                {
                    _deviceConnectViewModel.DialogCloseFactory.CancelDialog();
                }
            }
        }

        #endregion

        #region DisConnect

        private void OnDisconnectDevices(object sender, EventArgs eventArgs)
        {
            if (_deviceDisconnectViewModel.SelectedDevices.Count > 0)
            {
                // The dialog is closed whether or not the user confirms the unload prompts.
                UnloadDevices(_deviceDisconnectViewModel.SelectedDevices);

                if (_deviceDisconnectViewModel.DialogCloseFactory != null)
                {
                    _deviceDisconnectViewModel.DialogCloseFactory.CancelDialog();
                }
            }
        }

        #endregion
       
        #region Device Scanning

        /// <summary>
        /// Runs on a timer thread. Connection changes map serial numbers to true for added devices
        /// and false for removed ones. Processing of each set is queued to the dispatcher
        /// asynchronously, and the timer is then re-armed so the next scan starts 2 seconds after
        /// this one finishes.
        /// </summary>
        private void OnDeviceScanTimerElapsed(object state)
        {
            // Manually entered devices in the connect list are refreshed on every scan, before the
            // connection check runs.
            _deviceConnectViewModel?.UpdateManualDeviceEntries();

            var changes = DeviceManagerCLI.CheckForConnectionChanges();

            if (changes.Count > 0)
            {
                var addedDevices = new List<string>();
                var removedDevices = new List<string>();

                if ((addedDevices != null) && (removedDevices != null))
                {
                    foreach (var change in changes)
                    {
                        var deviceID = change.Key;
                        if (change.Value)
                        {
                            addedDevices.Add(deviceID);
                        }
                        else
                        {
                            removedDevices.Add(deviceID);
                        }
                    }

                    if (addedDevices.Count > 0)
                    {
                        _dispatcher.BeginInvoke(new Action(() => { ProcessAddedDevices(addedDevices); }));
                    }

                    if (removedDevices.Count > 0)
                    {
                        _dispatcher.BeginInvoke(new Action(() => { ProcessRemovedDevices(removedDevices); }));
                    }
                }
            }

            if (_deviceScanTimer != null)
            {
                lock (_deviceScanTimer)
                {
                    if (_deviceScanTimer != null)
                    {
                        _deviceScanTimer.Change(2000, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Reconnect information is captured before the connect list is rebuilt. The rebuilt list
        /// also yields the auto-load candidates, which are loaded only when loading on detection is
        /// configured, delayed by the largest wake-up delay reported.
        /// </summary>
        private void ProcessAddedDevices(List<string> addedDevices)
        {
            var reconnectInfo = _devicesCollection.GetReconnectInfo(addedDevices);

            var loadedDevices = RebuildLoadSelectionView();

            _devicesCollection.CreateReconnectTimer(reconnectInfo);

            UpdateDeviceLoadButtons();

            if (_appConfig.LoadDeviceOnDetection && loadedDevices.Count > 0)
            {
                LoadDevices(loadedDevices, reconnectInfo._maxDelay);
            }
        }

        /// <summary>
        /// For each removed serial number the device is dropped from the known devices and from the
        /// connect list. If it is loaded, any running sequence using it is stopped and it is either
        /// disconnected while its views stay, or queued for unloading when the configuration closes
        /// devices on disconnection.
        /// </summary>
        private void ProcessRemovedDevices(List<string> removedDevices)
        {
            var disconnetDevices = new List<DeviceReference>();

            foreach (var removableItem in removedDevices)
            {
                EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(32), $"Device {removableItem} Removed");

                _devicesCollection.AllDevices.Remove(removableItem);

                if (_deviceConnectViewModel.SerialNos.Contains(removableItem))
                {
                    _deviceConnectViewModel.RemoveItem(removableItem);
                }

                if (_deviceDisconnectViewModel.SerialNos.Contains(removableItem))
                {
                    if (SequenceCollection.IsRunning)
                        SequenceCollection.StopSequenceContaining(removableItem, "Sequence stopped due to connection issue"); 

                    // Only serial numbers present in the disconnect list reach this lookup, so the
                    // device is expected to be loaded.
                    var device = DeviceModel.Instance[removableItem];

                    if (!_appConfig.CloseDeviceOnDisconnection)
                    {
                        EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(3001), "Disconnecting device", removableItem);
                        foreach (var channel in device.Channels)
                        {
                            device[channel].Device.DisconnectTidyUp();
                        }
                        device.CoreDevice.Disconnect(false);
                    }
                    else
                    {
                        // A device without channels is unloaded through a single reference;
                        // otherwise one reference is queued per channel.
                        if (device.Channels.Count == 0)
                        {
                            disconnetDevices.Add(new DeviceReference((ushort)device.CoreDevice.DeviceTypeNo, removableItem));
                        }
                        else
                        {
                            disconnetDevices.AddRange(device.Channels.Select(item => new DeviceReference((ushort)device.CoreDevice.DeviceTypeNo, removableItem, item)));
                        }
                    }
                }
            }

            UpdateDeviceLoadButtons();

            if (disconnetDevices.Any())
            {
                // UnloadDevices returns false only when the user cancels a confirmation prompt; in
                // that case the devices are disconnected in place instead, once for each queued
                // reference.
                if (!UnloadDevices(disconnetDevices))
                {
                    foreach (var serialNo in disconnetDevices.Select(item => item.SerialNo))
                    {
                        EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(3001), "Disconnecting device", serialNo);
                        DeviceModel.Instance[serialNo].CoreDevice.Disconnect(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the connect list from every known device and returns the references that the
        /// auto-load path may load. Loaded rack devices only contribute channels not yet loaded,
        /// and those are not returned. Unloaded rack devices become a delayed group and other
        /// devices a delayed single entry, using the device's wake-up time.
        /// </summary>
        private List<DeviceReference> RebuildLoadSelectionView()
        {
            var loadedDevices = new List<DeviceReference>();

            foreach (var device in _devicesCollection.AllDevices)
            {
                var deviceStatic = _devicesCollection.GetDeviceInfo(device);

                // Devices that are already loaded may still offer further channels
                if (_deviceDisconnectViewModel.SerialNos.Contains(device))
                {
                    var availableChanneles = _devicesCollection.GetAvailableChannels(deviceStatic, device);
                    if (availableChanneles.Count > 0)
                    {
                        // Channels are added only when the disconnect list holds a group entry for
                        // this serial number; a single entry there adds nothing.
                        var existing = _deviceDisconnectViewModel.SelectableItems.FirstOrDefault(item => item.Device.SerialNo == device) as MultipleSelectableItemViewModel;
                        if (existing != null)
                        {
                            var existingChannels = existing.SelectableItems.Select(item => item.Device.Channel).ToList();

                            // New channels are every channel from 1 to MaxChannels not already in
                            // the disconnect group; for example MaxChannels 3 with channel 1
                            // loaded gives channels 2 and 3.
                            var newChannels = Enumerable.Range(1, deviceStatic.MaxChannels()).Select(x => (short)x)
                                .Where(item => !existingChannels.Contains(item)).ToList();

                            var itemToAdd = new DeviceReference((ushort)deviceStatic.GetTypeID(), device, 1);
                            if (itemToAdd != null)
                            {
                                var itemList = new List<DeviceReference>();
                                if (itemList != null)
                                {
                                    foreach (var channel in newChannels)
                                    {
                                        var di = new DeviceReference(itemToAdd, channel);
                                        if (di != null)
                                        {
                                            itemList.Add(di);
                                        }
                                    }
                                    _deviceConnectViewModel.AddGroupItem(itemToAdd, deviceStatic.GetStdDeviceName(), itemList);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (deviceStatic.IsRack())
                    {
                        var itemToAdd = new DeviceReference((ushort)deviceStatic.GetTypeID(), device, 1);
                        if (itemToAdd != null)
                        {
                            var avaialbeChannels = _devicesCollection.GetAvailableChannels(deviceStatic, device);
                            if (avaialbeChannels != null)
                            {
                                var deviceRefList = new List<DeviceReference>();
                                if (deviceRefList != null)
                                {
                                    foreach (var deviceRef in avaialbeChannels.Select(channel => new DeviceReference(itemToAdd, channel)))
                                    {
                                        if (deviceRef != null)
                                        {
                                            deviceRefList.Add(deviceRef);
                                        }
                                    }

                                    // The rack's wake-up time is cast to int before being passed
                                    // as the load delay for the group.
                                    _deviceConnectViewModel.AddGroupDelayedItem(itemToAdd, deviceStatic.GetStdDeviceName(), deviceRefList, (int)deviceStatic.GetWakeupTime());
                                    loadedDevices.AddRange(deviceRefList);
                                }
                            }
                        }
                    }
                    else
                    {
                        var itemToAdd = new DeviceReference((ushort)deviceStatic.GetTypeID(), device);
                        if (itemToAdd != null)
                        {
                            loadedDevices.Add(_deviceConnectViewModel.AddDelayedItem(itemToAdd, deviceStatic.GetStdDeviceName(), (int)deviceStatic.GetWakeupTime()));
                        }
                    }
                }
            }
            RefreshSelectionViewData(_deviceConnectViewModel);

            // Null results returned from AddDelayedItem are dropped from the candidate list.
            return loadedDevices.Where(item => item != null).ToList();
        }

        /// <summary>
        /// Also rebuilds _deviceViewModelList, which is why every add, remove and settings change
        /// passes through here. Each single entry, and each child of a group entry, gets the stage
        /// name from the collected device options, or an empty string when the device has none.
        /// </summary>
        private void RefreshSelectionViewData(DeviceSelectionViewModel selectionViewModel)
        {
            RebuildDisplayViewList();

            var statusDetailsDict = new Dictionary<DeviceReference, OptionsModel.DeviceOptionsItem>();
            OptionsModel.CollectSettings(_appConfig, statusDetailsDict);

            foreach (var item in selectionViewModel.SelectableItems)
            {
                if (item is SingleSelectableItemViewModel)
                {
                    item.DeviceViewModel.ExtendedDescription = statusDetailsDict.ContainsKey(item.Device) ? statusDetailsDict[item.Device].StageName : "";
                }
                else
                {
                    var multiItem = item as MultipleSelectableItemViewModel;
                    if (multiItem != null)
                    {
                        foreach (var child in multiItem.SelectableItems)
                        {
                            child.DeviceViewModel.ExtendedDescription = statusDetailsDict.ContainsKey(child.Device) ? statusDetailsDict[child.Device].StageName : "";
                        }
                    }
                }
            }
        }

        #endregion

        #region Device View Collection

        /// <summary>
        /// The maximised test uses the selection before it changes. When the previous device sat in
        /// the maximised holder and the new one does not, SetMaximisedDisplay finds no maximised
        /// parent for it and returns the maximised holder to its collection. When both are in the
        /// same maximised holder nothing changes.
        /// </summary>
        private void SetSelected(IDeviceViewModel vm)
        {
            if ((_deviceViewList.Count == 0) || vm == null)
            {
                SelectedDevice = null;
            }
            else
            {
                var deviceIsMaximised = MaximisedDisplayCollection.SelectMany(i => i.Content.Devices).Select(i => i.DeviceUserControl.DeviceViewModel).Contains(SelectedDevice);

                SelectedDevice = vm;
                if (deviceIsMaximised)
                {
                    SetMaximisedDisplay(SelectedDevice);
                }
            }
        }

        /// <summary>
        /// Clamps the index into range rather than wrapping; for 3 items, 5 gives item 2 and -1
        /// gives item 0. Returns null for an empty list.
        /// </summary>
        private IDeviceViewModel CheckedListItem(List<IDeviceViewModel> list, int index)
        {
            if (list.Count == 0)
            {
                return null;
            }

            index = Math.Min(list.Count - 1, Math.Max(0, index));
            return list[index];
        }

        /// <summary>
        /// True selects the small collection and false the large one; the maximised collection is
        /// never returned.
        /// </summary>
        private ObservableCollection<IDeviceDisplayElement> DisplayCollection(bool smallView)
        {
            return smallView ? SmallDisplayCollection : LargeDisplayCollection;
        }

        /// <summary>
        /// Skips the update while the base class's holder list is still null.
        /// </summary>
        private void UpdateDeviceZoomLevels()
        {
            if (_deviceViewList == null)
            {
                return;
            }

            foreach (var deviceView in _deviceViewList)
            {
                deviceView.ZoomLevel = ZoomLevel;
            }
        }

        #endregion

        #region Expand / Collapse

        /// <summary>
        /// Enumerates a copy because MoveDevice removes each holder from this collection, and
        /// changing an ObservableCollection during foreach would throw.
        /// </summary>
        private void ExpandAll()
        {
            foreach (var item in SmallDisplayCollection.ToList())
            {
                MoveDevice(item, false, false);
            }
        }

        /// <summary>
        /// Works on a copy for the same reason as ExpandAll; a maximised holder is in neither
        /// collection and keeps its size.
        /// </summary>
        private void CollapseAll()
        {
            foreach (var item in LargeDisplayCollection.ToList())
            {
                MoveDevice(item, true, false);
            }
        }

        #endregion

        #region Load Devices

        /// <summary>
        /// Sequences that currently have invalid devices are noted before loading and reloaded in
        /// the completion callback, so they can pick up the newly loaded devices.
        /// </summary>
        private void LoadDevices(List<DeviceReference> devices, int loadDelay = 0)
        {
            var sequences = SequenceCollection.SequenceViewModels.AsEnumerable()
                .Where(item => !item.SequenceViewModel.Sequence.AreDevicesValid)
                .Select(item => item.SequenceID).ToList();

            DeferredList.Clear();
            LoadDevices(devices, loadDelay, delegate (object o)
            {
                if (sequences.Count > 0)
                {
                    SequenceCollection.ReloadSequences(sequences, false);
                }

                return false;
            });
        }

        /// <summary>
        /// Rebuilds the holder's controls for its current size first, then adds it to its display
        /// collection on the dispatcher.
        /// </summary>
        private void RedisplayDeviceView(IDeviceDisplayElement deviceHolderViewModel)
        {
            UpdateDeviceViews(deviceHolderViewModel);
            _dispatcher.Execute(() => { AddDeviceView(deviceHolderViewModel); });
        }
        #endregion

        #region Device Holder Collection

        #region Collection Changed
        
        /// <summary>
        /// Create the corresponding sized view for each device holder added to collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSmallDisplayCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A holder inserted into the small collection while still flagged as large is switched
            // to small and its controls rebuilt; holders whose flag already matches are left
            // alone. Failures are logged rather than thrown back into the collection change.
            if (e.NewItems != null)
            {
                try
                {
                    foreach (IDeviceDisplayElement item in e.NewItems)
                    {
                        if (!item.SmallView)
                        {
                            item.SetPosition(true, false);
                            UpdateDeviceViews(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(17), "Error during SmallDisplayCollection_CollectionChanged", ex);
                }
            }
        }

        /// <summary>
        /// Mirrors the small-collection handler: a holder flagged as small that is added here is
        /// switched to large and rebuilt.
        /// </summary>
        private void OnLargeDisplayCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                try
                {
                    foreach (IDeviceDisplayElement item in e.NewItems)
                    {
                        if (item.SmallView)
                        {
                            item.SetPosition(false, false);
                            UpdateDeviceViews(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(18), "Error during LargeDisplayCollection_CollectionChanged", ex);
                }
            }
        }

        /// <summary>
        /// Custom group content asks its UI factory to update the hosted control for the holder's
        /// size. Other content has each device's view recreated by the device's UI factory at the
        /// new display type. Devices no longer present in the device model are skipped, and the
        /// DisplayFull setting is saved only for devices that are updated.
        /// </summary>
        private void UpdateDeviceViews(IDeviceDisplayElement deviceHolderViewModel)
        {
            if (deviceHolderViewModel == null)
            {
                return;
            }

            var customViewModel = deviceHolderViewModel.Content as CustomContentViewModel;

            if (customViewModel != null)
            {
                var factory = DeviceManager.GetUIFactory(customViewModel.SerialNo) as ICustomUIFactory;
                if (factory != null)
                {

                    _dispatcher.Execute(() =>
                        {
                            customViewModel.HostUserControl =
                                factory.UpdateCustomeDeviceHolderContent(customViewModel.HostUserControl,
                                    deviceHolderViewModel.SmallView ? DisplayTypeEnum.Small : DisplayTypeEnum.Full);
                        });

                    foreach (var device in customViewModel.Devices)
                    {
                        _appConfig.DeviceSettings(device.Device).DisplayFull = !deviceHolderViewModel.SmallView;
                    }
                }
            }
            else
            {
                foreach (var content in deviceHolderViewModel.Content.Devices)
                {
                    if (DeviceModel.Instance.DeviceExists(content.Device.SerialNo))
                    {
                        var device = DeviceModel.Instance[content.DeviceReference.SerialNo][content.Device.Channel];
                        if (device != null)
                        {
                            var factory = DeviceManager.GetUIFactory(device.CoreDevice.DeviceID);

                            if (factory != null)
                            {
                                _dispatcher.Execute(() =>
                                {
                                    var deviceViewModel = content.DeviceUserControl.DeviceViewModel;
                                    deviceViewModel.DisplayType = deviceHolderViewModel.SmallView ? DisplayTypeEnum.Small : DisplayTypeEnum.Full;
                                    content.DeviceUserControl = factory.CreateView(deviceHolderViewModel.SmallView ? DisplayTypeEnum.Small : DisplayTypeEnum.Full, deviceViewModel);
                                });
                            }

                            _appConfig.DeviceSettings(content.Device).DisplayFull = !deviceHolderViewModel.SmallView;
                        }
                    }
                }
            }
        }

        #endregion

        #region Single Devices

        /// <summary>
        /// Returns the collection that contains this.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="deviceViewModel"></param>
        /// <returns></returns>
        private IDeviceDisplayElement GetParentOf(IEnumerable<IDeviceDisplayElement> source, IDeviceViewModel deviceViewModel)
        {
            // Returns the first holder in the source whose devices include the given view model,
            // or null if none does.
            return source.FirstOrDefault(deviceHolders => deviceHolders.Content.Devices.Select(content => content.DeviceUserControl.DeviceViewModel).Contains(deviceViewModel));
        }

        private void SetMaximisedDisplay(IDeviceViewModel deviceViewModel)
        {
            SetMaximisedDisplay(GetParentOf(MaximisedDisplayCollection, deviceViewModel));
        }

        /// <summary>
        /// Does nothing if the holder is already maximised. Otherwise every currently maximised
        /// holder is restored to its size collection, then the given holder is moved into the
        /// maximised collection. For example, maximising B in large [A, B, C] saves index 1 and
        /// leaves [A, C]; restoring later inserts B back at 1. Passing null only restores.
        /// </summary>
        private void SetMaximisedDisplay(IDeviceDisplayElement deviceHolderViewModel)
        {
            if (MaximisedDisplayCollection.Contains(deviceHolderViewModel))
            {
                return;
            }

            while (MaximisedDisplayCollection.Count > 0) //Block so that changes are consistent
            {
                var server = MaximisedDisplayCollection[0];
                MaximisedDisplayCollection.Remove(server);
                // The maximised flag is cleared, keeping the size, so the collection-changed
                // handlers see a matching flag and do not rebuild the controls.
                server.SetPosition(server.SmallView, false);

                if (_maximisedIndex != null)
                {
                    DisplayCollection(server.SmallView).Insert(_maximisedIndex.Value, server);
                    //We delay resetting this to handle the case where the control re-enters the collection due to another instance being requested for display e.g. from list to graph
                }
                else
                {
                    DisplayCollection(server.SmallView).Add(server);
                }
            }

            // Reset only after all holders have been restored, so each restored holder uses the
            // saved index.
            _maximisedIndex = null;

            if (deviceHolderViewModel != null)
            {
                _maximisedIndex = DisplayCollection(deviceHolderViewModel.SmallView).IndexOf(deviceHolderViewModel);
                DisplayCollection(deviceHolderViewModel.SmallView).Remove(deviceHolderViewModel);
                MaximisedDisplayCollection.Add(deviceHolderViewModel);
            }

            ShowMaximisedDevice = (MaximisedDisplayCollection.Count > 0);
        }

        /// <summary>
        /// Base class hook that runs the removal through the dispatcher and returns its result.
        /// </summary>
        protected override bool RemoveDeviceViewEx(IDeviceDisplayElement deviceHolderViewModel, bool closing)
        {
            bool retval = false;
            _dispatcher.Execute(() => { retval = RemoveDeviceView(deviceHolderViewModel, closing); });
            return retval;
        }

        /// <summary>
        /// HID mappings are released first. SetMaximisedDisplay(null) returns any maximised holder
        /// to its size collection, so the Remove below can find it there. When closing, each device
        /// is removed from the devices collection and moved from the disconnect list back to the
        /// connect list if it is still connected. Returns closing, or false if device information
        /// is missing.
        /// </summary>
        private bool RemoveDeviceView(IDeviceDisplayElement deviceHolderViewModel, bool closing)
        {
            foreach(var device in deviceHolderViewModel.Content.Devices)
            {
                HidDeviceManager.Instance().DisconnectMappings(device.Device.Fullname);
                device.DeviceUserControl.DeviceViewModel.RemoveHidInputs();
            }

            SetMaximisedDisplay((IDeviceDisplayElement)null);

            DisplayCollection(deviceHolderViewModel.SmallView).Remove(deviceHolderViewModel);
            _deviceViewList.Remove(deviceHolderViewModel);

            if (closing)
            {
                foreach (var content in deviceHolderViewModel.Content.Devices)
                {
                    _devicesCollection.RemoveDevice(content.Device);

                    var serialNo = content.Device.SerialNo;
                    var staticInfo = _devicesCollection.GetDeviceInfo(serialNo);

                    if (staticInfo == null)
                    {
                        // An unknown device stops the loop, so later devices of this holder are
                        // not processed and the selection lists are not refreshed.
                        return false;
                    }

                    if (staticInfo.IsRack())
                    {
                        // The disconnect entry is addressed by serial number plus the channel
                        // reference; the re-added connect entry uses a channel-1 group header,
                        // matching how Initialize and RebuildLoadSelectionView build rack groups.
                        var itemToRemove = new DeviceReference((ushort)staticInfo.GetTypeID(), serialNo);
                        if (itemToRemove != null)
                        {
                            var deviceModelToRemove = new DeviceReference(itemToRemove, content.Device.Channel);
                            if (deviceModelToRemove != null)
                            {
                                var deviceToRemove = new List<DeviceReference> { deviceModelToRemove };
                                if (deviceToRemove != null)
                                {
                                    _deviceDisconnectViewModel.RemoveItem(itemToRemove.SerialNo, deviceToRemove);
                                }
                            }
                        }

                        // A channel is only offered for loading again when its device is still
                        // among the known devices, which a disconnected device no longer is.
                        if (_devicesCollection.AllDevices.Contains(serialNo))
                        {
                            var itemToAdd = new DeviceReference((ushort)staticInfo.GetTypeID(), serialNo, 1);
                            if (itemToAdd != null)
                            {
                                var deviceModelToAdd = new DeviceReference(itemToAdd, content.Device.Channel);
                                if (deviceModelToAdd != null)
                                {
                                    var deviceToAdd = new List<DeviceReference> { deviceModelToAdd };
                                    if (deviceToAdd != null)
                                    {
                                        _deviceConnectViewModel.AddGroupItem(itemToAdd, staticInfo.GetStdDeviceName(), deviceToAdd);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        _deviceDisconnectViewModel.RemoveItem(serialNo);
                        if (_devicesCollection.AllDevices.Contains(serialNo))
                        {
                            var deviceToAdd = new DeviceReference((ushort)staticInfo.GetTypeID(), serialNo);
                            if (deviceToAdd != null)
                            {
                                _deviceConnectViewModel.AddItem(deviceToAdd, staticInfo.GetStdDeviceName());
                            }
                        }
                    }
                }

                RefreshSelectionViewData(_deviceConnectViewModel);

                UpdateDeviceLoadButtons();
            }

            return closing;
        }

        /// <summary>
        /// Sorts the devices in either the full or small display collection based on the preferred ordering, or by serial number if there is no preferred ordering.
        /// </summary>
        /// <param name="smallView"></param>
        private void SortDevicesByPreferredOrder(bool smallView)
        {
            // Holders with a preferred order come first in ascending order, followed by the rest
            // sorted by the serial number of their device with the lowest full name. For example A
            // (order 2), B (serial 300), C (order 0) and D (serial 100) end up as C, A, D, B.
            // Serial numbers compare as strings.
            var collection = DisplayCollection(smallView);

            var preferred = collection.Where(item => item.PreferredOrder.HasValue).OrderBy(item => item.PreferredOrder).ToList();
            var other = collection.Where(item1 => !item1.PreferredOrder.HasValue).OrderBy(item2 => item2.Content.Devices.OrderBy(item3 => item3.Device.Fullname).First().Device.SerialNo).ToList();

            // Clearing and re-adding raises a reset and then one add per holder; the size flags
            // already match, so the collection-changed handlers rebuild nothing.
            collection.Clear();
            foreach(var item in preferred)
            {
                collection.Add(item);
            }
            foreach(var item in other)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Deconstruct an IDeviceDisplayElement into its components so that they can be processed independently. Double action if component part of an existing group, but then the group should be small and we know how to ungroup it.
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private List<IDeviceDisplayElement> ConvertToUngroup(IDeviceDisplayElement group)
        {
            // Anything but multichannel content is returned unchanged as a one-item list; a group
            // becomes one single-device holder per channel, keeping the group's size and preferred
            // order.
            if (!(group.Content is MultiChannelContentViewModel))
            {
                return new List<IDeviceDisplayElement> { group };
            }

            return group.Content.Devices.Select(item => item.DeviceUserControl).ToList().Select(item => DeviceHolderViewModel.CreateSingle(this, group.SmallView, item, group.PreferredOrder)).ToList();
        }

        /// <summary>
        /// Convert a collection of devices into a custom or default group if they are all of the same type
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        private IDeviceDisplayElement ConvertToGroup(List<IDeviceDisplayElement> collection)
        {
            // A single holder is returned unchanged. Null is returned unless every holder has
            // single-device content. Otherwise the group uses the first holder's serial number and
            // order, and is small only when every source holder was small.
            if (collection.Count == 1)
            {
                return collection[0];
            }

            var singles = collection.Where(item => item.Content is SingleDeviceContentViewModel).Select(item => item.Content as SingleDeviceContentViewModel).ToList();

            if ((singles.Count == 0) || (singles.Count != collection.Count)) //At the moment can only support single devices in groups
            {
                return null;
            }

            var deviceList = singles.Select(item => item.DeviceUserControl).ToList();

            return CreateDeviceGroupView(singles.First().SerialNo, deviceList, collection.All(item => (item.SmallView)), collection.First().PreferredOrder);
        }

        private void AddDeviceView(IDeviceDisplayElement deviceHolderViewModel)
        {
            // HID inputs are populated before the holder is shown, and its mappings are connected
            // per device further down.
            deviceHolderViewModel.PopulateHidInputs();

            DisplayCollection(deviceHolderViewModel.SmallView).Add(deviceHolderViewModel);
            SortDevicesByPreferredOrder(deviceHolderViewModel.SmallView);
            // Setting the zoom after the holder is in its collection keeps its zoom in step with
            // the collection for later zoom steps.
            deviceHolderViewModel.ZoomLevel = ZoomLevel; //We need to do this so that the initial scale for the steps when zooming is correct

            _deviceViewList.Add(deviceHolderViewModel);

            foreach (var content in deviceHolderViewModel.Content.Devices)
            {
                HidDeviceManager.Instance().ConnectMappings(content.Device.Fullname);
                // Only devices not yet in the devices collection are registered and moved from the
                // connect list to the disconnect list, so redisplaying an existing holder leaves
                // the lists as they are.
                if (!_devicesCollection.ContainsDevice(content.Device))
                {
                    _devicesCollection.AddDevice(content.Device);

                    var serialNo = content.Device.SerialNo;
                    var staticInfo = _devicesCollection.GetDeviceInfo(serialNo);

                    if (staticInfo != null)
                    {
                        if (staticInfo.IsRack())
                        {
                            var itemToRemove = new DeviceReference((ushort)staticInfo.GetTypeID(), serialNo);
                            if (itemToRemove != null)
                            {
                                var deviceModelToRemove = new DeviceReference(itemToRemove, content.Device.Channel);
                                if (deviceModelToRemove != null)
                                {
                                    var deviceToRemove = new List<DeviceReference> { deviceModelToRemove };
                                    if (deviceToRemove != null)
                                    {
                                        _deviceConnectViewModel.RemoveItem(itemToRemove.SerialNo, deviceToRemove);
                                    }
                                }
                            }

                            // The disconnect group header is built with channel 1, as in
                            // Initialize, so channels added later join the same group entry.
                            var itemToAdd = new DeviceReference((ushort)staticInfo.GetTypeID(), serialNo, 1);
                            if (itemToAdd != null)
                            {
                                var deviceModelToAdd = new DeviceReference(itemToAdd, content.Device.Channel);
                                if (deviceModelToAdd != null)
                                {
                                    var deviceToAdd = new List<DeviceReference> { deviceModelToAdd };
                                    if (deviceToAdd != null)
                                    {
                                        _deviceDisconnectViewModel.AddGroupItem(itemToAdd, staticInfo.GetStdDeviceName(), deviceToAdd);
                                    }
                                }
                            }
                        }
                        else
                        {
                            _deviceConnectViewModel.RemoveItem(serialNo);
                            var deviceToAdd = new DeviceReference((ushort)staticInfo.GetTypeID(), serialNo);
                            if (deviceToAdd != null)
                            {
                                _deviceDisconnectViewModel.AddItem(deviceToAdd, staticInfo.GetStdDeviceName());
                            }
                        }
                    }
                }
            }
            RefreshSelectionViewData(_deviceDisconnectViewModel);

            UpdateDeviceLoadButtons();

            // A holder flagged as maximised is moved straight from its size collection into the
            // maximised collection.
            if (deviceHolderViewModel.Maximised)
            {
                SetMaximisedDisplay(deviceHolderViewModel);
            }
        }
        #endregion

        #endregion

        #region Device View

        /// <summary>
        /// One UI factory, taken from the first device, builds every view model and view. Each view
        /// model is hooked to error and stop events, initialised with the start-up settings mode,
        /// and either checked now or has its check deferred. The holder's preferred order is the
        /// lowest saved order among the devices; for example saved orders 3, none and 1 give 1.
        /// </summary>
        protected override void DisplayNewDeviceViewsEx(List<GenericDeviceHolder.GenericDevice> devices, bool displayFull, bool group, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode, bool deferDisplay)
        {
            var uiFactory = DeviceManager.GetUIFactory(devices.First().CoreDevice.DeviceID);

            if (uiFactory != null)
            {
                int? preferredOrder = null;
                var userControls = new List<DeviceUserControl>();
                foreach (var device in devices)
                {
                    var viewModel = uiFactory.CreateViewModel(displayFull ? DisplayTypeEnum.Full : DisplayTypeEnum.Small, device);

                    viewModel.DeviceErrorUpdate += OnDeviceErrorUpdate;
                    viewModel.DeviceStopActivated += OnDeviceStopActivated;

                    viewModel.Initialize(startupSettingsMode);

                    var deviceID = device.ID;
                    var deviceOrder = _appConfig.PreferredOrder(deviceID.SerialNo, deviceID.Channel);

                    _dispatcher.Execute(delegate
                    {
                        var userControl = uiFactory.CreateView(displayFull ? DisplayTypeEnum.Full : DisplayTypeEnum.Small, viewModel);
                        if (deferDisplay)
                        {
                            // When the view model returns a deferred check it is stored under the
                            // device's full name and run later by PostInitialize with a parent
                            // window.
                            var deferFunc = viewModel.CheckAndDeferDeviceSettings(_appConfig.ConfirmActuatorAtLoad);
                            if (deferFunc != null)
                            {
                                DeferredList.Add(viewModel.DeviceReference.Device.Fullname, deferFunc);
                            }
                        }
                        else
                        {
                            viewModel.CheckDeviceSettings(_appConfig.ConfirmActuatorAtLoad);
                        }

                        userControls.Add(userControl);
                    });

                    if (deviceOrder.HasValue)
                    {
                        preferredOrder = preferredOrder.HasValue ? Math.Min(preferredOrder.Value, deviceOrder.Value) : deviceOrder;
                    }
                }

                // Grouping is tried first when requested; if it declines, a single control becomes
                // a single holder, several become a default group, and none adds nothing.
                _dispatcher.Execute(delegate
                {
                    if (group && GroupDeviceViews(userControls, !displayFull, preferredOrder))
                    {
                        return;
                    }

                    switch (userControls.Count)
                    {
                        case 0:
                            break;
                        case 1:
                            AddDeviceView(DeviceHolderViewModel.CreateSingle(this, !displayFull, userControls[0], preferredOrder));
                            break;
                        default:
                            AddDeviceView(DeviceHolderViewModel.CreateGroup(this, !displayFull, userControls, preferredOrder));
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Merges the new controls with the one existing holder for the same serial number,
        /// adopting that holder's size and preferred order and taking it off screen. Returns false
        /// without changing anything when more than one holder exists. It also returns false when
        /// fewer than two controls would be grouped, so the caller displays them normally.
        /// </summary>
        private bool GroupDeviceViews(List<DeviceUserControl> userControls, bool smallView, int? preferredOrder)
        {
            var serialNo = userControls.First().DeviceViewModel.DeviceReference.SerialNo;

            var allContentViewModels = userControls.ToList();

            var existingViews = _deviceViewList.Where(item => item.Content.SerialNo == serialNo).ToList();

            if (existingViews.Count > 1) //Something went wrong
            {
                return false;
            }

            if (existingViews.Count == 1)
            {
                var firstDeviceHolder = existingViews[0];
                smallView = firstDeviceHolder.SmallView;
                preferredOrder = firstDeviceHolder.PreferredOrder;
                _dispatcher.Execute(() => { RemoveDeviceView(firstDeviceHolder, false); });
                // The existing holder's controls are appended after the new ones;
                // CreateDeviceGroupView sorts them by channel anyway.
                allContentViewModels.AddRange(firstDeviceHolder.Content.Devices.Select(item1 => item1.DeviceUserControl));
            }

            if (allContentViewModels.Count < 2) //Nothing to group
            {
                return false;
            }

            AddDeviceView(CreateDeviceGroupView(serialNo, allContentViewModels, smallView, preferredOrder));
            return true;
        }

        /// <summary>
        /// A custom UI factory for the serial number can supply its own group content; otherwise a
        /// default group is built. In both cases the controls are ordered by channel number.
        /// </summary>
        private IDeviceDisplayElement CreateDeviceGroupView(string serialNo, List<DeviceUserControl> userControls, bool smallView, int? preferredOrder)
        {
            var factory = (DeviceManager.GetUIFactory(serialNo) as ICustomUIFactory);
            var customViewModel = factory?.GetCustomDeviceHolderContent(this, userControls.OrderBy(item => item.DeviceViewModel.DeviceReference.Device.Channel).ToList(), smallView ? DisplayTypeEnum.Small : DisplayTypeEnum.Full);
            
            return (customViewModel == null) ? DeviceHolderViewModel.CreateGroup(this, smallView, userControls.OrderBy(item => item.DeviceViewModel.DeviceReference.Device.Channel).ToList(), preferredOrder) : DeviceHolderViewModel.CreateCustomGroup(this, smallView, customViewModel, preferredOrder);
        }
        #endregion

        #region Device Events

        /// <summary>
        /// Any device error stops every sequence that uses the device, with the error message as
        /// the reason; senders that are not device view models are ignored.
        /// </summary>
        protected override void OnDeviceErrorUpdate(object sender, ErrorUpdateBaseEventArgs errorUpdateEventArgs)
        {
            var viewModel = sender as IDeviceViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (errorUpdateEventArgs != null)
            {
                SequenceCollection.StopSequenceContaining(viewModel.DeviceReference.Device, $"Device Error: {errorUpdateEventArgs.Message}", true);
            }
        }

        /// <summary>
        /// A manual stop on a device stops the sequences that use it, reporting the device in the
        /// reason text.
        /// </summary>
        protected override void OnDeviceStopActivated(object sender, EventArgs eventArgs)
        {
            var viewModel = sender as CommonDisplayViewModel;
            if (viewModel != null)
            {
                var deviceReference = viewModel.DeviceReference.Device;
                SequenceCollection.StopSequenceContaining(deviceReference, $"Device {deviceReference} manually stopped.", false);
            }
        }
        #endregion

        #region Close Devices

        /// <summary>
        /// Closing is refused with a message when any device in the holder cannot be removed
        /// because of an active sequence. Otherwise the user confirms, with the list of sequences
        /// that use these devices when there are any. Those sequences are reloaded once the close
        /// completes.
        /// </summary>
        public void CloseDevice(IDeviceDisplayElement deviceHolder)
        {
            var sequenceDevices =
                deviceHolder.Content.Devices.Where(item => !SequenceCollection.CanRemoveAvailableDevice(item.Device)).Select(item => item.Device).ToList();
            if (sequenceDevices.Count > 0)
            {
                if (sequenceDevices.Count == 1)
                {
                    MessageBox.Show(@"Instrumnent " + sequenceDevices.First() + @" is in use by an active sequence",
                        @"Close DeviceRequest", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show(@"Multiple Instrumnents are in use by an active sequence", @"Close DeviceRequest",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                return;
            }

            List<Guid> sequences = null;
            var devices = deviceHolder.Content.Devices.Where(item => SequenceCollection.UsesDevice(item.Device)).Select(item => item.Device).ToList();
            if (devices.Count > 0)
            {
                sequences = SequenceCollection.SequencesUsingDeviceRef(deviceHolder.Content.Devices.Select(i => i.Device).ToList());

                var message = (devices.Count == 1) ? @"The following Sequences use device " + devices.First().SerialNo + @":" : @"The following Sequences use devices that will be closing :";
                message = sequences.Aggregate(message, (i, j) => i + Environment.NewLine + j);


                if (MessageBox.Show(message + Environment.NewLine + @"Continuing will invalidate these Sequences.",
                        "Close Device Request", MessageBoxButton.OKCancel, MessageBoxImage.Question) !=
                    MessageBoxResult.OK)
                {
                    return;
                }
            }
            else if (MessageBox.Show(deviceHolder.Content.Devices.Count == 1 ? @"Close device " + deviceHolder.Content.Devices.First().Device.Fullname + "?" : @"Close multiple devices", "Close Device Request", MessageBoxButton.OKCancel, MessageBoxImage.Question) !=
                MessageBoxResult.OK)
            {
                return;
            }

            CloseDevice(deviceHolder, delegate (object o)
            {
                if (sequences != null)
                {
                    SequenceCollection.ReloadSequences(sequences, true);
                }

                return false;
            });
        }

        /// <summary>
        /// Devices held by active sequences are reported, and every reference sharing their serial
        /// number is dropped, so all channels of such a device stay loaded. For example with X ch1
        /// in a running sequence, X ch1, X ch2 and Y leave only Y. An empty remainder returns true
        /// without a prompt; otherwise a cancelled prompt returns false.
        /// </summary>
        protected bool UnloadDevices(List<DeviceReference> devicesToUnload)
        {
            var activeSequenceDevices = devicesToUnload.Where(device => !SequenceCollection.CanRemoveAvailableDevice(device)).ToList();
            if (activeSequenceDevices.Count > 0)
            {
                var devices1 = activeSequenceDevices.Aggregate(@"The following Devices are in use by active sequences: ", (i, j) => i + Environment.NewLine + j);
                MessageBox.Show(devices1, @"Close DeviceRequest", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                devicesToUnload = activeSequenceDevices.Aggregate(devicesToUnload,
                    (current, s) =>
                        current.Where(device => device.SerialNo != s.SerialNo).ToList());
            }

            if (devicesToUnload.Count == 0)
            {
                return true;
            }

            var sequencedDevices = devicesToUnload.Where(device => SequenceCollection.UsesDevice(device));
            IEnumerable<Guid> sequences = new List<Guid>();
            // Sequence IDs are gathered per serial number and combined with Union, so each
            // sequence is listed once even when it uses several closing devices.
            sequences = sequencedDevices.Aggregate(sequences,
                       (current, device) =>
                           SequenceCollection.SequencesUsingSerialNo(device.SerialNo).Distinct().Union(current));

            if (sequences.Any())
            {
                var messageText = @"The following Sequences use devices which are closing :";
                messageText = sequences.Aggregate(messageText, (i, j) => i + Environment.NewLine + j);

                if (
                    MessageBox.Show(messageText + Environment.NewLine +
                        @"Continuing will invalidate these Sequences.",
                        @"Close Device Request", MessageBoxButton.OKCancel, MessageBoxImage.Question) !=
                    MessageBoxResult.OK)
                {
                    return false;
                }
            }
            else
            {
                var messageText = @"The following Devices will be closed :";
                messageText = devicesToUnload.Aggregate(messageText, (i, j) => i + Environment.NewLine + j);

                if (
                    MessageBox.Show(messageText,
                        @"Close Device Request", MessageBoxButton.OKCancel, MessageBoxImage.Question) !=
                    MessageBoxResult.OK)
                {
                    return false;
                }
            }

            UnloadDevices(devicesToUnload, delegate (object o)
            {
                if (sequences != null)
                {
                    SequenceCollection.ReloadSequences(sequences, true);
                }

                return false;
            });

            return true;
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Opens the connect dialog modally; its ActionRaised event drives OnConnectDevices while
        /// it is open.
        /// </summary>
        public void ShowDeviceConnectWindow(Window owner)
        {
            var window = new DeviceSelectionView(owner, _deviceConnectViewModel);
            if (window == null) { return; }
            window.ShowDialog();
        }

        public void ShowDeviceDisconnectWindow(Window owner)
        {
            var window = new DeviceSelectionView(owner, _deviceDisconnectViewModel);
            if (window == null) { return; }
            window.ShowDialog();
        }

        #endregion

        #region Update track

        /// <summary>
        /// Keeps the devices collection's record of loadable serial numbers equal to the connect
        /// list; the disconnect handler below does the same for unloadable ones.
        /// </summary>
        private void OnDeviceConnectViewModelSerialNumbersUpdated(object sender, SelectableCollectionViewModel.SerialNumbersUpdatedEventArgs eventArgs)
        {
            _devicesCollection?.UpdateLoadableSerialNos(eventArgs.SerialNos);
        }

        private void OnDeviceDisconnectViewModelSerialNumbersUpdated(object sender, SelectableCollectionViewModel.SerialNumbersUpdatedEventArgs eventArgs)
        {
            _devicesCollection?.UpdateUnloadableSerialNos(eventArgs.SerialNos);
        }
        #endregion
    }
}
