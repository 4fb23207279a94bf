/*
 * Drives the controller mapping dialog. It lists the attached HID devices and builds a view model
 * for each button, analog axis, hat and hat button of the selected device. It then loads, saves,
 * adds and removes named maps that bind each control, by name, to a target and an action.
 * Selecting a device stops polling on the device manager singleton, rebuilds and connects the
 * control view models, and picks a map before polling restarts. ControlUpdated raises
 * IsMapModified when a control reports an edit, and a successful save clears it. OK persists the
 * map and configuration and then closes the dialog, while Cancel only disconnects and cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Joystick.Model;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.Configuration;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Joystick.Views;
using Thorlabs.MotionControl.Joystick.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    internal class HidDeviceManagerViewModel : ObservableObject, ICalibrationOwner, IHIDViewModelOwner
    {
        private readonly HidDeviceManager _deviceManager;
        private Dictionary<string, HidDeviceViewModel> _deviceCollection;
        private HidDeviceViewModel _selectedDevice;

        private List<HidButtonViewModel> _buttons;
        private List<HidAnalogViewModel> _analogCtrls;
        private List<HidHatViewModel> _hatCtrls;
        private List<HidHatButtonViewModel> _hatButtonCtrls;
        private string _selectedMap;
        private List<string> _availableMaps;
        private readonly ViewModelDispatcher_DEPRECATED _wrappedDispatcher = new ViewModelDispatcher_DEPRECATED();
        /// <summary>
        /// Starts empty, so disconnecting or recomputing IsMapModified before any device is mapped
        /// simply loops over nothing.
        /// </summary>
        private List<HidControlBaseViewModel> _allControls = new List<HidControlBaseViewModel>();
        private bool _isMapModified;
        private string _workingMap;
        private bool _isPopupOpen1;
        private bool _isPopupOpen2;
        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;
        private ICommand _getRefreshRelayCommand;
        private ICommand _getSaveMapRelayCommand;
        private ICommand _getAddMapRelayCommand;
        private ICommand _getRemoveMapRelayCommand;

        /// <summary>
        /// Passing false builds the list from the manager's current DeviceList without rescanning
        /// for hardware.
        /// </summary>
        public HidDeviceManagerViewModel()
        {
            _deviceManager = HidDeviceManager.Instance();
            RefreshDevices(false);
        }

        public IDialogCloseFactory DialogCloseFactory
        {
            get; set;
        }

        public IShowHidCalibration ShowHidCalibrationFactory
        {
            get;set;
        }

        public ICommand ClickOKCommand
        {
            get
            {
                return _getOKRelayCommand ??
                       (_getOKRelayCommand = new RelayCommand(OK));
            }
        }

        public ICommand ClickCancelCommand
        {
            get
            {
                return _getCancelRelayCommand ??
                       (_getCancelRelayCommand = new RelayCommand(Cancel));
            }
        }

        public ICommand ClickRefreshCommand
        {
            get
            {
                return _getRefreshRelayCommand ??
                       (_getRefreshRelayCommand = new RelayCommand(() => RefreshDevices(true)));
            }
        }

        public ICommand ClickSaveMapCommand
        {
            get
            {
                return _getSaveMapRelayCommand ??
                       (_getSaveMapRelayCommand = new RelayCommand(SaveMap));
            }
        }

        public ICommand ClickAddMapCommand
        {
            get
            {
                return _getAddMapRelayCommand ??
                       (_getAddMapRelayCommand = new RelayCommand(AddMap));
            }
        }

        public ICommand ClickRemoveMapCommand
        {
            get
            {
                return _getRemoveMapRelayCommand ??
                       (_getRemoveMapRelayCommand = new RelayCommand(RemoveMap));
            }
        }

        /// <summary>
        /// Returns true only when the calibration dialog reports success and the device has been
        /// stored. Without a calibration factory the method returns false, and any exception is
        /// swallowed and also yields false.
        /// </summary>
        public bool Calibrate(HidAnalog value)
        {
            if (ShowHidCalibrationFactory != null)
            {
                string productName = null;
                try
                {
                    // The device is matched by HID usage, so when several devices share the
                    // control's usage, the first one in DeviceList is taken.
                    var fitem = _deviceManager.DeviceList.Values.FirstOrDefault(item => item.Usage == value.ControllerUsage);

                    if (fitem != null)
                        productName = fitem.Product;

                    if (ShowHidCalibrationFactory.ShowHidCalibration(productName, value))
                    {
                        //we must store the device so as to register it as being calibrated.
                        HidConfigManager.Instance().StoreDevice(fitem, false);
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        public bool IsMapModified
        {
            get { return _isMapModified; }
            set
            {
                _isMapModified = value;
                RaisePropertyChanged(() => IsMapModified);
            }
        }

        /// <summary>
        /// Recomputes the flag from every control, so unlike ControlUpdated it can also clear it.
        /// </summary>
        private void UpdateIsMapModified()
        {
           IsMapModified = _allControls.Any(item => item.IsModified);
        }

        public void ControlUpdated(HidControlBaseViewModel control)
        {
            // Only ever sets the flag to true; clearing it is left to UpdateIsMapModified after a
            // successful save or a failed load.
            if (control.IsModified && !IsMapModified)
            {
                IsMapModified = true;
            }
        }

        public Dictionary<string, HidDeviceViewModel> DeviceCollection
        {
            get { return this._deviceCollection; }
            set
            {
                this._deviceCollection = value;
                RaisePropertyChanged(() => DeviceCollection);
            }
        }

        public HidDeviceViewModel SelectedDevice
        {
            get { return this._selectedDevice; }
            set
            {
                // Assigning the device that is already selected does nothing, so the controls are
                // not rebuilt and the map is not reloaded.
                if (this._selectedDevice != value)
                {
                    this.SetSelectedDevice(value);
                }
            }
        }

        private void SetSelectedDevice(HidDeviceViewModel viewModel)
        {
            // The old control view models are disconnected before the switch, so they stop
            // reacting to events from the previous device.
            this.ClearButtonsAndValues();
            this._selectedDevice = viewModel;
            this.RaisePropertyChanged(() => this.SelectedDevice);
            // Polling is paused while the manager changes device and the controls are rebuilt, and
            // it is resumed only at the end. A null view model selects the blank entry.
            _deviceManager.StopPolling();
            _deviceManager.SelectDevice(viewModel != null ? viewModel.Product : HidDeviceManager.BlankName);
            this.MapButtonsAndValues();

            AvailableMaps = HidConnectionManager.Instance().GetAvailableMaps(_deviceManager.SelectedDeviceName);
            // Clearing the current map name keeps SetSelectedMap's same-name check from skipping
            // the load when the new device has a map with the old name.
            this._selectedMap = null;

            // Each attempt succeeds only if the name is non-empty, differs from the current one
            // and its map loads. The order is the configured selection, then the first available
            // map, then the blank name. For example, if the configured map is not stored for this
            // device, the load fails and the controls are reset, and then the first available map
            // is tried.
            if (SetSelectedMap(HidConfigManager.Instance().GetSelectedMap(this._deviceManager.SelectedDeviceName)))
            {
            } 
            else if (SetSelectedMap(AvailableMaps.FirstOrDefault()))
            {
            }
            else
            {
                SetSelectedMap(HidDeviceManager.BlankName);
            }

            _deviceManager.StartPolling();
        }

        private void RefreshDevices(bool rebuildDeviceList)
        {
            this._deviceManager.StopPolling();
            // The Refresh command rescans. If the rescan fails, the list is emptied, the selection
            // is cleared and polling stays stopped.
            if (rebuildDeviceList && !this._deviceManager.RefreshDeviceList())
            {
                this.DeviceCollection = new Dictionary<string, HidDeviceViewModel>();
                this.SelectedDevice = null;
                return;
            }

            // Polling also stays stopped when there is no device list.
            if (this._deviceManager.DeviceList == null)
                return;

            // Keys are short product names, so when two devices' short names match, only the
            // first of them is listed.
            this.DeviceCollection =
                this._deviceManager.DeviceList.Values.GroupBy(device => HidDeviceManager.MakeShortName(device.Product))
                    .ToDictionary(group => group.Key, group => new HidDeviceViewModel(group.First()));
            // A blank entry with a null view model is always added so the user can choose no
            // device; selecting it passes BlankName to the manager.
            DeviceCollection.Add(HidDeviceManager.BlankName, null);
            if (this.DeviceCollection.Count > 0)
            {
                var shortName = HidDeviceManager.MakeShortName(_deviceManager.SelectedDeviceName);
                // Keeps the manager's current device if its short name is listed, otherwise falls
                // back to the blank entry. The setter rebuilds the controls and restarts polling
                // only if the selection actually changes.
                this.SelectedDevice = this.DeviceCollection.ContainsKey(shortName) ? this.DeviceCollection[shortName] : 
                    this.DeviceCollection[HidDeviceManager.BlankName];
                this._deviceManager.StartPolling();
            }
        }

        private void ClearButtonsAndValues()
        {         
            // Old view models are unsubscribed before they are dropped, so they do not keep
            // raising updates for controls that are no longer shown.
            DisconnectViewModels();
            this.Buttons = null;
            this.AnalogCtrls = null;
            this.HatCtrls = null;
            this.HatButtonCtrls = null;
            _allControls = new List<HidControlBaseViewModel>();
        }

        private void MapButtonsAndValues()
        {
            this.Buttons = this._deviceManager.Buttons.Select(item => new HidButtonViewModel(this, item)).ToList();
            this.AnalogCtrls = this._deviceManager.Values.OfType<HidAnalog>().Select(item => new HidAnalogViewModel(this, item)).ToList();
            this.HatCtrls = this._deviceManager.Values.OfType<HidHat>().Select(item => new HidHatViewModel(this, item)).ToList();
            // Flattens the ButtonList of every hat into a single list of hat buttons.
            this.HatButtonCtrls = this.HatCtrls.Aggregate(new List<HidHatButtonViewModel>(), (list, item) => list.Concat(item.ButtonList).ToList());
            // Keeps the order buttons, analog controls, hats, hat buttons. Union drops any
            // instance that appears twice, so each control is connected, loaded and saved once.
            this._allControls = this.Buttons.Union<HidControlBaseViewModel>(AnalogCtrls).Union(HatCtrls).Union(HatButtonCtrls).ToList();
            ConnectViewModels();
        }

        public List<HidButtonViewModel> Buttons
        {
            get
            {
                return _buttons;
            }
            set
            {
                this._buttons = value;
                RaisePropertyChanged(() => Buttons);
            }
        }

        public List<HidAnalogViewModel> AnalogCtrls
        {
            get
            {
                return _analogCtrls;
            }
            set
            {
                this._analogCtrls = value;
                RaisePropertyChanged(() => AnalogCtrls);
            }
        }

        public List<HidHatViewModel> HatCtrls
        {
            get
            {
                return _hatCtrls;
            }
            set
            {
                this._hatCtrls = value;
                RaisePropertyChanged(() => HatCtrls);
            }
        }

        public List<HidHatButtonViewModel> HatButtonCtrls
        {
            get
            {
                return _hatButtonCtrls;
            }
            set
            {
                this._hatButtonCtrls = value;
                RaisePropertyChanged(() => HatButtonCtrls);
            }
        }

        public string SelectedMap
        {
            get { return this._selectedMap; }
            set
            {
                SetSelectedMap(value);
            }
        }

        /// <summary>
        /// Returns false without loading when the name is empty or unchanged. Otherwise the name is
        /// recorded in the config manager and announced before loading, even if the load then
        /// fails.
        /// </summary>
        private bool SetSelectedMap(string selectedMap)
        {
            
            if (!string.IsNullOrEmpty(selectedMap) && this._selectedMap != selectedMap)
            {
                _selectedMap = selectedMap;
                HidConfigManager.Instance().SelectedMap = selectedMap;
                RaisePropertyChanged(() => SelectedMap);
                return LoadMappings(_selectedMap);
            }

            return false;
        }

        public List<string> AvailableMaps
        {
            get { return this._availableMaps; }
            set
            {
                this._availableMaps = value;
                this.RaisePropertyChanged(() => AvailableMaps);
            }
        }

        /// <summary>
        /// When the map exists, each control named in it is set up from its stored key. Controls
        /// the map does not name keep their current state, and the method returns true. When there
        /// is no map, every control is reset, IsMapModified is recomputed and the method returns
        /// false.
        /// </summary>
        private bool LoadMappings(string selectedMap)
        {
            var map = string.IsNullOrEmpty(selectedMap)
                ? null
                : HidConnectionManager.Instance().GetSelectedMap(_deviceManager.SelectedDeviceName, selectedMap);

            if (map != null)
            {
                foreach (var control in _allControls)
                {
                    if (map.ContainsKey(control.Name))
                    {
                        var item = HidActionManager.Instance().FindAction(map[control.Name]);
                        if (item != null)
                        {
                            // A key that resolves to a known action takes that action's target and
                            // action keys, and both flags passed are true.
                            control.Initialize(item.TargetKey, item.ActionKey, true, true);
                        }
                        else
                        {
                            var pair = HidActionMapItem.FromUniqueKey(map[control.Name]);
                            // A key that does not resolve to a known action, and is not marked
                            // "Disabled", is loaded as an unresolved binding with its stored target
                            // (V1) and action (V2). Otherwise the control is reset.
                            if (pair != null && pair.V1 != "Disabled")
                            {
                                control.Initialize(pair.V1, pair.V2, false, false);
                            }
                            else
                            {
                                control.Reset(false);
                            }
                        }
                    }
                }
                return true;
            }
            foreach (var control in _allControls)
            {
                control.Reset(false);
            }

            UpdateIsMapModified();

            return false;
        }

        private bool SaveMappings(string selectedMap)
        {
            if (string.IsNullOrEmpty(selectedMap))
                return false;

            // The map is keyed by control name, so the names must be unique or ToDictionary
            // throws. Each value is built from the control's target and action, and LoadMappings
            // reads it back through FindAction or FromUniqueKey.
            var mapping = this._allControls.ToDictionary(item => item.Name, item => HidActionMapItem.MakeUniqueKey(item.Target, item.Action));

            if (HidConnectionManager.Instance().UpdateMap(_deviceManager.SelectedDeviceName, selectedMap, mapping))
            {
                // Modified flags are cleared only after the store accepts the map; if UpdateMap
                // fails, the edits stay marked.
                _allControls.ForEach(item => item.IsModified = false);
                UpdateIsMapModified();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keep track of whether Popup is open
        /// </summary>
        public bool IsPopupOpen1
        {
            get { return _isPopupOpen1; }
            set
            {
                _isPopupOpen1 = value;
                RaisePropertyChanged(() => IsPopupOpen1);
            }
        }

        /// <summary>
        /// Keep track of whether Popup is open
        /// </summary>
        public bool IsPopupOpen2
        {
            get { return _isPopupOpen2; }
            set
            {
                _isPopupOpen2 = value;
                RaisePropertyChanged(() => IsPopupOpen2);
            }
        }

        public string WorkingMap
        {
            get { return _workingMap; }
            set
            {
                _workingMap = value;
                RaisePropertyChanged(() => WorkingMap);
            }
        }

        private void SaveMap()
        {
            // With no map selected, SaveMappings returns false and nothing is written.
            SaveMappings(SelectedMap);
        }

        private void AddMap()
        {
            // WorkingMap holds the name typed in the add/remove popups, and it must be non-empty
            // and unused.
            if (string.IsNullOrEmpty(WorkingMap))
            {
                MessageBox.Show(string.Format("Please enter a name"), "Controller Mapping Error",
                    MessageBoxButton.OK);
                return;
            }

            if (AvailableMaps != null && AvailableMaps.Contains(WorkingMap))
            {
                MessageBox.Show(string.Format("{0} already exists", WorkingMap), "Controller Mapping Error",
                    MessageBoxButton.OK);
                return;
            }

            // The new map is saved from the controls' current bindings, so it starts as a copy of
            // what is on screen. It is then listed and selected, which reloads it from the store,
            // and the popup closes only on success.
            if (SaveMappings(WorkingMap))
            {
                AvailableMaps = HidConnectionManager.Instance().GetAvailableMaps(_deviceManager.SelectedDeviceName);
                SetSelectedMap(WorkingMap);
                IsPopupOpen1 = false;
                return;
            }

            MessageBox.Show(string.Format("Failed to save Mapping {0}", WorkingMap), "Controller Mapping Error",
                MessageBoxButton.OK);
        }

        private void RemoveMap()
        {
            if(AvailableMaps == null || !AvailableMaps.Contains(WorkingMap))
            {
                MessageBox.Show(string.Format("Mapping {0} not found", WorkingMap), "Controller Mapping Error",
                    MessageBoxButton.OK);
                return;
            }

            // The map that is currently loaded cannot be removed, because the controls are bound
            // to it.
            if (SelectedMap == WorkingMap)
            {
                MessageBox.Show(string.Format("Cannot remove current map {0}", WorkingMap), "Controller Mapping Error",
                    MessageBoxButton.OK);
                return;
            }

            if (!HidConnectionManager.Instance().RemoveMap(_deviceManager.SelectedDeviceName, WorkingMap))
            {
                MessageBox.Show(string.Format("Failed to remove Mapping {0}", WorkingMap), "Controller Mapping Error",
                    MessageBoxButton.OK);
                return;
            }

            AvailableMaps = HidConnectionManager.Instance().GetAvailableMaps(_deviceManager.SelectedDeviceName);
            // The remove popup closes only after the map has been removed and the list refreshed.
            IsPopupOpen2 = false;
        }

        private void ConnectViewModels()
        {
            foreach (var item in _allControls)
            {
                item.Connect();
            }
        }

        private void DisconnectViewModels()
        {
            foreach (var item in _allControls)
            {
                item.Disconnect();
            }
        }

        /// <summary>
        /// The current map is written first, then the configuration and the connection map are
        /// saved, before the controls are disconnected. DialogCloseFactory must be set before OK or
        /// Cancel is used.
        /// </summary>
        private void OK()
        {
            SaveMap();
            HidConfigManager.Instance().SaveConfiguration();
            HidConnectionManager.Instance().SaveConnectionMap();
            DisconnectViewModels();
            DialogCloseFactory.CloseDialog();
        }

        private void Cancel()
        {
            // Nothing is saved here; the controls are disconnected and the dialog is cancelled.
            DisconnectViewModels();
            DialogCloseFactory.CancelDialog();
        }
    }
}
