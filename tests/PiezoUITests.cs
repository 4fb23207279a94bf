/*
 * Tests the piezo and strain gauge panel models, their status view model and the feedback-loop
 * settings page, each on a K-Cube connected through DeviceFactory. Every test lists the devices
 * and registers both K-Cube types before creating a device. Dispose, which xUnit calls after each
 * test, unregisters those types again, so tests elsewhere in the "NativeDevices" collection see
 * them unregistered. Settings are passed through the model's settings object, changed, and written
 * back with SetSettings before anything is checked.
 */
using System;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.KCube.PiezoCLI;
using Thorlabs.MotionControl.KCube.PiezoUI.Model;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.Model;
using Xunit;
using UseOption = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType;

namespace MotionControl.Tests
{
    /// <summary>
    /// The piezo and strain gauge panels' models and settings pages on stand-in K-Cubes.
    /// </summary>
    [Collection("NativeDevices")]
    public class PiezoUITests : IDisposable
    {
        /// <summary>
        /// One count of a 75 V full scale over 32767 steps, used as the tolerance when voltage is
        /// read back.
        /// </summary>
        private const decimal VoltageResolution = 75M / 32767M;

        static PiezoUITests()
        {
            // Forces the DeviceManagerCLITests type's static constructor to run first, so its
            // process-wide setup is done before any test here.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        /// <summary>
        /// Other tests rely on the K-Cube types being unregistered.
        /// </summary>
        public void Dispose()
        {
            // The codes 29 and 59 are the ones unregistered here. They match the prefixes of the
            // K-Cube serial numbers this class lists.
            DeviceFactory.UnregisterDevice(29);
            DeviceFactory.UnregisterDevice(59);
        }

        /// <summary>
        /// Serves as the settings page's owner: it counts each MarkAsModified call in Modified and
        /// ignores busy-state changes.
        /// </summary>
        private class Owner : IEditableSource
        {
            public int Modified;
            public void MarkAsModified() => Modified++;
            public void SetBusyState(SettingsBaseViewModel vm, bool state) { }
        }

        private static void ListDevices()
        {
            string file = Path.Combine(Path.GetTempPath(), "PiezoUITests.devices");
            // Each test creates a device from a different serial number.
            File.WriteAllLines(file, new[] { "29000301", "29000302", "29000303", "59000301" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            // Registration comes after the list is built, and DeviceFactory.CreateDevice can only
            // build these K-Cube types once they are registered.
            KCubePiezo.RegisterDevice();
            KCubeStrainGauge.RegisterDevice();
        }

        [Fact]
        public void KCubePiezoModel_OutputVoltageThenClosedLoopPosition()
        {
            ListDevices();
            using (var piezo = (KCubePiezo)DeviceFactory.CreateDevice("29000301"))
            {
                piezo.Connect("29000301");
                var model = new KCubePiezoModel(piezo);

                // The voltage is set through the model, and the device is expected to stay in open
                // loop.
                model.SetOutputVoltage(20M);
                Assert.InRange(model.Status.Voltage, 20M - VoltageResolution, 20M + VoltageResolution);
                Assert.False(model.Status.IsClosedLoop);

                // Without a position sensor the K-Cube's position is the percentage of its travel.
                model.SetClosedLoopMode();
                // The percentage is set after the switch to closed loop. The check reads it back
                // from the device itself, not from the model.
                model.SetPercentageTravel(40M);
                Assert.True(model.Status.IsClosedLoop);
                Assert.Equal(PiezoControlModeTypes.CloseLoop, piezo.GetPositionControlMode());
                Assert.InRange(piezo.GetPercentageTravel(), 39.99M, 40.01M);
            }
        }

        [Fact]
        public void KCubeStrainGaugeModel_ReadingFollowsDisplayModeAndZero()
        {
            ListDevices();
            using (var strainGauge = (KCubeStrainGauge)DeviceFactory.CreateDevice("59000301"))
            {
                strainGauge.Connect("59000301");
                var model = new KCubeStrainGaugeModel(strainGauge);

                var settings = model.StrainGaugeDeviceSettings;
                settings.DisplayMode.DisplayMode = DisplayModeSettings.TSGDisplayModes.Voltage;
                // The display mode is changed in the model's settings object and takes effect on
                // the device only through SetSettings. Zeroing then follows in that mode.
                model.SetSettings(settings, false);
                model.SetZero();

                Assert.Equal(DisplayModeSettings.TSGDisplayModes.Voltage, model.Status.ReadingMode);
                Assert.Equal(0M, model.Status.Reading);
                Assert.True(model.Status.IsZeroed);
            }
        }

        [Fact]
        public void StrainGaugeStatus_VoltageReading_ShownInVolts()
        {
            ListDevices();
            using (var strainGauge = (KCubeStrainGauge)DeviceFactory.CreateDevice("59000301"))
            {
                strainGauge.Connect("59000301");
                var model = new KCubeStrainGaugeModel(strainGauge);
                var settings = model.StrainGaugeDeviceSettings;
                settings.DisplayMode.DisplayMode = DisplayModeSettings.TSGDisplayModes.Voltage;
                model.SetSettings(settings, false);

                // As AdvancedStrainGaugeDisplayViewModel builds the panel's reading.
                var connection = new ConnectionState();
                // The status view model is given a connected state, because it builds its display
                // from the reading and that state.
                connection.SetState(ThorlabsConnectionManager.ConnectionStates.Connected);
                var status = new StrainGaugeStatusViewModel(model, connection);
                status.UpdateStatus(model.Status);

                // The display is expected to be the reading with three decimals and a "V" suffix.
                Assert.Equal(model.Status.Reading.ToString("0.000") + "V", status.Display);
            }
        }

        [Fact]
        public void FeedbackLoopSettingsPage_ReadsDeviceSettingsAndWritesChangeBack()
        {
            ListDevices();
            using (var piezo = (KCubePiezo)DeviceFactory.CreateDevice("29000302"))
            {
                piezo.Connect("29000302");
                var model = new KCubePiezoModel(piezo);
                var settings = model.PiezoDeviceSettings;
                settings.FeedbackLoop.ProportionalIndex = 30;
                settings.FeedbackLoop.IntegralIndex = 40;
                // The starting values are written to the device so the page has known numbers to
                // read.
                model.SetSettings(settings, false);

                var owner = new Owner();
                var page = new FeedbackLoopSettingsViewModel(owner);
                var edited = model.PiezoDeviceSettings;
                // UseDeviceSettings makes the page take its values from the settings read from the
                // device. The page must report valid before its values are checked.
                page.GetSettings(edited, UseOption.UseDeviceSettings);
                Assert.True(page.IsValid);
                Assert.Equal(30, page.ProportionalIndexViewModel.Value);
                Assert.Equal(40, page.IntegralIndexViewModel.Value);

                page.IntegralIndexViewModel.Value = 55;
                // PutSettings only writes the page's values into the settings object. SetSettings
                // then sends them to the device, and the read-back comes from a fresh settings
                // object.
                page.PutSettings(edited);
                model.SetSettings(edited, false);

                FeedbackLoopSettings feedbackLoop = model.PiezoDeviceSettings.FeedbackLoop;
                Assert.Equal(55, feedbackLoop.IntegralIndex);
                // The proportional index, which was not edited, must keep its 30.
                Assert.Equal(30, feedbackLoop.ProportionalIndex);
            }
        }

        [Fact]
        public void SettingsCheck_ClonesUnderSettingsName_DialogReadsDetails()
        {
            ListDevices();
            using (var piezo = (KCubePiezo)DeviceFactory.CreateDevice("29000303"))
            {
                piezo.Connect("29000303");
                // As 005's InitDeviceConfig: the settings of the panel's configuration cloned under "KCube.Piezo".
                PiezoConfiguration configuration = piezo.GetPiezoConfiguration("29000303", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                // The current settings are built from the configuration read with device settings,
                // then cloned under the name "KCube.Piezo" for this serial and device type.
                KCubePiezoSettings current = KCubePiezoSettings.GetSettings(configuration);
                Assert.True(DeviceSettingsManager.Instance.CloneSettings(current, "KCube.Piezo", "29000303", configuration.DeviceTypeID, "Default"));
                // After the clone, that name and device type are known to the settings manager.
                Assert.True(DeviceSettingsManager.Instance.IsDeviceSettingsKnown("KCube.Piezo", configuration.DeviceTypeID));

                // As 016's SettingsCollectionViewModel.UpdateSettings reads the named settings.
                IDeviceSettingsBase named = KCubePiezoSettings.GetSettings("KCube.Piezo", "29000303", configuration.DeviceTypeID);
                // Settings read back by that name count as default settings with internal version
                // 0.
                Assert.True(named.IsDefaultSettings);
                Assert.Equal(0, named.InternalVersion);
            }
        }
    }
}
