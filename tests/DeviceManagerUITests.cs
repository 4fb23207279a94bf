/*
 * Tests the settings selection, listing and startup-settings view models against two small XML
 * files that each test instance writes to a fresh temp folder. The defaults file has three entries
 * for type 83, and the custom file has one entry based on Z806. The constructor reads the internal
 * manager's current folder, switches both managers to the new folder, and Dispose switches them
 * back. Each switch resets the internal manager and clears the public manager's cached instance,
 * so the next use rereads the files. Small fake classes record what was saved, closed, pushed or
 * loaded in plain fields, which the asserts then compare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using Xunit;
using UseOption = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType;

namespace MotionControl.Tests
{
    /// <summary>
    /// Settings selection and save of DeviceManagerUI, over settings files of device type 83. The
    /// settings managers are process-wide singletons, so each test points them at its own folder
    /// and hands the previous folder back afterwards.
    /// </summary>
    [Collection("NativeDevices")]
    public class DeviceManagerUITests : IDisposable
    {
        /// <summary>
        /// Matches the ID attribute in both XML files, so listing by this ID finds exactly the
        /// entries written here. The fake configuration also reports it as its device type.
        /// </summary>
        private const uint TypeID = 83;
        /// <summary>
        /// Read from the internal manager's private static field before the switch, and written
        /// back in Dispose.
        /// </summary>
        private readonly string _previousFolder;

        public DeviceManagerUITests()
        {
            // The "N" format gives the GUID as 32 hex digits without dashes, so every instance
            // gets a folder name of its own.
            string folder = Path.Combine(Path.GetTempPath(), "DeviceManagerUITests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Z806 carries stage IDs 2 and 5 and MTS25 carries 7, while AAA has neither a revision
            // nor stage IDs. The filter test's expected lists depend on these attributes.
            File.WriteAllText(Path.Combine(folder, "ThorlabsDefaultSettings.xml"),
                "<DeviceList><Devices><DeviceType Name='DC Servo' ID='83'><DeviceSettings>" +
                "<DeviceSettingsType Name='Z806' HardwareRevision='1' StageIDs='2,5' />" +
                "<DeviceSettingsType Name='MTS25' HardwareRevision='2' StageIDs='7' />" +
                "<DeviceSettingsType Name='AAA' /></DeviceSettings></DeviceType></Devices></DeviceList>");
            // One custom entry, "Z806 Mine", based on Z806. Tests expect it under the Custom
            // filter, after Z806 when listing by stage ID 5, and as the single custom item in the
            // settings dialog.
            File.WriteAllText(Path.Combine(folder, "ThorlabsCustomSettings.xml"),
                "<SettingsCollection><Devices><DeviceType Name='DC Servo' ID='83'><DeviceSettings>" +
                "<DeviceSettingsType Name='Z806 Mine' BasedOn='Z806' /></DeviceSettings></DeviceType></Devices>" +
                "<DeviceSettingsList /></SettingsCollection>");
            // GetField returns null if no static non-public field has this name, and the GetValue
            // call would then throw NullReferenceException. This read must come before UseFolder
            // overwrites the field.
            _previousFolder = (string)typeof(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager)
                .GetField("_settingsFolder", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            UseFolder(folder);
        }

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so every test ends
        /// by restoring the folder it started with.
        /// </summary>
        public void Dispose() => UseFolder(_previousFolder);

        /// <summary>
        /// Order matters: set the folder, reset the internal manager's state, then null the public
        /// singleton field so the next access constructs a new one over the new folder.
        /// </summary>
        private static void UseFolder(string folder)
        {
            DeviceSettingsManager.SetSettingsFolder(folder);
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Reset();
            typeof(DeviceSettingsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// A configuration whose Name field backs DeviceSettingsName and whose saves only append
        /// "configuration &lt;Name&gt;" or "settings &lt;name&gt;" to Saved.
        /// WorkingSettingsLoadOption simply mirrors LoadSettingsOption.
        /// </summary>
        private class TestConfiguration : DeviceConfiguration
        {
            public string Name;
            public readonly List<string> Saved = new List<string>();

            public override string DeviceSettingsName { get => Name; set => Name = value; }
            public override string SerialNo => "83000001";
            public override uint DeviceTypeID => TypeID;
            public override UseOption LoadSettingsOption { get; set; }
            public override UseOption WorkingSettingsLoadOption => LoadSettingsOption;
            public override void SaveConfiguration(bool persist) => Saved.Add("configuration " + Name);
            public override void SaveDeviceSettings(string deviceSettingsName, bool saveAsBaseSettings) => Saved.Add("settings " + deviceSettingsName);
        }

        /// <summary>
        /// Serves as both the close factory and the settings dialog factory. Closed becomes "ok" or
        /// "cancel", and ShowDeviceSettings ignores all its arguments and returns Chosen, which is
        /// null unless a test sets it.
        /// </summary>
        private class Dialog : IDialogCloseFactory, IDeviceSettingsFactory
        {
            public string Closed;
            public string Chosen;
            public void CloseDialog() => Closed = "ok";
            public void CancelDialog() => Closed = "cancel";
            public string ShowDeviceSettings(string deviceSettingsName, string originalActuatorName, string baseSettingsID, string serialNo, uint actuatorType, UseOption settingsLoadOption, DeviceSettingsFactory createSettingsFactory) => Chosen;
        }

        /// <summary>
        /// Fixed flags describe valid default settings that are neither uploaded nor custom.
        /// </summary>
        private class Settings : IDeviceSettingsBase
        {
            public bool IsUploadedSettings => false;
            public bool IsDefaultSettings => true;
            public bool IsCustomSettings => false;
            public bool IsValidSettings => true;
            public int InternalVersion { get; set; }
        }

        /// <summary>
        /// Passes true to the base constructor and calls Initialize at once. PutSettings records
        /// the ActuatorName current at the time of the call, GetSettings keeps the load option it
        /// was given, and every GetActiveSettings call returns the same Settings object.
        /// </summary>
        private class StartupSettingsViewModel : SettingsCollectionViewModel
        {
            public readonly List<string> Pushed = new List<string>();
            public UseOption Loaded;
            private readonly Settings _settings = new Settings();

            public StartupSettingsViewModel(DeviceConfiguration configuration) : base(configuration, true)
            {
                // The load-option test expects Loaded to be set straight after construction, so
                // this call is where the base class reaches GetSettings.
                Initialize();
            }

            public override object DataContext => this;
            protected override void EnableRestrictedSettings(bool enable) { }
            protected override DeviceSettingsFactory GetDeviceSettingsFactory() => null;
            protected override void PutSettings(IDeviceSettingsBase deviceSettings) => Pushed.Add(ActuatorName);
            protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, UseOption settingsLoadOption) => Loaded = settingsLoadOption;
            protected override IDeviceSettingsBase GetActiveSettings() => _settings;
        }

        /// <summary>
        /// Expects defaults and customs in one alphabetical list, with the configured name selected
        /// at first. Choosing index 3 ("Z806 Mine") shows a description built from its BasedOn
        /// value. OK then writes that name to the configuration, saves the configuration once and
        /// closes with "ok".
        /// </summary>
        [Fact]
        public void SelectDeviceSettings_OK_SavesChosenNameToConfiguration()
        {
            var configuration = new TestConfiguration { Name = "MTS25" };
            var dialog = new Dialog();
            var vm = new SelectDeviceSettingsViewModel(configuration, "KDC101", "83000001") { DialogCloseFactory = dialog };

            Assert.Equal(new[] { "AAA", "MTS25", "Z806", "Z806 Mine" }, vm.DeviceSettingsDetailsCollection.Select(item => item.DisplayName));
            Assert.Equal("MTS25", vm.SelectedDeviceSettingsDetails.DisplayName);

            vm.SelectedDeviceSettingsDetails = vm.DeviceSettingsDetailsCollection[3];
            Assert.Equal("Custom Settings based on Z806", vm.Description);
            vm.ClickOKCommand.Execute(null);

            Assert.Equal("Z806 Mine", configuration.Name);
            Assert.Equal(new[] { "configuration Z806 Mine" }, configuration.Saved);
            Assert.Equal("ok", dialog.Closed);
        }

        [Fact]
        public void SelectDeviceSettings_UnlistedName_IsNeitherSelectedNorSaved()
        {
            // "Gone" is in neither file, so the test expects no match and the first listed name,
            // AAA, as the fallback.
            var configuration = new TestConfiguration { Name = "Gone" };
            var vm = new SelectDeviceSettingsViewModel(configuration, "KDC101", "83000001");
            Assert.Equal("AAA", vm.DeviceSettingsName);

            // Unknown names return false and change nothing. An exact match returns true and saves
            // the configuration under the matched name at once, without any OK step.
            Assert.False(vm.AutoSelectExactName("Z999"));
            Assert.True(vm.AutoSelectExactName("Z806"));
            Assert.Equal(new[] { "configuration Z806" }, configuration.Saved);

            // Passing "Z806" as the extra first argument narrows the list to that entry and the
            // custom settings based on it.
            var basedOn = new SelectDeviceSettingsViewModel(configuration, "Z806", "KDC101", "83000001");
            Assert.Equal(new[] { "Z806", "Z806 Mine" }, basedOn.DeviceSettingsDetailsCollection.Select(item => item.DisplayName));
        }

        [Fact]
        public void DeviceSettingsDetailsCollection_Filters()
        {
            // Joins actuator names with commas, so an empty result compares equal to "".
            string Names(List<DeviceSettingsDetails> list) => string.Join(",", list.Select(item => item.ActuatorName));

            Assert.Equal("Z806 Mine", Names(DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(TypeID, DeviceSettingsManagerExt.CustomFilterOptions.Custom)));
            Assert.Equal("AAA,MTS25,Z806", Names(DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(TypeID, DeviceSettingsManagerExt.CustomFilterOptions.Default)));
            // The Ignore option yields an empty list for this type.
            Assert.Equal("", Names(DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(TypeID, DeviceSettingsManagerExt.CustomFilterOptions.Ignore)));
            // Stage ID 5 appears only on Z806, and the custom entry based on Z806 comes along with
            // it.
            Assert.Equal("Z806,Z806 Mine", Names(DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(TypeID, null, 5)));
            Assert.Equal("AAA,MTS25,Z806,Z806 Mine", Names(DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(TypeID, null, 1)));
            Assert.Equal("AAA,Z806,Z806 Mine", Names(DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(TypeID, null, "", 1)));
            // With false as the last argument, the expected order of the same three defaults is
            // reversed.
            Assert.Equal("Z806,MTS25,AAA", Names(DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(TypeID, DeviceSettingsManagerExt.CustomFilterOptions.Default, null, null, false)));
            // A known settings name maps to itself, and an unknown one gives null.
            Assert.Equal("Z806", DeviceSettingsManagerExt.SettingsIDFromDeviceID(TypeID, "Z806"));
            Assert.Null(DeviceSettingsManagerExt.SettingsIDFromDeviceID(TypeID, "Z999"));
        }

        /// <summary>
        /// Opened on Z806 with file settings, the dialog lists only the three defaults as standard
        /// items. It proposes "Z806 (Custom)" as an unused clone name. Typing the existing "Z806
        /// Mine" disables cloning, and selecting the only custom item (Single throws unless there
        /// is exactly one) enables delete.
        /// </summary>
        [Fact]
        public void DeviceSettingsDialog_ListsSettings_AndProposesFreeCloneName()
        {
            var vm = new DeviceSettingsViewModel("Z806", "Z806", null, "83000001", TypeID, UseOption.UseFileSettings, null);

            Assert.Equal("Z806", vm.SelectedDeviceSettingsDetails.DisplayName);
            Assert.Equal("Default Settings for Z806", vm.Description);
            Assert.Equal(new[] { "AAA", "MTS25", "Z806" }, vm.StandardDeviceSettingsDetailsViewModels.Select(item => item.DisplayName));
            Assert.Equal("Z806 (Custom)", vm.DeviceSettingsCloneTarget);
            Assert.True(vm.CanClone);

            vm.DeviceSettingsCloneTarget = "Z806 Mine";
            Assert.False(vm.CanClone);
            vm.SelectedCustomDeviceSettingsDetails = vm.CustomDeviceSettingsDetailsViewModels.Single();
            Assert.True(vm.CanDelete);
        }

        /// <summary>
        /// OK and Save go on through SettingsCollectionViewModel.Save(bool, bool), which names
        /// MessageBox and so cannot be compiled under Mono; only the steps before it run here.
        /// </summary>
        [Fact]
        public void StartupSettings_OtherSettingsChosen_AreReadyToSave()
        {
            // CanSave starts false because nothing has been edited yet.
            var configuration = new TestConfiguration { Name = "Z806", LoadSettingsOption = UseOption.UseFileSettings };
            var dialog = new Dialog { Chosen = "MTS25" };
            var vm = new StartupSettingsViewModel(configuration) { DialogCloseFactory = dialog, DeviceSettingsFactory = dialog };
            Assert.Equal(UseOption.UseFileSettings, vm.SettingsLoadOption);
            Assert.False(vm.CanSave);

            // The command asks the dialog factory for a name. "MTS25" comes back, becomes
            // ActuatorName, and marks the device settings as edited, which turns on CanSave.
            vm.ClickDeviceSettingsCommand.Execute(null);
            Assert.Equal("MTS25", vm.ActuatorName);
            Assert.True(vm.DeviceSettingsEdited);
            Assert.True(vm.CanSave);

            // Neither "Custom" nor "Other" reaches the fake's save methods here, so Saved stays
            // empty and CanSave stays true.
            vm.ClickSaveCommand.Execute("Custom");
            vm.ClickSaveCommand.Execute("Other");
            Assert.Empty(configuration.Saved);
            Assert.True(vm.CanSave);
        }

        [Fact]
        public void StartupSettings_PagesLoadWithTheConfiguredOption()
        {
            var vm = new StartupSettingsViewModel(new TestConfiguration { Name = "Z806", LoadSettingsOption = UseOption.UseFileSettings });
            Assert.Equal(UseOption.UseFileSettings, vm.Loaded);
        }

        /// <summary>
        /// An edit on the first tab marks only the current settings and does not enable CanSave.
        /// Switching to tab 2 hides the current settings and pushes once, under "Z806". A second
        /// edit then marks the selected settings, and that does enable CanSave.
        /// </summary>
        [Fact]
        public void StartupSettings_EditsMarkTheShownTab()
        {
            var vm = new StartupSettingsViewModel(new TestConfiguration { Name = "Z806" });
            vm.MarkAsModified();
            Assert.True(vm.CurrentSettingsEdited);
            Assert.False(vm.CanSave);

            vm.SelectedTabIndex = 2;
            Assert.False(vm.ShowCurrentSettings);
            Assert.Equal(new[] { "Z806" }, vm.Pushed);
            Assert.Equal("Default settings", vm.SettingsBasedOnTag);

            vm.MarkAsModified();
            Assert.True(vm.SelectedSettingsEdited);
            Assert.True(vm.CanSave);
        }

        /// <summary>
        /// A model with no device: both device properties return null and fetching info does
        /// nothing.
        /// </summary>
        private class NoDeviceModel : GenericDeviceModel
        {
            public override void FetchDeviceInfo() { }
            public override IGenericDeviceCLI BaseDevice => null;
            public override IGenericCoreDeviceCLI Controller => null;
        }

        [Fact]
        public void DeviceModel_NoDevice_WaitForSettingsReturnsFalse()
        {
            // Expected to return false at the limit of 100 instead of blocking.
            Assert.False(new NoDeviceModel().WaitForSettingsInitialized(100));
        }
    }
}
