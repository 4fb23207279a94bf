namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using DeviceManagerCLI;
    using Models;

    /// <summary>
    /// Class for the device settings view model.
    /// </summary>
    public class DeviceSettingsViewModel : DeviceSettingsBaseViewModel
    {
        /// <summary>
        /// Guards against re-entry, since setting the selected-item properties below can call back
        /// into this method.
        /// </summary>
        private Boolean _bUpdateManagerItemsFlag;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSettingsViewModel" /> class.
        /// </summary>
        /// <param name="deviceSettingsName">The device (the settings will be based on) name.</param>
        /// <param name="originalDeviceSettingsName">The original device (the settings will be based on) name, to handle a preselection of e.g. "New" in comparison to a previous used device (settings) name.</param>
		/// <param name="baseSettingsID">The base settings identifier of <c>originalDeviceSettingsName</c> (if exist); the base settings identifier is the device ID of its base settings.</param>
        /// <param name="serialNo">The device serial number.</param>
        /// <param name="deviceTypeID">The device type identifier.</param>
        /// <param name="settingsLoadOption">Determines about which settings are loaded and displayed (standard/custom).</param>
        /// <param name="createSettingsFactory">The function which creates setting sections callable for e.g. virtual devices (the function may not been used and is in this case ignored).</param>
		public DeviceSettingsViewModel(String deviceSettingsName, String originalDeviceSettingsName, String baseSettingsID, String serialNo, UInt32 deviceTypeID, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption, DeviceSettingsFactory createSettingsFactory)
            : base(deviceSettingsName, originalDeviceSettingsName, baseSettingsID, serialNo, deviceTypeID, false, settingsLoadOption, createSettingsFactory)
        { 
            // A full update on construction fills every list and selection before the view binds.
            UpdateManagerItems(true);
        }

        /// <summary>
        /// Updates the manager items.
        /// </summary>
        /// <param name="fullUpdate">Determines whether a full update should be performed.</param>
        protected override sealed void UpdateManagerItems(Boolean fullUpdate)
        {
            if (_bUpdateManagerItemsFlag)
            {
                // A nested call while an update is already running is dropped rather than queued.
                return;
            }

			_bUpdateManagerItemsFlag = true;

            if (fullUpdate)
            {
                // update device settings IDs which may determined by device settings
                _deviceSettingsDetails = String.IsNullOrEmpty(_baseSettingsID) ? DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_actuatorTypeID, DeviceSettingsManagerExt.CustomFilterOptions.All) : DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_actuatorTypeID, null, _baseSettingsID);
                DeviceSettingsDetailsViewModels = new ReadOnlyCollection<DeviceSettingsDetailsViewModel>(_deviceSettingsDetails.Select((item) => new DeviceSettingsDetailsViewModel(item)).ToList());

                // Selection falls back in order: the current name, then the original name, then
                // the first entry, and stays null if the list is empty.
                SelectedDeviceSettingsDetails = DeviceSettingsDetailsViewModels.FirstOrDefault((item) => item.DisplayName == DeviceSettingsName) ?? DeviceSettingsDetailsViewModels.FirstOrDefault((item) => item.DisplayName == OriginalDeviceSettingsName) ?? DeviceSettingsDetailsViewModels.FirstOrDefault();

                // The clone target is cleared so a stale name cannot enable cloning after the
                // lists change.
                DeviceSettingsCloneTarget = "";

                _standardDeviceSettingsDetails = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_actuatorTypeID, DeviceSettingsManagerExt.CustomFilterOptions.Default);
                StandardDeviceSettingsDetailsViewModels = new ReadOnlyCollection<DeviceSettingsDetailsViewModel>(_standardDeviceSettingsDetails.Select((item) => new DeviceSettingsDetailsViewModel(item)).ToList());

                // select the standard settings item as defined by the 'DeviceSettingsName'; if no item matching 'DeviceSettingsName',
                // try to select the item the 'DeviceSettingsName' is based on; otherwise select the first item as default
                String basedOn = DeviceSettingsManager.Instance.DeviceSettingsBasedOn(DeviceSettingsName);

                // If neither the current name nor the one it is based on is a standard entry, the
                // first standard entry is chosen.
                SelectedStandardSettingsDetails = StandardDeviceSettingsDetailsViewModels.FirstOrDefault((item) => item.DisplayName == DeviceSettingsName) ?? StandardDeviceSettingsDetailsViewModels.FirstOrDefault((item) => item.DisplayName == basedOn) ?? StandardDeviceSettingsDetailsViewModels.FirstOrDefault();

                // update custom settings selection
                _customDeviceSettingsDetails = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_actuatorTypeID, DeviceSettingsManagerExt.CustomFilterOptions.Custom);
                CustomDeviceSettingsDetailsViewModels = new ReadOnlyCollection<DeviceSettingsDetailsViewModel>(_customDeviceSettingsDetails.Select((item) => new DeviceSettingsDetailsViewModel(item)).ToList());

                // The first custom entry is picked by default, or null when there are none.
                SelectedCustomDeviceSettingsDetails = CustomDeviceSettingsDetailsViewModels.FirstOrDefault();
            }

            // Cloning needs a standard source and a target name that no existing custom entry
            // already uses.
            CanClone = !String.IsNullOrEmpty(StandardDeviceSettingsName) && !String.IsNullOrEmpty(DeviceSettingsCloneTarget) && CustomDeviceSettingsDetailsViewModels.All((item) => item.DisplayName != DeviceSettingsCloneTarget);

            // The custom settings that were originally in use can never be deleted.
            CanDelete = !String.IsNullOrEmpty(CustomDeviceSettingsName) && CustomDeviceSettingsName != OriginalDeviceSettingsName;

            // Cleared at the end so later changes can trigger updates again.
            _bUpdateManagerItemsFlag = false;
        }
    }
}
