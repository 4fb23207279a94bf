/*
 * Builds the laser diode settings pages, loads each page's settings view models from a device
 * settings object, and writes them back or resets them. Initialize must run first: it stores the
 * laser diode model, builds four pages, loads them with GetSettings, picks a selected page and
 * sets editability. GetSettings marks each page valid or invalid and fills its visible content;
 * PutSettings and Reset then act only on items that loaded as valid. The selected page is kept
 * among the valid pages whenever settings are loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// ViewModel for the Laser Diode controller configuration settings.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.Tools.WPF.ObservableObject" />
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class ConfigSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// The page settings
        /// </summary>
#pragma warning disable CA1002 // Do not expose generic lists

        private ObservableCollection<LaserDiodeSettingsPages> _pageSettings = new ObservableCollection<LaserDiodeSettingsPages>(new List<LaserDiodeSettingsPages>());

        /// <summary>
        /// The page currently shown; Initialize and GetSettings move it to the first valid page, or
        /// to null if no page is valid.
        /// </summary>
        private LaserDiodeSettingsPages _selectedPage;
#pragma warning restore CA1002 // Do not expose generic lists
        /// <summary>
        /// Passed into some of the page view models, so Initialize must set it before calling
        /// BuildPageStructure, or those view models receive null.
        /// </summary>
        private KCubeLaserDiodeModel _laserDiodeModel;

        #region Methods

        /// <summary>
        /// Build page list.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns>List&lt;LaserDiodeSettingsPages&gt;.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public List<LaserDiodeSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // A new list and new view model instances are made on every call; the list is only
            // returned, and _pageSettings stays unchanged until the caller assigns it.
            var newPages = new List<LaserDiodeSettingsPages>();

            // The last constructor argument is OnlyCurrent; false means this page is valid
            // whenever all of its items load.
            var controlPage = new LaserDiodeSettingsPages("Control", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>>
                {
                    new LaserPolaritySettingsViewModel(owner),
                    new PowerCalibFactorSettingsViewModel(owner,_laserDiodeModel),
                    new ControlSettingsViewModel(owner)                
                }, false);
            newPages.Add(controlPage);
            // OnlyCurrent is true, so GetSettings marks this page valid only when current settings
            // were requested.
            var maxCurrent = new LaserDiodeSettingsPages("Max Current", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>>
                {
                    new MaxCurrentViewModel(owner,_laserDiodeModel),
                }, true);
            newPages.Add(maxCurrent);
            var photoDiodePage = new LaserDiodeSettingsPages("Photodiode", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>>
                {
                    new PhotoDiodeViewModel(owner,_laserDiodeModel),
                }, true);
            newPages.Add(photoDiodePage);
            // The same trigger view model type is built twice, with the arguments 1 and 2.
            var advancedSettingsPage = new LaserDiodeSettingsPages("Advanced", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>>
                {
                    new TriggerIOSettingsViewModel(owner,1),
                    new TriggerIOSettingsViewModel(owner,2),
                    new InputSourceSettingsViewModel(owner),
                    new LaserRampUpSettingsViewModel(owner),
                    new MMISettingsViewModel(owner)
                }, false);
            newPages.Add(advancedSettingsPage);

            return newPages;
        }

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public void Initialize(IEditableSource owner, ILaserDiodeDeviceSettings deviceSettings, KCubeLaserDiodeModel laserDiodeModel, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // This must come before BuildPageStructure, which hands the model to the page view
            // models.
            _laserDiodeModel = laserDiodeModel;
            var items = BuildPageStructure(owner);
            // Setting the property raises change notification; GetSettings and SetEditable loop
            // over this collection, so it has to be filled before they run.
            PageSettings = new ObservableCollection<LaserDiodeSettingsPages>(items);
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            // Picks the first valid page again after loading; the result is null when every page
            // is invalid.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            // Editability comes from AccessLevels.EnableRestrictedSettings, not from a caller
            // argument.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }


        /// <summary>
        /// Sets the editable.
        /// </summary>
        /// <param name="canEdit">if set to <c>true</c> [can edit].</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public void SetEditable(bool canEdit)
        {
            // Applied to every page, invalid pages included.
            foreach (var newPage in _pageSettings)
            {
                newPage.SetEditable(canEdit);
            }
        }
        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="currentSettings">if set to <c>true</c> [current settings].</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public void GetSettings(ILaserDiodeDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {

            // With null settings the user sees a message box and the pages keep their previous
            // state; no exception is thrown.
            if (deviceSettings != null)
            {
                foreach (var newPage in _pageSettings)
                {
                    foreach (var item in newPage.AllPageContent)
                    {
                        // Set before the item's GetSettings call, so the item already has the flag
                        // while it loads.
                        item.CurrentSettings = currentSettings;
                        item.GetSettings(deviceSettings, settingsLoadOption);
                    }
                    if (newPage.OnlyCurrent)
                    {
                        // Example: if the Max Current page loads with currentSettings false, it is
                        // invalid even though its item loaded; the Control page is valid once all
                        // three of its items are valid.
                        newPage.IsValid = currentSettings && newPage.AllPageContent.All(item => item.IsValid);
                    }
                    else
                    {
                        newPage.IsValid = newPage.AllPageContent.All(item => item.IsValid);
                    }
                    // Only items with DisplaySetting go into the visible PageContent;
                    // AllPageContent still holds every item for later loads, puts and resets.
                    newPage.PageContent = new ObservableCollection<SettingsBaseViewModel<ILaserDiodeDeviceSettings>>(newPage.AllPageContent.Where(page => page.DisplaySetting));
                }
                // A selection that is still valid is kept; otherwise the first valid page is
                // chosen, or null if there is none.
                if (SelectedPage == null || !SelectedPage.IsValid)
                {
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }

        /// <summary>
        /// Puts the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // The version is raised once per call, before any item writes.
                deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;
                foreach (var page in _pageSettings)
                {
                    foreach (var item in page.AllPageContent)
                    {
                        // Items that did not load are skipped, so their sections of deviceSettings
                        // are left as they were.
                        if (item.IsValid)
                        {
                            item.PutSettings(deviceSettings);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }

        /// <summary>
        /// Reset the current page settings to default values.
        /// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public void Reset()
        {
            foreach (var page in _pageSettings)
            {
                foreach (var item in page.AllPageContent)
                {
                    // Only items that loaded as valid are reset to defaults.
                    if (item.IsValid)
                    {
                        item.Reset();
                    }
                }
            }
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the <see cref="SettingsPages{ILaserDiodeDeviceSettings}"/> with the specified index.
        /// </summary>
        /// <value>The <see cref="SettingsPages{ILaserDiodeDeviceSettings}"/>.</value>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public SettingsPages<ILaserDiodeDeviceSettings> this[int index]
        {
            get
            {
                // An index out of range gives null rather than an exception; with four pages, both
                // -1 and 4 return null.
                if (index < 0 || index >= _pageSettings.Count)
                {
                    return null;
                }
                return _pageSettings[index];
            }
        }

        /// <summary>  The page settings. </summary>
        /// <value> The page settings. </value>
        public ObservableCollection<LaserDiodeSettingsPages> PageSettings
        {
            get { return _pageSettings; }
			[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
            [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
			set
            {
                // Replacing the collection does not reload or re-apply editability; Initialize
                // calls GetSettings and SetEditable afterwards for that.
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        /// <summary>  The selected page. </summary>
        /// <value> The selected page. </value>
        public LaserDiodeSettingsPages SelectedPage
        {
            get { return _selectedPage; }
			[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
            [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
            set
            {
                // Change notification is raised on every assignment, even when the value is the
                // same.
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }
        #endregion
    }
}
