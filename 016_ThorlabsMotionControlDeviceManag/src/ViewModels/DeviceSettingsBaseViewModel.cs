/*
 * Drives a dialog for viewing and managing device settings. Picking a settings name loads its
 * sections and a description, and a second pair of lists lets the user clone a standard settings
 * set under a new custom name or delete a custom one. Selection properties feed name properties,
 * and the name setters trigger the refreshes: setting SelectedDeviceSettingsDetails flows to
 * DeviceSettingsName, then to UpdateDescription and UpdateSections. Custom and standard name
 * changes call the derived class's UpdateManagerItems with false, while Clone and Delete call it
 * with true after changing stored settings through DeviceSettingsManager.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// Holds the selection state, descriptions and commands; derived classes implement
    /// UpdateManagerItems.
    /// </summary>
    public abstract class DeviceSettingsBaseViewModel : ObservableObject
    {
        /// <summary>
        /// Supplies the DeviceSettings for a name, serial number and type. When it is null,
        /// UpdateSections produces an empty section list and CopyToClipboard shows a not-found
        /// message.
        /// </summary>
        private readonly DeviceSettingsFactory _createSettingsFactory;

        #region Data Members

        /// <summary>
        /// Holds the deviceTypeID constructor argument; it is passed as the type whenever settings
        /// are fetched or cloned.
        /// </summary>
        protected readonly uint _actuatorTypeID;
        protected List<DeviceSettingsDetails> _deviceSettingsDetails;
        protected List<DeviceSettingsDetails> _standardDeviceSettingsDetails;
        protected List<DeviceSettingsDetails> _customDeviceSettingsDetails;
        protected readonly string _baseSettingsID;

        /// <summary>
        /// Passed to each DeviceSettingsSectionViewModel created here, both for the displayed
        /// sections and for clipboard text.
        /// </summary>
        private DeviceSettingsSectionBase.SettingsUseOptionType _settingsLoadOption;

        #endregion

        protected DeviceSettingsBaseViewModel(string deviceSettingsName, string originalDeviceSettingsName, string baseSettingsID, string serialNo,
                                                                   uint deviceTypeID, bool usesActuators, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption, DeviceSettingsFactory createSettingsFactory)
        {
            // The label mentions actuators only when the device uses them.
            SelectActuatorText = usesActuators ? "Select Actuator / Startup Settings" : "Select Startup Settings";
            _settingsLoadOption = settingsLoadOption;
            _createSettingsFactory = createSettingsFactory;
            _baseSettingsID = baseSettingsID;
            _serialNo = serialNo;
            OriginalDeviceSettingsName = originalDeviceSettingsName;
            _actuatorTypeID = deviceTypeID;
            // Assigned last because its setter runs UpdateDescription and UpdateSections, which
            // read the factory, serial number and type set above. If the argument is null, the
            // setter sees no change and neither refresh runs.
            DeviceSettingsName = deviceSettingsName;
        }

        #region Properties

        public IDialogCloseFactory DialogCloseFactory { get; set; }

        #region OKCommand

        private ICommand _getOKRelayCommand;
        /// <summary>
        /// Created lazily and cached, so bindings always get the same command instance; the other
        /// commands follow the same pattern.
        /// </summary>
        public ICommand ClickOKCommand
        {
            get { return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK)); }
        }

        private void OK()
        {
            // DialogCloseFactory is dereferenced without a check, so it must be assigned before OK
            // or Cancel can run.
            DialogCloseFactory.CloseDialog();
        }

        #endregion
        #region CancelCommand

        private ICommand _getCancelRelayCommand;
        public ICommand ClickCancelCommand
        {
            get { return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel)); }
        }

        private void Cancel()
        {
            DialogCloseFactory.CancelDialog();
        }

        #endregion

        #region Description

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        private bool _showDescription;
        public bool ShowDescription
        {
            get { return _showDescription; }
            set
            {
                _showDescription = value;
                RaisePropertyChanged(() => ShowDescription);
            }
        }

        /// <summary>
        /// For a non-empty name, asks DeviceSettingsManager which settings it is based on. An empty
        /// answer gives "Default Settings for" plus the name, and any other answer gives "Custom
        /// Settings based on" plus that answer. A null or empty name clears and hides the
        /// description.
        /// </summary>
        private void UpdateDescription()
        {
            if (!string.IsNullOrEmpty(_deviceSettingsName))
            {
                var settings = DeviceSettingsManager.Instance.DeviceSettingsBasedOn(_deviceSettingsName);
                if (settings == "")
                {
                    Description = "Default Settings for " + _deviceSettingsName;
                }
                else
                {
                    Description = "Custom Settings based on " + settings;
                }

                ShowDescription = true;
            }
            else
            {
                Description = "";
                ShowDescription = false;
            }
        }

        #endregion

        public string OriginalDeviceSettingsName { get; }

        public string SelectActuatorText
        {
            get { return _selectActuatorText; }
            private set
            {
                _selectActuatorText = value;
                RaisePropertyChanged(() => SelectActuatorText);
            }
        }

        #region GeneralSettings

        private readonly string _serialNo;
        private string _deviceSettingsName;
        public string DeviceSettingsName
        {
            get { return _deviceSettingsName; }
            set
            {
                // The equality check stops repeated refreshes when the same name is assigned
                // again, such as when a list reselects the current item.
                if (_deviceSettingsName != value)
                {
                    _deviceSettingsName = value;
                    RaisePropertyChanged(() => DeviceSettingsName);
                    UpdateDescription();
                    UpdateSections();
                }
            }
        }

        private DeviceSettingsDetailsViewModel _selectedDeviceSettingsDetails;
        public DeviceSettingsDetailsViewModel SelectedDeviceSettingsDetails
        {
            get { return _selectedDeviceSettingsDetails; }
            set
            {
                if (_selectedDeviceSettingsDetails != value)
                {
                    _selectedDeviceSettingsDetails = value;
                    RaisePropertyChanged(() => SelectedDeviceSettingsDetails);
                    // Clearing the selection sets the name to empty. That hides the description
                    // but leaves Sections as they were, because UpdateSections skips empty names.
                    if (_selectedDeviceSettingsDetails != null)
                    {
                        DeviceSettingsName = _selectedDeviceSettingsDetails.DisplayName;
                    }
                    else
                    {
                        DeviceSettingsName = "";
                    }
                }
            }
        }

        private ReadOnlyCollection<DeviceSettingsDetailsViewModel> _deviceSettingsDetailsViewModels;
        public ReadOnlyCollection<DeviceSettingsDetailsViewModel> DeviceSettingsDetailsViewModels
        {
            get { return _deviceSettingsDetailsViewModels; }
            set
            {
                _deviceSettingsDetailsViewModels = value;
                RaisePropertyChanged(() => DeviceSettingsDetailsViewModels);
            }
        }

        #endregion

        #region CustomSettings
        private string _customDeviceSettingsName;
        public string CustomDeviceSettingsName
        {
            get { return _customDeviceSettingsName; }
            set
            {
                if (_customDeviceSettingsName != value)
                {
                    _customDeviceSettingsName = value;
                    RaisePropertyChanged(() => CustomDeviceSettingsName);
                    // Passing false asks the derived class for a partial refresh, unlike Clone and
                    // Delete, which pass true.
                    UpdateManagerItems(false);
                }
            }
        }

        private DeviceSettingsDetailsViewModel _selectedCustomDeviceSettingsDetails;
        public DeviceSettingsDetailsViewModel SelectedCustomDeviceSettingsDetails
        {
            get { return _selectedCustomDeviceSettingsDetails; }
            set
            {
                if (_selectedCustomDeviceSettingsDetails != value)
                {
                    _selectedCustomDeviceSettingsDetails = value;
                    RaisePropertyChanged(() => SelectedCustomDeviceSettingsDetails);
                    if (_selectedCustomDeviceSettingsDetails != null)
                    {
                        CustomDeviceSettingsName = _selectedCustomDeviceSettingsDetails.DisplayName;
                    }
                    else
                    {
                        CustomDeviceSettingsName = "";
                    }
                }
            }
        }

        private ReadOnlyCollection<DeviceSettingsDetailsViewModel> _customDeviceSettingsDetailsViewModels;
        public ReadOnlyCollection<DeviceSettingsDetailsViewModel> CustomDeviceSettingsDetailsViewModels
        {
            get { return _customDeviceSettingsDetailsViewModels; }
            set
            {
                _customDeviceSettingsDetailsViewModels = value;
                RaisePropertyChanged(() => CustomDeviceSettingsDetailsViewModels);
            }
        }

        private string _standardDeviceSettingsName;
        public string StandardDeviceSettingsName
        {
            get { return _standardDeviceSettingsName; }
            set
            {
                if (_standardDeviceSettingsName != value)
                {
                    _standardDeviceSettingsName = value;
                    RaisePropertyChanged(() => StandardDeviceSettingsName);

                    // Builds a free name for the clone. For standard name X it tries "X (Custom)",
                    // and if a custom entry already has that name it tries "X1 (Custom)", "X2
                    // (Custom)" and so on until none matches. With no custom list loaded, the
                    // first form is used without checking.
                    var cloneName = _standardDeviceSettingsName + " (Custom)";

                    if (CustomDeviceSettingsDetailsViewModels != null)
                    {
                        int i = 1;
                        while (CustomDeviceSettingsDetailsViewModels.Any(item => item.DisplayName == cloneName))
                        {
                            cloneName = string.Format("{0}{1} (Custom)", StandardDeviceSettingsName, i);
                            i++;
                        }
                    }
                    // The target setter also calls UpdateManagerItems(false) when the generated
                    // name differs from the current target.
                    DeviceSettingsCloneTarget = cloneName;
                    UpdateManagerItems(false);
                }
            }
        }
        
        private string _deviceSettingsCloneTarget;
        public string DeviceSettingsCloneTarget
        {
            get { return _deviceSettingsCloneTarget; }
            set
            {
                if (_deviceSettingsCloneTarget != value)
                {
                    _deviceSettingsCloneTarget = value;
                    RaisePropertyChanged(() => DeviceSettingsCloneTarget);
                    UpdateManagerItems(false);
                }
            }
        }

        private DeviceSettingsDetailsViewModel _selectedStandardSettingsDetails;
        public DeviceSettingsDetailsViewModel SelectedStandardSettingsDetails
        {
            get { return _selectedStandardSettingsDetails; }
            set
            {
                // There is no equality check here, so reassigning the same item still notifies;
                // the name setter it calls ignores an unchanged name.
                _selectedStandardSettingsDetails = value;
                RaisePropertyChanged(() => SelectedStandardSettingsDetails);
                if (_selectedStandardSettingsDetails != null)
                {
                    StandardDeviceSettingsName = _selectedStandardSettingsDetails.DisplayName;
                }
                else
                {
                    StandardDeviceSettingsName = "";
                }
            }
        }

        private ReadOnlyCollection<DeviceSettingsDetailsViewModel> _standardDeviceSettingsDetailsViewModels;
        public ReadOnlyCollection<DeviceSettingsDetailsViewModel> StandardDeviceSettingsDetailsViewModels
        {
            get { return _standardDeviceSettingsDetailsViewModels; }
            set
            {
                _standardDeviceSettingsDetailsViewModels = value;
                RaisePropertyChanged(() => StandardDeviceSettingsDetailsViewModels);
            }
        }
        #endregion

        #region Sections


        private ReadOnlyCollection<DeviceSettingsSectionViewModel> _sections;
        public ReadOnlyCollection<DeviceSettingsSectionViewModel> Sections
        {
            get { return _sections; }
            set
            {
                _sections = value;
                RaisePropertyChanged(() => Sections);
            }
        }

        #endregion

        #endregion

        #region Commands

        #region ClickCopyToClipboardCommand

        private ICommand _getClipboardRelayCommand;
        public ICommand ClickCopyToClipboardCommand
        {
            get { return _getClipboardRelayCommand ?? (_getClipboardRelayCommand = new RelayCommand(CopyToClipboard)); }
        }
        #endregion

        #region ClickCloneCommand

        private ICommand _getCloneRelayCommand;
        public ICommand ClickCloneCommand
        {
            get { return _getCloneRelayCommand ?? (_getCloneRelayCommand = new RelayCommand(Clone)); }
        }

        #endregion

        #region ClickDeleteCommand

        private ICommand _getDeleteRelayCommand;
        public ICommand ClickDeleteCommand
        {
            get { return _getDeleteRelayCommand ?? (_getDeleteRelayCommand = new RelayCommand(Delete)); }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// fullUpdate is true after Clone or Delete has changed the stored settings, and false
        /// after a name or selection edit.
        /// </summary>
        protected abstract void UpdateManagerItems(bool fullUpdate);

        /// <summary>
        /// Rebuilds Sections from the settings the factory returns for the current name, with one
        /// section view model per entry of FullPropertyList. A missing factory or missing settings
        /// gives an empty list, and an empty name leaves Sections untouched.
        /// </summary>
        private void UpdateSections()
        {
            if (!string.IsNullOrEmpty(DeviceSettingsName))
            {
                var sectionsList = new List<DeviceSettingsSectionViewModel>();

                var deviceSettings = _createSettingsFactory?.GetSettings(DeviceSettingsName, _serialNo, _actuatorTypeID);

                if (deviceSettings != null)
                {
                    sectionsList = deviceSettings.FullPropertyList().AsEnumerable().Select(item => new DeviceSettingsSectionViewModel(item, _settingsLoadOption)).ToList();
                }

                Sections = new ReadOnlyCollection<DeviceSettingsSectionViewModel>(sectionsList);
            }
        }
        /// <summary>
        /// Fetches settings for the current name and hands them to the static overload. When the
        /// factory returns null the static method does nothing, so the not-found message appears
        /// only when there is no factory.
        /// </summary>
        public void CopyToClipboard()
        {
            if (_createSettingsFactory != null)
            {
                CopyToClipboard(_createSettingsFactory.GetSettings(DeviceSettingsName, _serialNo, _actuatorTypeID), DeviceSettingsName, _settingsLoadOption);
            }            
            else
            {
                System.Windows.MessageBox.Show(DeviceSettingsName + " settings not found");
            }
        }

        /// <summary>
        /// Formats settings as plain text: the settings name and a blank line, then for each
        /// section its title, a blank line, one "Title = Value" line per detail, and a closing
        /// blank line. For example, a section titled Velocity with one detail MaxVel of 2.0 yields
        /// "Velocity", a blank line, "MaxVel = 2.0" and another blank line. The result replaces the
        /// clipboard text and is confirmed with a message box.
        /// </summary>
        public static void CopyToClipboard(DeviceSettings deviceSettings, string deviceSettingsName, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                var Sections = deviceSettings.FullPropertyList().AsEnumerable().Select(item => new DeviceSettingsSectionViewModel(item, settingsLoadOption)).ToList();

                StringBuilder dataSB = new StringBuilder();

                dataSB.AppendLine(deviceSettingsName);
                dataSB.AppendLine();

                foreach (var section in Sections)
                {
                    dataSB.AppendLine(section.Title);
                    dataSB.AppendLine();
                    foreach (var item in section.Details)
                    {
                        dataSB.Append(item.Title + " = ");
                        dataSB.AppendLine(item.Value);
                    }
                    dataSB.AppendLine();
                }

                Clipboard.SetText(dataSB.ToString(), TextDataFormat.Text);
                System.Windows.MessageBox.Show(deviceSettingsName + " settings added to clipboard");
            }
        }

        /// <summary>
        /// Creates custom settings named DeviceSettingsCloneTarget from StandardDeviceSettingsName
        /// for this serial number and type. On success the new name becomes the current one, which
        /// loads its description and sections. The full refresh runs whether or not creation
        /// succeeded.
        /// </summary>
        public void Clone()
        {
            if (DeviceSettingsManager.Instance.CreateCustomSettings(StandardDeviceSettingsName, DeviceSettingsCloneTarget, _serialNo, _actuatorTypeID))
            {
                DeviceSettingsName = DeviceSettingsCloneTarget;
            }
            UpdateManagerItems(true);
        }

        /// <summary>
        /// Deletes the custom settings named by CustomDeviceSettingsName without checking the
        /// result, then asks the derived class for a full refresh.
        /// </summary>
        public void Delete()
        {
            DeviceSettingsManager.Instance.DeleteCustomSettings(CustomDeviceSettingsName);
            UpdateManagerItems(true);
        }

        private bool _canClone;
        /// <summary>
        /// Only stored and notified here; nothing in this class sets it or CanDelete.
        /// </summary>
        public bool CanClone
        {
            get { return _canClone; }
            set
            {
                _canClone = value;
                RaisePropertyChanged(() => CanClone);
            }
        }

        private bool _canDelete;
        public bool CanDelete
        {
            get { return _canDelete; }
            set
            {
                _canDelete = value;
                RaisePropertyChanged(() => CanDelete);
            }
        }

        private string _selectActuatorText;
        #endregion
    }
}
