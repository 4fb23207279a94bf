/*
 * Exercises GenericMotorUI's motor model, settings pages and actuator picker over a T-Cube DC
 * servo whose stages come from the shipped default settings file. The constructor reads two
 * private static settings folders by reflection so Dispose can put them back. It points device
 * settings at the shipped folder and device configuration at a new temp folder, writes a
 * two-serial devices file, builds the list and registers TCubeDCServo. UseFolder also resets the
 * internal settings manager and clears the public manager's cached instance. Small local classes
 * stand in for the part's model, the dialog owner and a set of settings pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using Xunit;
using UseOption = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType;

namespace MotionControl.Tests
{
    /// <summary>
    /// The motor model, settings sections and actuator choice of GenericMotorUI over a stand-in
    /// T-Cube DC servo whose stages come from the shipped default settings file.
    /// </summary>
    [Collection("NativeDevices")]
    public class GenericMotorUITests : IDisposable
    {
        private const string Serial = "83000201";
        private const string UnitsSerial = "83000202";
        /// <summary>
        /// Both folders are captured before any change, so Dispose can restore what the rest of the
        /// run expects.
        /// </summary>
        private readonly string _previousFolder;
        private readonly string _previousConfigurationFolder;

        public GenericMotorUITests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "GenericMotorUITests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The private static _settingsFolder field is read by reflection; if that field is
            // renamed, GetField returns null and this line throws.
            _previousFolder = (string)typeof(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager)
                .GetField("_settingsFolder", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            _previousConfigurationFolder = (string)typeof(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceConfigurationManager)
                .GetField("_settingsFolder", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            UseFolder(ShippedSettings.Folder);
            // Configurations go to a fresh folder for each test, so configurations written here do
            // not carry over into other tests.
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceConfigurationManager.SetSettingsFolder(folder);

            string devices = Path.Combine(folder, "devices.txt");
            File.WriteAllLines(devices, new[] { Serial + " 1 motor", UnitsSerial + " 1 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", devices);
            DeviceManagerCLI.BuildDeviceList();
            TCubeDCServo.RegisterDevice();
        }

        public void Dispose()
        {
            UseFolder(_previousFolder);
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceConfigurationManager.SetSettingsFolder(_previousConfigurationFolder);
        }

        /// <summary>
        /// Sets the folder first, then calls Reset, then nulls _instance; clearing _instance drops
        /// the manager object already created over the previous folder.
        /// </summary>
        private static void UseFolder(string folder)
        {
            DeviceSettingsManager.SetSettingsFolder(folder);
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Reset();
            typeof(DeviceSettingsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>The model a DC servo part builds over its device.</summary>
        private class ServoModel : GenericAdvancedMotorModel
        {
            private readonly TCubeDCServo _servo;

            public ServoModel(TCubeDCServo servo)
            {
                _servo = servo;
            }

            /// <summary>
            /// Device and Controller both return the same servo.
            /// </summary>
            public override IGenericAdvancedMotor Device => _servo;

            public override IGenericCoreDeviceCLI Controller => _servo;

            /// <summary>
            /// FetchDeviceInfo does nothing, so the model runs without loading device info.
            /// </summary>
            public override void FetchDeviceInfo()
            {
            }
        }

        /// <summary>
        /// Counts MarkAsModified calls so a test can tell whether a settings section reported an
        /// edit; every other member does nothing.
        /// </summary>
        private class Owner : IEditableSource, IDialogCloseFactory
        {
            public int Modified;
            public void MarkAsModified() => Modified++;
            public void SetBusyState(SettingsBaseViewModel vm, bool state) { }
            public void CloseDialog() { }
            public void CancelDialog() { }
        }

        /// <summary>
        /// Builds two pages, one with jog and velocity sections and one with hardware triggering,
        /// to check validity per page and which page is selected first.
        /// </summary>
        private class MovesPage : ConfigSettingsBaseViewModel
        {
            public MovesPage(DeviceUnitConverter converter) : base(converter)
            {
            }

            public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
            {
                return new List<MotorSettingsPages>
                {
                    new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        new JogSettingsViewModel(UnitsManager, UnitConverter, owner),
                        new VelocitySettingsViewModel(UnitsManager, owner)
                    }),
                    new MotorSettingsPages("Triggering", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        new HardwareTriggeringSettingsViewModel(UnitsManager, owner)
                    })
                };
            }
        }

        private static TCubeDCServo Connect(string serial = Serial)
        {
            var servo = (TCubeDCServo)DeviceFactory.CreateDevice(serial);
            servo.Connect(serial);
            return servo;
        }

        /// <summary>
        /// Runs a command that takes a completion callback and fails if the callback has not fired
        /// within one second.
        /// </summary>
        private static void Wait(Action<Action<ulong>> command)
        {
            using (var done = new ManualResetEventSlim())
            {
                command(id => done.Set());
                Assert.True(done.Wait(1000));
            }
        }

        [Fact]
        public void MotorModel_HomesMovesJogsAndReportsStatus()
        {
            using (TCubeDCServo servo = Connect())
            {
                var model = new ServoModel(servo);
                Wait(callback => model.Home(callback));
                Assert.True(model.Status.IsHomed);
                // Worked case: home gives 0, a move to 2 gives 2, then a forward jog with step 0.5
                // ends at 2.5.
                Assert.Equal(0m, model.CurrentPosition());

                model.MoveTo(2m, 1000);
                Assert.Equal(2m, model.CurrentPosition());

                var jog = model.GetJogParams();
                jog.StepSize = 0.5m;
                model.SetJogParams(jog);
                Wait(callback => model.MoveJog(MotorDirection.Forward, callback));
                Assert.Equal(2.5m, model.CurrentPosition());

                var status = new DCMotorStatusViewModel();
                // UpdateStatus returns true for this status, after which the status view model
                // reports homed and not in motion.
                Assert.True(status.UpdateStatus(model.Status));
                Assert.True(status.IsHomed);
                Assert.False(status.IsInMotion);
            }
        }

        [Fact]
        public void SettingsSections_ReadDeviceSettings_AndWriteChangeBack()
        {
            using (TCubeDCServo servo = Connect())
            {
                var model = new ServoModel(servo);
                model.LoadMotorConfiguration(Serial, DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                IMotorDeviceSettings settings = model.MotorDeviceSettings;
                var owner = new Owner();
                var pages = new MovesPage(model.UnitConverter);
                pages.Initialize(owner, settings, true, UseOption.UseDeviceSettings);

                // The jog section is the first content of the first page, as BuildPageStructure
                // orders them.
                var jog = (JogSettingsViewModel)pages.PageSettings[0].AllPageContent[0];
                Assert.True(jog.IsValid);
                Assert.Equal(settings.Jog.JogStepSize, jog.StepSize.ValueMM);
                // The triggering page is invalid for this device's settings even though the jog
                // page loads fine.
                Assert.False(pages.PageSettings[1].IsValid);
                Assert.Same(pages.PageSettings[0], pages.SelectedPage);
                // Initializing the pages alone does not mark the owner modified.
                Assert.Equal(0, owner.Modified);

                // Setting the step to 0.75 marks the owner modified. PutSettings then copies the
                // pages into settings and SetSettings sends them to the device, where GetJogParams
                // reads 0.75 back.
                jog.StepSize.Value = 0.75m;
                pages.PutSettings(settings);
                model.SetSettings((DeviceSettings)settings, false);

                Assert.True(owner.Modified > 0);
                Assert.Equal(0.75m, model.GetJogParams().StepSize);
            }
        }

        [Fact]
        public void ActuatorSelection_AppliesChosenStageSettings()
        {
            using (TCubeDCServo servo = Connect())
            {
                var model = new ServoModel(servo);
                // This time the configuration is loaded with UseFileSettings instead of the device
                // settings used in the other tests.
                MotorConfiguration configuration = model.LoadMotorConfiguration(Serial, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
                // The picker lists the stages known for TDC001, with Z806 as the current choice.
                var select = new SelectDeviceActuatorViewModel(configuration, "TDC001", Serial, "Z806") { DialogCloseFactory = new Owner() };
                select.Initialize();
                Assert.Equal(new[] { "MTS25-Z8", "Z806" }, select.DeviceSettingsDetailsCollection.Select(item => item.DisplayName));
                Assert.Equal("Z806", select.SelectedDeviceSettingsDetails.DisplayName);

                // Picking the first entry, MTS25-Z8, clicking OK and then calling
                // UpdateCurrentConfiguration makes it the configuration's stage. Its settings then
                // give a maximum position of 25 and a jog step of 0.25.
                select.SelectedDeviceSettingsDetails = select.DeviceSettingsDetailsCollection[0];
                select.ClickOKCommand.Execute(null);
                configuration.UpdateCurrentConfiguration();
                model.SetSettings(DCMotorSettings.GetSettings(configuration), false);

                Assert.Equal("MTS25-Z8", configuration.DeviceSettingsName);
                Assert.Equal(25m, model.MotorDeviceSettings.Physical.MaxPosUnit);
                Assert.Equal(0.25m, model.GetJogParams().StepSize);
            }
        }

        [Fact]
        public void DisplayUnits_Change_RescalesTheOtherSections()
        {
            using (TCubeDCServo servo = Connect(UnitsSerial))
            {
                var model = new ServoModel(servo);
                model.LoadMotorConfiguration(UnitsSerial, DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                IMotorDeviceSettings settings = model.MotorDeviceSettings;
                var owner = new Owner();
                // Both sections share one SettingsUnitsManager, which is how a units change made
                // in one reaches the other.
                var manager = new SettingsUnitsManager(model.UnitConverter);
                var units = new DisplayUnitsSettingsViewModel(manager, owner);
                var jog = new JogSettingsViewModel(manager, model.UnitConverter, owner);
                units.GetSettings(settings, UseOption.UseDeviceSettings);
                jog.GetSettings(settings, UseOption.UseDeviceSettings);
                decimal stepMM = jog.StepSize.ValueMM;

                // Worked case: with a jog step of s mm, switching to um with factor 1000 shows
                // 1000·s in the jog section, keeps s in mm, and turns velocity units into um/s.
                units.RealUnits = "um";
                units.MMToRealFactor.Value = 1000m;
                units.PutSettings(settings);

                Assert.Equal(stepMM * 1000m, jog.StepSize.Value);
                Assert.Equal(stepMM, jog.StepSize.ValueMM);
                Assert.Equal("um/s", jog.MaxVelocity.Units);
            }
        }

        [Fact]
        public void DefaultSettingsFile_InstalledOnce_ThenOnlyForNewerVersion()
        {
            string folder = Path.Combine(Path.GetTempPath(), "GenericMotorUITests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The install target sits in a settings subfolder that does not exist yet.
            string source = Path.Combine(ShippedSettings.Folder, "ThorlabsDefaultSettings.xml"), installed = Path.Combine(folder, "settings", "installed.xml");

            // The first call installs the file and returns true, and the same version again
            // returns false. Version 1.3 is newer, so the file is replaced and then carries
            // Version="1.3".
            Assert.True(XmlSettingsFile.CheckAndUpdateFile(source, installed, new System.Version(1, 2)));
            Assert.False(XmlSettingsFile.CheckAndUpdateFile(source, installed, new System.Version(1, 2)));
            Assert.True(XmlSettingsFile.CheckAndUpdateFile(source, installed, new System.Version(1, 3)));
            Assert.Contains("Version=\"1.3\"", File.ReadAllText(installed));

            // The browser reads the shipped folder the constructor selected; Z806 is selected
            // first, and the second entry shows MaxPos 25.
            var browser = new Thorlabs.MotionControl.GenericMotorUI.ViewModels.XmlSettings.XmlSettingsCollectionViewModel();
            Assert.Equal("Z806", browser.SelectedSettings.Name);
            browser.SelectedSettings = browser.SelectedDevice.DeviceSettings[1];
            Assert.Contains("Physical.MaxPos = 25", browser.Properties);
        }
    }
}
