/*
 * Backs an options dialog that edits copies of the application configuration and options model, so
 * nothing reaches the originals until OK is clicked. The constructor copies both, builds one view
 * model per device entry, splits them into loaded and unloaded collections, and picks an initial
 * selection. Property setters write only to the copies, except FeatureEnable, which writes the
 * static AppConfig flag directly. OK saves device configurations and the config file from the
 * copies, copies them into the originals, then closes through DialogCloseFactory; Cancel only
 * closes. GroupChannelChanged keeps GroupChannels in step across entries that share a serial
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Tools.Common;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Kinesis.Views;
using Thorlabs.MotionControl.Kinesis;
using System.Collections.ObjectModel;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    /// <summary>
    /// Class deriving from ObservableObject.  Changes to properties
    /// are immediately reported because the RaisePropertyChanged function
    /// is called at the end of the property setters.
    /// </summary>
    public class OptionsViewModel : ObservableObject, IDeviceOptionsOwner
    {

        // Constructors

        public OptionsViewModel(Model.AppConfig config, OptionsModel options)
        {
            //these objects gets modified at each OK click on this dialog
            _configOriginal = config;
            _optionsOriginal = options;

            //these objects may get modified on this screen but are not used elsewhere until changes accepted, ie clicked OK
            _configCopy = new AppConfig(config);
            _optionsCopy = new OptionsModel(options);

            // Shown only when the static feature flag is on and the access level does not already
            // enable all comms logging levels; the FeatureEnable setter recomputes it the same
            // way.
            ShowFeatureEnable = (AppConfig.FeatureEnable && !AccessLevels.EnableAllCommsLoggingLevels);

            NewDeviceTargets = EnumAttribute.EnumDescriptions<AppConfig.OpenNewDeviceTargets>();

            // Each entry of the copied options collection gets one view model, and the list is
            // then split by its Loaded flag into the two collections below.
            var devOptionsVmList = _optionsCopy.DeviceOptionsCollection.Select(model => new DeviceOptionsViewModel(this, model.Value)).ToList();
            LoadedDeviceOptions = new ObservableCollection<DeviceOptionsViewModel>(devOptionsVmList.Where(item => item.Loaded));
            UnloadedDeviceOptions = new ObservableCollection<DeviceOptionsViewModel>(devOptionsVmList.Where(item => !item.Loaded));

            // Prefers the first loaded device, falls back to the first unloaded one, and stays
            // null when both lists are empty; the field is set directly, so no notification is
            // raised during construction.
            _selectedDeviceOptions = LoadedDeviceOptions.Any()
                ? LoadedDeviceOptions.FirstOrDefault()
                : UnloadedDeviceOptions.FirstOrDefault();
        }

        //Properties

        public IDialogCloseFactory DialogCloseFactory { get; set; }

        public ICommand ClickOKCommand
        {
            // The command is created on first access and cached, so bindings always receive the
            // same instance.
            get { return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK)); }
        }

        /// <summary>
        /// Order matters: Save writes device configurations and the config file from the copies
        /// before they are copied into the originals. DialogCloseFactory must be assigned before
        /// this runs, because it is dereferenced without a null check.
        /// </summary>
        private void OK()
        {
            //load attributes back to original
            Save();

            _configOriginal.Copy(_configCopy);
            _optionsOriginal.Copy(_optionsCopy);

            DialogCloseFactory.CloseDialog();
        }

        private void Save()
        {
            #region save device-related options

            foreach (var opt in _optionsCopy.DeviceOptionsCollection)
            {
                // One editable configuration per device, keyed by its full name, carries the
                // logging mask, debug mask, alias and settings-load option from the edited item,
                // and each is saved on its own.
                var cfg = new EditableDeviceConfiguration(opt.Key.Fullname)
                {
                    OutputLoggingMask = opt.Value.LoggingModes,
                    OutputDebugMask = opt.Value.DebugModes,
                    DeviceAlias = opt.Value.DeviceAlias,
                    LoadSettingsOption = opt.Value.SettingsUseOption 
                };
                cfg.SaveConfiguration(false);

                // update xml
                var xmlDevice = _configCopy.DeviceSettings(opt.Key);
                // Devices with no entry in the configuration skip the XML update, but their device
                // configuration has already been saved above.
                if (xmlDevice != null)
                {
                    // Any opening mode other than the zero value marks the device to load, and
                    // only OpenMaximized also sets DisplayFull. An open but not maximized mode
                    // therefore gives Load true and DisplayFull false.
                    xmlDevice.Load = (uint) opt.Value.OpeningMode != 0;
                    xmlDevice.DisplayFull = opt.Value.OpeningMode == OptionsModel.DeviceOptionsItem.OpeningModes.OpenMaximized;
                    xmlDevice.GroupChannels = opt.Value.GroupChannels;
                    xmlDevice.FirstLoad = opt.Value.FirstLoad;
                }
            }

            // Runs once, after every per-device configuration in the loop has been saved.
            DeviceConfigurationManager.Instance.SaveDeviceConfiguration();

            //and lastly save config to file
            _configCopy.Save();

            // Aliases are pushed to the device references for both loaded and unloaded entries.
            // The lists and the selection are then re-announced so bound views pick up the new
            // aliases.
            var devOptionsVmList = LoadedDeviceOptions.ToList();
            devOptionsVmList.AddRange(UnloadedDeviceOptions);

            foreach (var devOptionsVm in devOptionsVmList)
            {
                devOptionsVm.DeviceReference.UpdateAlias(devOptionsVm.DeviceAlias);
            }
            RaisePropertyChanged(() => LoadedDeviceOptions);
            RaisePropertyChanged(() => UnloadedDeviceOptions);
            RaisePropertyChanged(() => SelectedDeviceOptions);

            #endregion
        }

        public ICommand ClickCancelCommand
        {
            // Created lazily and cached, like the OK command.
            get { return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel)); }
        }

        private void Cancel()
        {
            // Only closes the dialog: the edited copies are dropped and the originals stay as they
            // were, except for FeatureEnable, which was already written.
            DialogCloseFactory.CancelDialog();
        }

        public void GroupChannelChanged(DeviceReference id, bool newState)
        {

            // Matches entries by serial number across both lists and skips those already at
            // newState. ToList captures the matches before any update, so the filter, which reads
            // GroupChannels, is not re-evaluated while items change. Example: two entries share
            // serial 123, one already true; with newState true, only the other entry is updated.
            var itemsToUpdate = _loadedDeviceOptions.Where(item => item.DeviceReference.SerialNo == id.SerialNo && item.GroupChannels != newState).ToList();
            itemsToUpdate.AddRange(_unloadedDeviceOptions.Where(item => item.DeviceReference.SerialNo == id.SerialNo && item.GroupChannels != newState));

            foreach (var deviceOptionsVm in itemsToUpdate)
            {
                deviceOptionsVm.UpdateGroupChannels(newState);
            }
        }

        public bool UseDeviceOptionsAtStart
        {
            get
            {
                return _configCopy.UseDeviceOptionsAtStart;
            }
            set
            {
                _configCopy.UseDeviceOptionsAtStart = value;
                RaisePropertyChanged(() => UseDeviceOptionsAtStart); //<<< when something changes, notify UI that is needs to be refreshed...
                // The handler is copied to a local before the null check, and subscribers receive
                // null event arguments.
                var handler = OnUseDeviceOptionsAtStartChanged;
                if(handler != null) handler(this, null);
            }
        }

        public bool LoadAllDevicesOnStart
        {
            get
            {
                return _configCopy.LoadAllDevicesOnStart;
            }
            set
            {
                // Like the other settings, this changes only the copy; the original config
                // receives it when OK runs.
                _configCopy.LoadAllDevicesOnStart = value;
                RaisePropertyChanged(() => LoadAllDevicesOnStart); //<<< when something changes, notify UI that is needs to be refreshed...
            }
        }

        public bool GroupAllDevicesOnStart
        {
            get { return _configCopy.GroupAllDevicesOnStart; }
            set
            {
                _configCopy.GroupAllDevicesOnStart = value;
                RaisePropertyChanged(() => GroupAllDevicesOnStart);
            }
        }

        public bool LoadDeviceOnDetection
        {
            get { return _configCopy.LoadDeviceOnDetection; }
            set
            {
                _configCopy.LoadDeviceOnDetection = value;
                RaisePropertyChanged(() => LoadDeviceOnDetection);
            }
        }

        public bool CloseDeviceOnDisconnection
        {
            get { return _configCopy.CloseDeviceOnDisconnection; }
            set
            {
                _configCopy.CloseDeviceOnDisconnection = value;
                RaisePropertyChanged(() => CloseDeviceOnDisconnection);
            }
        }

        public bool ShowFeatureEnable
        {
            get { return _showFeatureLock; }
            set
            {
                _showFeatureLock = value;
                RaisePropertyChanged(() => ShowFeatureEnable);
            }
        }

        public bool FeatureEnable
        {
            get { return AppConfig.FeatureEnable; }
            set
            {
                // Writes the static flag directly instead of the copy, so the change applies at
                // once and Cancel does not revert it. Every device entry in both lists then
                // refreshes its flags.
                AppConfig.FeatureEnable = value;
                RaisePropertyChanged(() => FeatureEnable);

                foreach (var device in _loadedDeviceOptions)
                    device.DisplayFlags();

                foreach (var device in _unloadedDeviceOptions)
                    device.DisplayFlags();

                ShowFeatureEnable = (AppConfig.FeatureEnable && !AccessLevels.EnableAllCommsLoggingLevels);
            }
        }

        /// <summary>
        /// Property associated with new device target (Current rack, new rack)
        /// </summary>
        public Dictionary<AppConfig.OpenNewDeviceTargets, string> NewDeviceTargets
        {
            // Filled in the constructor with one description per OpenNewDeviceTargets value.
            get { return _newDeviceTargets; }
            set
            {
                _newDeviceTargets = value;
                RaisePropertyChanged(() => NewDeviceTargets);
            }
        }

        /// <summary>
        /// configuration property
        /// </summary>
        public AppConfig.OpenNewDeviceTargets NewDeviceTarget
        {
            get { return _configCopy.OpenNewDeviceTarget; }
            set
            {
                // Stored on the copy and applied to the original config only when OK runs.
                _configCopy.OpenNewDeviceTarget = value;
                RaisePropertyChanged(() => NewDeviceTarget); 
            }
        }

        public bool ConfirmActuatorAtLoad
        {
            get { return _configCopy.ConfirmActuatorAtLoad; }
            set
            {
                _configCopy.ConfirmActuatorAtLoad = value;
                RaisePropertyChanged(() => ConfirmActuatorAtLoad);
            }
        }

        public ObservableCollection<DeviceOptionsViewModel> LoadedDeviceOptions
        {
            get { return _loadedDeviceOptions; }
            set
            {
                _loadedDeviceOptions = value;
                RaisePropertyChanged(() => LoadedDeviceOptions);
            }
        }

        public ObservableCollection<DeviceOptionsViewModel> UnloadedDeviceOptions
        {
            get { return _unloadedDeviceOptions; }
            set
            {
                _unloadedDeviceOptions = value;
                RaisePropertyChanged(() => UnloadedDeviceOptions);
            }
        }

        /// <summary>
        /// Initially chosen by the constructor, and null when no device options exist.
        /// </summary>
        public DeviceOptionsViewModel SelectedDeviceOptions
        {
            get { return _selectedDeviceOptions; }
            set {
                _selectedDeviceOptions = value;
                RaisePropertyChanged(() => SelectedDeviceOptions);
            }
        }

        // Fields

        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;

        //The following objects are copies of the main app objects. They are used when making changes on the Options dialog in case one clicks 'Cancel'
        //if you click OK, then the main app objects are copied.
        private readonly Model.AppConfig _configCopy;
        private readonly Model.AppConfig _configOriginal;
        private readonly Model.OptionsModel _optionsOriginal;
        private readonly Model.OptionsModel _optionsCopy;

        private Dictionary<AppConfig.OpenNewDeviceTargets, string> _newDeviceTargets;
        private ObservableCollection<DeviceOptionsViewModel> _loadedDeviceOptions;
        private ObservableCollection<DeviceOptionsViewModel> _unloadedDeviceOptions;
        private DeviceOptionsViewModel _selectedDeviceOptions;
        /// <summary>
        /// Backs ShowFeatureEnable.
        /// </summary>
        private bool _showFeatureLock;

        /// <summary>
        /// Raised from the UseDeviceOptionsAtStart setter, after its property-changed notification.
        /// </summary>
        public event EventHandler OnUseDeviceOptionsAtStartChanged;
    }
}
