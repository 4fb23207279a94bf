/*
 * Checks the integrated precision piezo model and its IO settings page on a listed device. Each
 * test writes a devices file, builds the list, registers the piezo type, then creates the piezo
 * through DeviceFactory and connects it. Dispose unregisters the type by its prefix, so the next
 * test registers it afresh. The static constructor runs DeviceManagerCLITests' static setup first.
 */
using System;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Model;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings;
using Xunit;
using UseOption = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType;

namespace MotionControl.Tests
{
    /// <summary>
    /// The integrated precision piezo panel's model on a stand-in device.
    /// </summary>
    [Collection("NativeDevices")]
    public class IntegratedPiezoUITests : IDisposable
    {
        /// <summary>
        /// One step of output resolution, 150 divided by 32767, about 0.004578; read-back values
        /// must lie within one step of the value set.
        /// </summary>
        private const decimal VoltageResolution = 150M / 32767M;

        static IntegratedPiezoUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        public void Dispose()
        {
            DeviceFactory.UnregisterDevice(IntegratedPrecisionPiezo.DevicePrefix);
        }

        private class Owner : IEditableSource
        {
            public void MarkAsModified() { }
            public void SetBusyState(SettingsBaseViewModel vm, bool state) { }
        }

        [Fact]
        public void IntegratedPrecisionPiezoModel_OutputVoltageReadBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "IntegratedPiezoUITests.devices");
            File.WriteAllLines(file, new[] { "92000301" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            IntegratedPrecisionPiezo.RegisterDevice();

            using (var piezo = (IntegratedPrecisionPiezo)DeviceFactory.CreateDevice("92000301"))
            {
                piezo.Connect("92000301");
                var model = new IntegratedPrecisionPiezoModel(piezo);

                model.SetOutputVoltage(120M);
                // Worked case: setting 120 accepts any reading from about 119.995422 to
                // 120.004578, both through the model's status and directly from the piezo.
                Assert.InRange(model.Status.Voltage, 120M - VoltageResolution, 120M + VoltageResolution);
                Assert.InRange(piezo.GetOutputVoltage(), 120M - VoltageResolution, 120M + VoltageResolution);
            }
        }

        [Fact]
        public void IOSettingsPage_WritesFeedbackSourceAndInvertBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "IntegratedPiezoUITests.devices");
            File.WriteAllLines(file, new[] { "92000302" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            IntegratedPrecisionPiezo.RegisterDevice();

            using (var piezo = (IntegratedPrecisionPiezo)DeviceFactory.CreateDevice("92000302"))
            {
                piezo.Connect("92000302");
                var model = new IntegratedPrecisionPiezoModel(piezo);
                // GetSettingsOptions supplies the page's options, and Owner ignores modification
                // calls.
                var page = new IOSettingsViewModel(new Owner(), model.GetSettingsOptions(), true);
                // Settings are built from a new configuration for the same serial, then the page
                // reads them in and writes them back out.
                var settings = ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(new IntegratedPrecisionPiezoConfiguration("92000302"));
                page.GetSettings(settings, UseOption.UseDeviceSettings);
                Assert.True(page.IsValid);

                page.FeedbackSource = IOSettings.IPPIOFeedbackSourceDefinitions.Optical;
                page.InvertFeedbackSource = true;
                // PutSettings writes the page's feedback source and invert flag into settings.IO,
                // where the asserts read them.
                page.PutSettings(settings);

                Assert.Equal(IOSettings.IPPIOFeedbackSourceDefinitions.Optical, settings.IO.FeedbackSource);
                Assert.True(settings.IO.InvertFeedback);
            }
        }
    }
}
