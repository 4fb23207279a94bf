/*
 * Base view model for a device settings dialog backed by a DeviceConfiguration, with two views:
 * the current settings (tab 1) and the selected startup settings (tab 2). Derived classes supply
 * the active settings object and move data between it and the editors, loading with GetSettings
 * and writing back with PutSettings. They must call Initialize after construction. Switching tab
 * or settings name first pushes pending edits with PutSettings, then UpdateSettings reloads and
 * recomputes the edited, modified and save flags. The OK, Save and Cancel commands use these flags
 * to decide what goes into the configuration and whether to ask the user to apply the saved
 * settings now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public abstract class SettingsCollectionViewModel: ObservableObject, ISettingsViewModel
    {
        #region Fields

        /// <summary>
        /// Supplies the load option, settings name, serial number and device type, and receives
        /// every save.
        /// </summary>
        private readonly DeviceConfiguration _settings;

        private string _deviceSettingsName;
        private string _settingsNameDisplay;
        private bool _hasDefinedSettings;
        private bool _canSave;
        private bool _canCustomSave;
        private bool _persistSettings;
        private bool _showPersistSettings;

        /// <summary>
        /// Passed through unchanged to the settings chooser in ShowDeviceSettings.
        /// </summary>
        private readonly string _baseSettingsID;
        private string _settingsBasedOn;
        private string _settingsBasedOnTag;

        private readonly InternalText _internalText;
        /// <summary>
        /// The name captured by Initialize, passed to the chooser alongside the current name.
        /// </summary>
        private string _originalActuatorName;

        private bool _showCurrentSettings;

        private bool _isBusy;

        private ICommand _getReloadSettingsRelayCommand;
        private ICommand _getDeviceSettingsRelayCommand;
        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;
        private ICommand _getSaveRelayCommand;
        
        //ISettingsViewModel

        private bool _deviceConfigurationEdited;
        private bool _currentDeviceSettingsEdited;
        private bool _selectedDeviceSettingsEdited;
        private bool _isCustomSettings;
        private bool _isRestrictionRemoved;

        private DeviceSettingsSectionBase.SettingsUseOptionType _settingsLoadOption;

        /// <summary>
        /// 1 selects the current-settings view and 2 the selected-settings view; both setters keep
        /// it in step with _showCurrentSettings.
        /// </summary>
        private int _selectedTabIndex = 1;
        #endregion

        #region Abstract Functions

        /// <summary>
        /// Receives true when restricted editors should be unlocked: restrictions removed on custom
        /// settings, or AccessLevels enabling them globally.
        /// </summary>
        protected abstract void EnableRestrictedSettings(bool enable);

        
        protected abstract DeviceSettingsFactory GetDeviceSettingsFactory();

        /// <summary>
        /// Writes what the editors show back into the given settings object; it runs before any
        /// view switch, name change or save that would otherwise lose edits.
        /// </summary>
        protected abstract void PutSettings(IDeviceSettingsBase deviceSettings);
        /// <summary>
        /// Loads the given settings into the editors; currentSettings says which view is shown, and
        /// the load option is passed straight through.
        /// </summary>
        protected abstract void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption);
        
        #endregion

        #region Abstract Properties

        public abstract object DataContext { get; }

        #endregion

        #region Abstract Functions

        /// <summary>
        /// Returns the settings object for the shown view; UpdateSettings reads InternalVersion and
        /// IsDefaultSettings from it without a null check.
        /// </summary>
        protected abstract IDeviceSettingsBase GetActiveSettings();
        #endregion

        #region ISettingsViewModel
        public IDeviceSettingsFactory DeviceSettingsFactory { get; set; }
        public IDialogCloseFactory DialogCloseFactory { get; set; }
        #endregion   

        #region Constructor
        /// <summary>
        /// Only stores arguments; Initialize sets up the edit flags and display state later.
        /// </summary>
        protected SettingsCollectionViewModel(DeviceConfiguration settings, bool usesActuators = false, bool showPersistSettings = false, string baseSettingsID = null)
        {
            _baseSettingsID = baseSettingsID;
            _internalText = new InternalText();
            _settings = settings;          
            _showPersistSettings = showPersistSettings;
        }

        /// <summary>
        /// Resets every edited flag, then loads the load option and name from the configuration.
        /// Setting ActuatorName also runs UpdateSettings, so the active settings are read with
        /// that option before _originalActuatorName is captured.
        /// </summary>
        protected void Initialize()
        {
            // Set on the field, so no change notification is raised.
            _persistSettings = false;
            
            CurrentSettingsEdited = false;
            SelectedSettingsEdited = false;
            DeviceSettingsEdited = false;

            SettingsLoadOption = _settings.WorkingSettingsLoadOption;
            ActuatorName = _settings.DeviceSettingsName;
            // Shows "Undefined" when the configured name equals CurrentSettingsName(), otherwise
            // the name itself.
            SettingsNameDisplay = _deviceSettingsName != DeviceSettingsManager.Instance.CurrentSettingsName()? _deviceSettingsName : "Undefined";
            _originalActuatorName = ActuatorName;
            // Set on the field without running UpdateSettings. The ActuatorName assignment above
            // ran UpdateSettings while this field still held its earlier value (false on a new
            // instance), so the selected-settings branch ran there.
            _showCurrentSettings = true;

            CanSave = false;
            CanCustomSave = false;
            IsCustomSettings = false;
            IsRestrictionRemoved = false;

            // ShowCurrentSettings was just set to true, so this evaluates to true.
            HasDefinedSettings = ShowCurrentSettings || _deviceSettingsName != DeviceSettingsManager.Instance.CurrentSettingsName();

            SelectedSettingsModified = false;

            // IsCustomSettings was just cleared, so only AccessLevels.EnableRestrictedSettings can
            // unlock restricted editors here.
            EnableRestrictedSettings((IsRestrictionRemoved && IsCustomSettings) || AccessLevels.EnableRestrictedSettings);
        }
        #endregion

        #region Commands
        private void OK()
        {
            // A non-user save. With the current view shown, pending edits are pushed but not
            // stored, and CurrentSettingsEdited stays set.
            Save(false, false);
            DialogCloseFactory.CloseDialog();
        }

        /// <summary>
        /// The parameter comes from ClickSaveCommand. "Override" saves in place, and "Custom" saves
        /// as custom only when the settings are custom. Anything else is logged and ignored, and
        /// CanSave is left unchanged.
        /// </summary>
        private void Save(string options)
        {
            switch (options)
            {
                case "Override":
                    Save(true, false);
                    break;
                case "Custom":
                    if (IsCustomSettings)
                    {
                        Save(true, true);
                    }
                    break;
                default:
                    EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(9998), "Unknown save option", options);
                    break;
            }
        }

        /// <summary>
        /// For a user save of edited selected settings, the order is: configuration changes,
        /// PutSettings, SaveDeviceSettings, the apply-now prompt, then a reload through
        /// GetSettings.
        /// </summary>
        private void Save(bool user, bool custom)
        {
            if (_settings != null)
            {
                if (DeviceSettingsEdited)
                {
                    // A changed settings name or load option is written to the configuration
                    // before the settings themselves.
                    _settings.DeviceSettingsName = _deviceSettingsName;
                    _settings.LoadSettingsOption = SettingsLoadOption;
                    _settings.SaveConfiguration(true);
                    DeviceSettingsEdited = false;

                    //selected settings may need to be updated
                    SelectedSettingsEdited = true;
                }

                if (SelectedSettingsEdited || CurrentSettingsEdited)
                {
                    //synchronize information in the device manager with what is displayed
                    PutSettings(GetActiveSettings());

                    // Storing happens when the user asked, or on OK while the selected view is
                    // shown; OK on the current view skips this block.
                    if (user || (! ShowCurrentSettings))
                    {
                        //save the current active settings (always user initiated) or the settings currently in the editor  
                        if (SelectedSettingsEdited)
                        {
                            _settings.SaveDeviceSettings(_deviceSettingsName, custom);
                            // Yes merges the saved settings into the current configuration and
                            // moves the pending flag from selected to current; No leaves
                            // SelectedSettingsEdited set.
                            if (MessageBox.Show(_internalText.UpdateMessage, "Settings", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                _settings.UpdateCurrentConfiguration(DeviceConfiguration.MergeMode.MergeModifiedSettings);
                                CurrentSettingsEdited = true; //need to update device with new settigns at class exit
                                SelectedSettingsEdited = false;

                            }

                            //the active settings have been save/re-configured now mark them as saved
                            GetSettings(GetActiveSettings(), _showCurrentSettings, _settingsLoadOption);
                        }
                        else
                        {
                            // With no selected edits, current edits count as handled once
                            // PutSettings above has run.
                            CurrentSettingsEdited = false;
                        }
                    }
                }
            }
            // Cleared on every path, including when there is no configuration.
            CanSave = false;
        }

        private void Cancel()
        {
            // Reset is empty here and is the derived-class hook that runs before the dialog is
            // cancelled.
            Reset();
            DialogCloseFactory.CancelDialog();
        }
        /// <summary>
        /// Routes an edit to the flag of the shown view; only edits in the selected view enable
        /// CanSave.
        /// </summary>
        public void MarkAsModified()
        {
            if (_showCurrentSettings)
            {
                CurrentSettingsEdited = true;
            }
            else
            {
                SelectedSettingsEdited = true;
                CanSave = true;
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        private readonly Dictionary<SettingsBaseViewModel, bool> _busyStates = new Dictionary<SettingsBaseViewModel, bool>();
        /// <summary>
        /// Tracks busy child view models by key, storing only true entries, so IsBusy stays true
        /// while any child still reports busy. Repeated true calls, or false for an unknown key,
        /// leave the set unchanged.
        /// </summary>
        public void SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            if (state)
            {
                _busyStates[vm] = true;
            }
            else
            {
                if (_busyStates.ContainsKey(vm))
                {
                    _busyStates.Remove(vm);
                }
            }

            IsBusy = _busyStates.Any(item => item.Value);
        }

        private void SetShowCurrentSettings(bool value)
        {
            // The flags are tested against the view being left, so its edits are written back
            // before UpdateSettings replaces the editor contents.
            if ((_showCurrentSettings && CurrentSettingsEdited) || (!ShowCurrentSettings && SelectedSettingsEdited))
            {
                //synchronize information in the device manager with what is displayed
                PutSettings(GetActiveSettings());
            }

            _showCurrentSettings = value;
            RaisePropertyChanged(() => ShowCurrentSettings);
            // The tab index follows the view: 1 for current, 2 for selected.
            _selectedTabIndex = _showCurrentSettings ? 1 : 2;
            RaisePropertyChanged(() => SelectedTabIndex);
            // Runs even when the value is unchanged, which reloads the view and clears its edited
            // flag.
            UpdateSettings();

        }

        private void SetSelectedTabIndex(int index)
        {
            if ((_showCurrentSettings && CurrentSettingsEdited) || (!ShowCurrentSettings && SelectedSettingsEdited))
            {
                //synchronize information in the device manager with what is displayed
                PutSettings(GetActiveSettings());
            }
            _selectedTabIndex = index;
            RaisePropertyChanged(() => SelectedTabIndex);

            // Any index other than 1, such as 0 or 2, shows the selected-settings view.
            _showCurrentSettings = index == 1;
            RaisePropertyChanged(() => ShowCurrentSettings);

            UpdateSettings();
        }
       
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { SetSelectedTabIndex(value); }
        }
        #endregion

        #region Properties
        public bool ShowCurrentSettings
        {
            get { return _showCurrentSettings; }
            set { SetShowCurrentSettings(value); }
        }

        protected DeviceConfiguration Settings
        {
            get
            {
                return _settings;
            }
        }

        protected string OriginalActuatorName
        {
            get
            {
                return _originalActuatorName;
            }
        }

        /// <summary>
        /// Loads the active settings into the editors and recomputes the flags for the shown view.
        /// Both branches clear that view's edited flag, so callers push edits with PutSettings
        /// first.
        /// </summary>
        protected virtual void UpdateSettings()
        {
            IDeviceSettingsBase settings = GetActiveSettings();
            
            GetSettings(settings, _showCurrentSettings, _settingsLoadOption);
            SettingsNameDisplay = _deviceSettingsName != DeviceSettingsManager.Instance.CurrentSettingsName() ? _deviceSettingsName : "Undefined";
            if (_showCurrentSettings)
            {
                // Modified means the stored settings have an InternalVersion above 0; Edited
                // tracks unsaved changes in this dialog.
                CurrentSettingsModified = (settings.InternalVersion > 0);
                CurrentSettingsEdited = false;

                HasDefinedSettings = true;
                CanSave = false;
                CanCustomSave = false;
                IsCustomSettings = false;
                // This setter also sets CanCustomSave from IsCustomSettings, which was cleared
                // above, so both end up false.
                IsRestrictionRemoved = false;
                SettingsBasedOn = "";
                SettingsBasedOnTag = "";
            }
            else
            {
                SelectedSettingsModified = (settings.InternalVersion > 0);
                SelectedSettingsEdited = false;

                // Selected settings count as defined only when their name differs from
                // CurrentSettingsName().
                HasDefinedSettings = _deviceSettingsName != DeviceSettingsManager.Instance.CurrentSettingsName();

                // Saving is offered when the stored settings are modified or the name or load
                // option was changed.
                CanSave = SelectedSettingsModified || this.DeviceSettingsEdited;

                IsCustomSettings = !settings.IsDefaultSettings;
                CanCustomSave = IsCustomSettings;
                SettingsBasedOn = DeviceSettingsManager.Instance.DeviceSettingsBasedOn(_deviceSettingsName);
                // An empty base name means default settings; any other name is shown after the
                // "based on" tag.
                SettingsBasedOnTag = SettingsBasedOn == "" ? "Default settings" : "Custom settings based on";

            }

            // Evaluated after both branches because the selected branch does not pass through the
            // IsRestrictionRemoved setter.
            EnableRestrictedSettings((IsRestrictionRemoved && IsCustomSettings) || AccessLevels.EnableRestrictedSettings);
        }


        /// <summary>
        /// Reloads the selected settings under the current name and leaves the current view alone.
        /// Only DeviceSettings and CombinedDeviceSettings are handled; for any other type nothing
        /// happens.
        /// </summary>
        protected void ReloadDeviceSettings()
        {
            if (_showCurrentSettings)
            {
                return;
            }

            IDeviceSettingsBase settings = GetActiveSettings();

            var deviceSettings = settings as DeviceSettings;
            if (deviceSettings != null)
            {
                if (DeviceSettings.ReloadSettings(deviceSettings, ActuatorName))
                {
                    // A successful reload is treated as an unsaved edit, so a later Save writes
                    // it.
                    GetSettings(deviceSettings, false, _settingsLoadOption);
                    SelectedSettingsEdited = true;
                    CanSave = true;

                }

                return;
            }

            var combinedDeviceSettings = settings as CombinedDeviceSettings;
            if (combinedDeviceSettings != null)
            {
                if (combinedDeviceSettings.ReloadSettings(ActuatorName))
                {
                    GetSettings(combinedDeviceSettings, false, _settingsLoadOption);
                    SelectedSettingsEdited = true;
                    CanSave = true;

                }

                return;
            }
        }

        protected virtual void ShowDeviceSettings()
        {
            if (DeviceSettingsFactory != null)
            {
                // The chooser returns a settings name; when it is unchanged, nothing else happens.
                var result = DeviceSettingsFactory.ShowDeviceSettings(ActuatorName, _originalActuatorName, _baseSettingsID, _settings.SerialNo, _settings.DeviceTypeID, SettingsLoadOption, GetDeviceSettingsFactory());
                if (result != ActuatorName)
                {
                    DeviceSettingsEdited = true;

                    //synchronize information in the device manager with what is displayed
                    if (SelectedSettingsEdited)
                    {
                        //if the settings were edited synchronize them
                        PutSettings(GetActiveSettings());
                    }
                   
                    // Pending selected edits were pushed above because this assignment runs
                    // UpdateSettings, which reloads the editors.
                    ActuatorName = result;

                    UpdateSettings();
                    // Recomputed after UpdateSettings, which clears CanSave when the current view
                    // is shown.
                    CanSave = SelectedSettingsModified || this.DeviceSettingsEdited;
                }
            }
        }

        /// <summary>
        /// Empty hook that Cancel runs before the dialog is cancelled.
        /// </summary>
        protected virtual void Reset()
        {

        }
        #endregion

        #region Properties
        public string ActuatorName
        {
            get { return _deviceSettingsName; }
            set
            {
                // There is no equality check, so every assignment, even of the same name, reloads
                // the view through UpdateSettings.
                _deviceSettingsName = value;

                RaisePropertyChanged(() => ActuatorName);
                
                UpdateSettings();
            }
        }

        public string SerialNumber
        {
            get { return Settings.SerialNo; }
        }
        #endregion

        #region ISettingsViewModel

        public DeviceSettingsSectionBase.SettingsUseOptionType SettingsLoadOption
        {
            get { return _settingsLoadOption; }
            // UsingDeviceSettingsOnly is derived from this field, so it is notified too; the view
            // is not reloaded here.
            set { _settingsLoadOption = value; RaisePropertyChanged(() => SettingsLoadOption); RaisePropertyChanged(() => UsingDeviceSettingsOnly);  }
        }

        public bool UsingDeviceSettingsOnly
        {
            get
            {
                return _settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseDeviceSettings;
            }
        }

        public ICommand ClickSaveCommand
        {
            // Each command is built on first access, and later reads return the same instance.
            get { return _getSaveRelayCommand ?? (_getSaveRelayCommand = new RelayCommand<string>(Save)); }
        }

        public ICommand ClickOKCommand
        {
            get { return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK)); }
        }

        public ICommand ClickCancelCommand
        {
            get { return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel)); }
        }

        public ICommand ClickDeviceSettingsCommand
        {
            get { return _getDeviceSettingsRelayCommand ?? (_getDeviceSettingsRelayCommand = new RelayCommand(ShowDeviceSettings)); }
        }

        public ICommand ClickReloadSettingsCommand
        {
            get { return _getReloadSettingsRelayCommand ?? (_getReloadSettingsRelayCommand = new RelayCommand(ReloadDeviceSettings)); }
        }
        
        public string SettingsNameDisplay
        {
            get
            {
                return _settingsNameDisplay;
            }
            set
            {
                _settingsNameDisplay = value;
                RaisePropertyChanged(() => SettingsNameDisplay);
            }
        }

        public bool HasDefinedSettings
        {
            get
            {
                return _hasDefinedSettings;
            }
            set
            {
                _hasDefinedSettings = value;
                RaisePropertyChanged(() => HasDefinedSettings);
            }

        }

        /// <summary>
        /// Tracks changes to the configuration itself, meaning the settings name or load option,
        /// which Save writes with SaveConfiguration before the settings.
        /// </summary>
        public bool DeviceSettingsEdited
        {
            get
            {
                return _deviceConfigurationEdited;
            }
            set
            {
                _deviceConfigurationEdited = value;
                RaisePropertyChanged(() => DeviceSettingsEdited);
            }
        }

        private bool _currentDeviceSettingsModified;
        public bool CurrentSettingsModified
        {
            get
            {
                return _currentDeviceSettingsModified;
            }
            set
            {
                _currentDeviceSettingsModified = value;
                RaisePropertyChanged(() => CurrentSettingsModified);
            }
        }

        private bool _selectedDeviceSettingsModified;
        public bool SelectedSettingsModified
        {
            get
            {
                return _selectedDeviceSettingsModified;
            }
            set
            {
                _selectedDeviceSettingsModified = value;
                RaisePropertyChanged(() => SelectedSettingsModified);
            }
        }

        /// <summary>
        /// Current Value indicates that the current settings have been edited but not saved.
        /// </summary>
        public bool CurrentSettingsEdited
        {
            get
            {
                return _currentDeviceSettingsEdited;
            }
            set
            {
                _currentDeviceSettingsEdited = value;
                RaisePropertyChanged(() => CurrentSettingsEdited);
            }
        }

        /// <summary>
        /// ture indicates there have been edits to the currently selcteed settings.
        /// </summary>
        public bool SelectedSettingsEdited
        {
            get
            {
                return _selectedDeviceSettingsEdited;
            }
            set
            {
                _selectedDeviceSettingsEdited = value;
                RaisePropertyChanged(() => SelectedSettingsEdited);
            }
        }


        public bool PersistSettings
        {
            get
            {
                return _persistSettings;
            }
            set
            {
                _persistSettings = value;
                RaisePropertyChanged(() => PersistSettings);
            }
        }

        public bool ShowPersistSettings
        {
            get
            {
                return _showPersistSettings;
            }
            set
            {
                _showPersistSettings = value;
                RaisePropertyChanged(() => ShowPersistSettings);
            }
        }

        public bool IsRestrictionRemoved
        {

            get
            {
                // Reads true whenever AccessLevels enables restricted settings, even after false
                // is assigned.
                return _isRestrictionRemoved || AccessLevels.EnableRestrictedSettings;
            }
            set
            {
                _isRestrictionRemoved = value;
                RaisePropertyChanged(() => IsRestrictionRemoved);

                // Custom saving follows the custom flag whenever this is set.
                CanCustomSave = IsCustomSettings;

                EnableRestrictedSettings((IsRestrictionRemoved && IsCustomSettings) || AccessLevels.EnableRestrictedSettings);
            }
        }

        /// <summary>
        /// Mirrors the global access level; no change notification is raised for it.
        /// </summary>
        public bool AllSettingsEnabled
        {
            get
            {
                return AccessLevels.EnableRestrictedSettings;
            }
        }

        public bool IsCustomSettings
        {
            get
            {
                return _isCustomSettings;
            }
            set
            {
                _isCustomSettings = value;
                RaisePropertyChanged(() => IsCustomSettings);
            }
        }

        /// <summary>
        /// Indicates that the data view to edit existing user settings
        /// </summary>
        public bool CanSave
        {
            get
            {
                return _canSave;
            }
            set
            {
                _canSave = value;
                RaisePropertyChanged(() => CanSave);
            }
        }

        /// <summary>
        /// Indicates that the changes should be saved as a new user settings instead.
        /// </summary>
        public bool CanCustomSave
        {
            get
            {
                return _canCustomSave;
            }
            set
            {
                _canCustomSave = value;
                RaisePropertyChanged(() => CanCustomSave);
            }
        }
        
        public string SettingsBasedOn
        {
            get
            {
                return _settingsBasedOn;
            }
            set
            {
                _settingsBasedOn = value;
                RaisePropertyChanged(() => SettingsBasedOn);
            }
        }

        public string SettingsBasedOnTag
        {
            get
            {
                return _settingsBasedOnTag;
            }
            set
            {
                _settingsBasedOnTag = value;
                RaisePropertyChanged(() => SettingsBasedOnTag);
            }
        }
        
        #endregion

        /// <summary>
        /// Returns false and logs an error if DeviceConfiguration.TestInternal throws, with
        /// separate log text for MethodAccessException and for any other exception.
        /// </summary>
        public static bool TestFriendLink()
        {
            try
            {
                DeviceConfiguration.TestInternal(); //this function will tell us if we have friend access to the DeviceManagerCLI dll.  If not, then we are not authorized to use this dll and this will raise an exception
            }
            catch (MethodAccessException)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(9998), "Initialization Error", "Friend Class Thorlabs.MotionControl.DeviceManagerCLI.dll not available as a friend");
                return false;
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(9998), "Initialization Error", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Holds the prompt Save shows after the selected settings are stored.
        /// </summary>
        private class InternalText
        {
            public InternalText()
            {
                UpdateMessage = "Device Startup Settings have been saved." + Environment.NewLine + "Would you like to use these settings now?";
            }

            public string UpdateMessage { get; private set; }
        }

    }

}
