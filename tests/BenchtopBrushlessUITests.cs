using System;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.Motherboard;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// 028's channel model and motherboard settings over a stand-in BBD30X-type (prefix 103)
    /// benchtop brushless controller.
    /// </summary>
    [Collection("NativeDevices")]
    public class BenchtopBrushlessUITests
    {
        static BenchtopBrushlessUITests()
        {
            // Forces the static constructor of DeviceManagerCLITests to run before any test here
            // uses the device manager, whatever set-up it does.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        private static BenchtopBrushlessMotor Connect(string serial, string stage = "")
        {
            string file = Path.Combine(Path.GetTempPath(), "BenchtopBrushlessUITests.devices");
            // The file is rewritten on every call, so the list holds only this serial; with the
            // default empty stage the line ends in a space.
            File.WriteAllLines(file, new[] { serial + " 2 motor " + stage });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            BenchtopBrushlessMotor motor = BenchtopBrushlessMotor.CreateBenchtopBrushlessMotor(serial);
            motor.Connect(serial);
            return motor;
        }

        private class Owner : IEditableSource
        {
            /// <summary>
            /// Does nothing, so edits made on a settings page mark nothing as modified and signal
            /// no busy state.
            /// </summary>
            public void MarkAsModified() { }
            public void SetBusyState(SettingsBaseViewModel vm, bool state) { }
        }

        private static AuxPortSettingsViewModel AuxPortPage()
        {
            // Each call builds a new page with the same arguments, so a page made for reading back
            // keeps nothing from an earlier page.
            return new AuxPortSettingsViewModel(new Owner(), new uint[] { 0u, 1u, 2u, 3u }, MotherboardModel.AuxInfo, new uint[] { 4u, 5u, 6u, 7u, 8u, 9u, 10u, 11u, 12u });
        }

        [Fact]
        public void BBD30XChannelModel_HomesAndMoves()
        {
            using (BenchtopBrushlessMotor motor = Connect("103000201"))
            {
                var model = new BenchtopBrushlessMotorModel(motor, 2);
                Assert.IsType<Brushless30XMotorChannel>(model.Channel);
                Assert.True(model.UsesMultiChannelViewModel);

                using (var done = new ManualResetEventSlim())
                {
                    // The completion callback sets the event, and the wait gives homing up to 1000
                    // ms; a timeout fails the assertion rather than hanging the test.
                    model.Home(id => done.Set());
                    Assert.True(done.Wait(1000));
                }
                Assert.Equal(0m, model.CurrentPosition());

                model.MoveTo(3m, 1000);
                Assert.Equal(3m, model.CurrentPosition());
            }
        }

        [Fact]
        public void BBD30XChannelModel_IdentifiesItsStage_LoadsItsConfiguration_AndReadsTheTunedStageAxis()
        {
            using (BenchtopBrushlessMotor motor = Connect("103000203", "DDS300"))
            {
                var model = new BenchtopBrushlessMotorModel(motor, 1);
                // The stage named in the device list line is what the model reports as the stage's
                // part number.
                Assert.Equal("DDS300", model.GetStageAxisDefinition().PartNumber);

                // Under the identity the panel gives a channel of a multi-channel controller.
                MotorConfiguration configuration = model.LoadMotorConfiguration("103000203-1", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                var settings = Assert.IsType<BrushlessTunedMotorSettings>(model.MotorDeviceSettings);

                // The stage axis section of the dialog's Stage / Axis page (the dialog's pages
                // include the PID tuner, which names WPF types and does not load under Mono).
                var stageAxis = new StageAxisSettingsViewModel(new SettingsUnitsManager(model.UnitConverter), new Owner(), 2);
                // GetSettings fills the page from the tuned settings that LoadMotorConfiguration
                // produced, so IsValid checks the loaded stage values.
                stageAxis.GetSettings(settings, configuration.WorkingSettingsLoadOption);
                Assert.True(stageAxis.IsValid);
            }
        }

        [Fact]
        public void MotherboardDigitalOutput_ChangedWrittenToBoardAndReadBack()
        {
            using (BenchtopBrushlessMotor motor = Connect("103000202"))
            {
                var board = new MotherboardModel(motor);
                board.Initialize(DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                Assert.True(motor.IsMotherboardSettingsKnown);
                var settings = BBD30XMotherboardSettings.GetSettings(board.Configuration);

                AuxPortSettingsViewModel page = AuxPortPage();
                page.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseDeviceSettings);
                Assert.False(page.StandardDigitalOutputs.DigitalOutputs[1].IsHigh);

                page.SelectedPortMode = AuxPortModeTypes.AuxIOSystemState;
                page.StandardDigitalOutputs.DigitalOutputs[1].IsHigh = true;
                page.PutSettings(settings);
                // PutSettings only copies the page into the settings object; ImplementSettings
                // then writes output 1 high and the system-state mode to the board.
                board.ImplementSettings(false);

                // Cleared in the settings only; the board still holds output 1 high.
                page.StandardDigitalOutputs.DigitalOutputs[1].IsHigh = false;
                page.PutSettings(settings);
                // Reading the board's settings into the same object overwrites the output that was
                // just cleared, so a high output afterwards proves the value came from the board.
                motor.GetMotherboardSettings(settings);

                AuxPortSettingsViewModel readBack = AuxPortPage();
                readBack.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseDeviceSettings);
                Assert.Equal(AuxPortModeTypes.AuxIOSystemState, readBack.SelectedPortMode);
                Assert.True(readBack.StandardDigitalOutputs.DigitalOutputs[1].IsHigh);
                Assert.False(readBack.StandardDigitalOutputs.DigitalOutputs[0].IsHigh);
            }
        }
    }
}
