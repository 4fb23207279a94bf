using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
// ReSharper disable StringLiteralTypo

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// A view model needed for selecting a device settings.
    /// </summary>
    public class SelectDeviceSettingsBaseViewModel : ObservableObject
    {      
        #region Protected fields

        /// <summary>
        /// The device configuration.
        /// </summary>
        protected readonly DeviceConfiguration _settings;
        #endregion

        #region Private fields

        /// <summary>
        /// Name of the device settings.
        /// </summary>
        private string _deviceSettingsName;

        /// <summary>
        /// Name of the device settings displayed.
        /// </summary>
        private string _deviceSettingsNameDisplay;

        /// <summary>
        /// The select actuator text.
        /// </summary>
        private string _selectActuatorText;
        /// <summary>
        /// The select actuator MSG.
        /// </summary>
        private string _selectActuatorMsg;

        /// <summary>
        /// The device settings based on.
        /// </summary>
        private string _deviceSettingsBasedOn;

        /// <summary>
        /// The device settings based on tag.
        /// </summary>
        private string _deviceSettingsBasedOnTag;

        /// <summary>
        /// Created on first read of ClickOKCommand and reused afterwards, so bindings always see
        /// the same command instance.
        /// </summary>
        private System.Windows.Input.ICommand _getOKRelayCommand;


        /// <summary>
        /// Whether the device settings are valid.
        /// </summary>
        private bool _deviceConfigurationEdited;

        /// <summary>
        /// The device settings details
        /// </summary>
        protected List<DeviceSettingsDetails> _deviceSettingsDetails;

        /// <summary>
        /// The device settings details view models
        /// </summary>

        private ReadOnlyCollection<DeviceSettingsDetailsViewModel> _deviceSettingsDetailsViewModels;

        /// <summary>
        /// Setting this through its property also rewrites DeviceSettingsName to the item's
        /// DisplayName, or to an empty string when set to null.
        /// </summary>
        private DeviceSettingsDetailsViewModel _selectedDeviceSettingsDetails;

        /// <summary>
        /// Raised with Description by UpdateDescription; false only when no settings name is
        /// selected.
        /// </summary>
        private bool _showDescription;
        private string _description;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the device settings factory.
        /// </summary>
        public IDeviceSettingsFactory DeviceSettingsFactory { get; set; }

        /// <summary>
        /// Gets or sets the dialog close factory.
        /// </summary>
        public IDialogCloseFactory DialogCloseFactory { get; set; }

        /// <summary>
        /// Gets the click OK command.
        /// </summary>
        public System.Windows.Input.ICommand ClickOKCommand => _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK));
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectDeviceSettingsBaseViewModel" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="device">The device.</param>
        /// <param name="serialNo">The serial no.</param>
        public SelectDeviceSettingsBaseViewModel(DeviceConfiguration settings, string device, string serialNo)
        {
            // Device and SerialNo are fixed here and have no setters afterwards.
            Device = device;
            SerialNo = serialNo;
            // May be null; Save then does nothing, but the auto-select methods dereference it and
            // would throw.
            _settings = settings;
        }

        /// <summary>
        /// Attempts to set DeviceSettingsName to candidateDeviceSettings if it is for a compatible device settings.
        /// </summary>
        public bool AutoSelectExactName(string candidateDeviceSettings)
        {
            // An empty or null candidate never matches, so nothing is selected or saved.
            if (string.IsNullOrEmpty(candidateDeviceSettings))
            {
                return false;
            }

            // check if candidateDeviceSettings is for a compatible device settings;
            if (_deviceSettingsDetails.Any(item => item.ActuatorName == candidateDeviceSettings))
            {

                // The property setter runs UpdateSettings, which sets DeviceSettingsValid; Save
                // depends on that flag, so this must come before Save.
                DeviceSettingsName = candidateDeviceSettings;
                // Redundant with Save, but keeps the configuration in step even when Save skips
                // writing because the settings are invalid.
                this._settings.DeviceSettingsName = _deviceSettingsName;
                Save();
                return true;

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Select the device settings, which will be selected automatically; defaulting to previously selected settings. 
        /// The best default selection is one that is based on the name in <c>DeviceConfiguration</c> or an individual setting file name.
        /// The device settings selected to be the same as in the target name.
        /// </summary>
        /// <param name="targetName">Name of the target.</param>
        public bool AutoSelectBasedOn(string targetName)
        {
            // Any exception, including a null details list before it is populated, is written to
            // the console and reported as no selection.
            try
            {
                // default to the only match when there is only one
                if (_deviceSettingsDetails.Count == 1)
                {
                    // With exactly one candidate it is chosen and saved regardless of the stored
                    // name or targetName.
                    DeviceSettingsName = _deviceSettingsDetails.First().ActuatorName;
                    this._settings.DeviceSettingsName = _deviceSettingsName;
                    Save();
                    return true;
                }

                // try the current device settings config
                if (_deviceSettingsDetails.Any(item => item.ActuatorName == _settings.DeviceSettingsName))
                {
                    // Reuses the stored name without saving, because the configuration already
                    // holds it.
                    DeviceSettingsName = _settings.DeviceSettingsName;
                    return true;
                }

                // try the target name
                if (_deviceSettingsDetailsViewModels.Any(item => item.DisplayName == targetName))
                {
                    // This branch updates the configuration in memory but does not save, and falls
                    // through to return false even though a selection was made.
                    DeviceSettingsName = targetName;
                    this._settings.DeviceSettingsName = _deviceSettingsName;
                    SelectedDeviceSettingsDetails = _deviceSettingsDetailsViewModels.First(item => item.DisplayName == targetName);
                }


            }
            catch (Exception e)
            {
                // Swallowed so that a failed auto-select leaves the dialog usable for a manual
                // choice.
                Console.WriteLine(e);

            }
            return false;
        }

        /// <summary>
        /// Done with the form
        /// </summary>
        void OK()
        {
            // save it
            Save();

            // close out the dialog
            DialogCloseFactory.CloseDialog();
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        private void Save()
        {
           // Saving is skipped when the current name is not in the details list, so an invalid
           // name is never persisted.
           if (_settings != null && DeviceSettingsValid)
           {
                _settings.DeviceSettingsName = _deviceSettingsName;
                // Runs after the name is copied so the saved file carries the current selection.
                _settings.SaveConfiguration(true);
           }

        }

        #region Public Properties

        /// <summary>
        /// Text written by UpdateDescription for the current selection; empty when nothing is
        /// selected.
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public bool ShowDescription
        {
            get => _showDescription;
            set
            {
                _showDescription = value;
                RaisePropertyChanged(() => ShowDescription);
            }
        }
       
        /// <summary>
        /// The message to select actuator.
        /// </summary>
        public string SelectActuatorText
        {
            get => _selectActuatorText;
            protected set
            {
                _selectActuatorText = value;
                RaisePropertyChanged(() => SelectActuatorText);
            }
        }

        /// <summary>
        /// The message.
        /// </summary>
        public string SelectActuatorMsg
        {
            get => _selectActuatorMsg;
            protected set
            {
                _selectActuatorMsg = value;
                RaisePropertyChanged(() => SelectActuatorMsg);
            }
        }

        /// <summary>
        /// An empty "based on" result is taken to mean a default profile; any other value names the
        /// profile it was derived from.
        /// </summary>
        private void UpdateDescription()
        {
            if (_deviceSettingsName != null)
            {
                var basedOn = DeviceSettingsManager.Instance.DeviceSettingsBasedOn(_deviceSettingsName);
                if (basedOn =="")
                {
                    Description = @"Default Settings for " + _deviceSettingsName;
                }
                else
                {
                    Description = @"Custom Settings based on " + basedOn;
                }

                ShowDescription = true;
            }
            else
            {
                Description = "";
                ShowDescription = false;
            }
        }
        private void UpdateSettings()
        {
            UpdateDescription();
            // Shows "Undefined" when the selection equals the manager's current settings name,
            // otherwise the selection itself.
            DeviceSettingsNameDisplay = _deviceSettingsName != DeviceSettingsManager.Instance.CurrentSettingsName() ? _deviceSettingsName : "Undefined";
            // Valid only when the name matches an ActuatorName in the details list; null or empty
            // names are therefore invalid.
            DeviceSettingsValid = _deviceSettingsDetails.Any(item => item.ActuatorName == DeviceSettingsName);
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public string Device { get; }

        /// <summary>
        /// Gets the serial no.
        /// </summary>
        /// <value>
        /// The serial no.
        /// </value>
        public string SerialNo { get; }


        /// <summary>
        /// Gets or sets the name of the device settings.
        /// </summary>
        /// <value>
        /// The name of the device settings.
        /// </value>
        public string DeviceSettingsName
        {
            get => _deviceSettingsName;
            set
            {
                // Unchanged values return early, so UpdateSettings and its manager lookups run
                // only on real changes.
                if (_deviceSettingsName != value)
                {
                    _deviceSettingsName = value;
                    RaisePropertyChanged(() => DeviceSettingsName);
                    // Must follow the field assignment because UpdateSettings reads
                    // _deviceSettingsName.
                    UpdateSettings();

                }
            }
        }

        /// <summary>
        /// The collection of device settings
        /// </summary>

        public ReadOnlyCollection<DeviceSettingsDetailsViewModel> DeviceSettingsDetailsCollection
        {
            get => _deviceSettingsDetailsViewModels;
            set
            {
                _deviceSettingsDetailsViewModels = value;
                RaisePropertyChanged(() => DeviceSettingsDetailsCollection);
            }
        }

        /// <summary>
        /// The selected device settings
        /// </summary>
    
        public DeviceSettingsDetailsViewModel SelectedDeviceSettingsDetails
        {
            get => _selectedDeviceSettingsDetails;
            set
            {
                _selectedDeviceSettingsDetails = value;
                RaisePropertyChanged(() => SelectedDeviceSettingsDetails);
                // A null selection turns into an empty name rather than null, so UpdateDescription
                // still reports a description for it.
                DeviceSettingsName = _selectedDeviceSettingsDetails != null ? _selectedDeviceSettingsDetails.DisplayName : "";
            }
        }

        /// <summary>
        /// Gets or sets the name of the device settings displayed.
        /// </summary>
        /// <value>
        /// The name of the device settings.
        /// </value>

        public string DeviceSettingsNameDisplay
        {
            get => _deviceSettingsNameDisplay;
            set
            {
                _deviceSettingsNameDisplay = value;
                RaisePropertyChanged(() => DeviceSettingsNameDisplay);
            }
        }

      

        /// <summary>
        /// Gets or sets a value indicating whether the selected device settings are valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if valid; otherwise, <c>false</c>.
        /// </value>
        public bool DeviceSettingsValid
        {
            // Backed by a field named as an edit flag but holds the validity result from
            // UpdateSettings.
            get => _deviceConfigurationEdited;
            set
            {
                _deviceConfigurationEdited = value;
                RaisePropertyChanged(() => DeviceSettingsValid);
            }
        }

        /// <summary>
        /// Gets or sets the device settings based on.
        /// </summary>
        /// <value>
        /// The device settings based on.
        /// </value>
        public string DeviceSettingsBasedOn
        {
            get => _deviceSettingsBasedOn;
            set
            {
                _deviceSettingsBasedOn = value;
                RaisePropertyChanged(() => DeviceSettingsBasedOn);
            }
        }

        /// <summary>
        /// Gets or sets the device settings based on tag.
        /// </summary>
        /// <value>
        /// The device settings based on tag.
        /// </value>
        public string DeviceSettingsBasedOnTag
        {
            get => _deviceSettingsBasedOnTag;
            set
            {
                _deviceSettingsBasedOnTag = value;
                RaisePropertyChanged(() => DeviceSettingsBasedOnTag);
            }
        }
        #endregion
    }
}
