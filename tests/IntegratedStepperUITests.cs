/*
 * Checks the integrated stepper entry class and its models, and the Controls device model that
 * motor panels use. ListDevices writes each serial followed by " 1 motor" into one fixed temp file
 * and rebuilds the device list. One test opens a long travel stage and homes and moves it, one
 * checks that DeviceModel opens only serials of its own type, and one drives the cage rotator's
 * reset page through its model. The static constructor runs DeviceManagerCLITests' static setup
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels;
using Thorlabs.MotionControl.KCube.DCServoCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Part 019's entry class and models, and 001's device model as its motor panels build it, over
    /// stand-in devices. The entry class's RegisterDevice and views, and the 001 panels themselves,
    /// name WPF types and do not load here.
    /// </summary>
    [Collection("NativeDevices")]
    public class IntegratedStepperUITests
    {
        static IntegratedStepperUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        private static void ListDevices(params string[] serials)
        {
            string file = Path.Combine(Path.GetTempPath(), "IntegratedStepperUITests.devices");
            File.WriteAllLines(file, Array.ConvertAll(serials, serial => serial + " 1 motor"));
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
        }

        private class Owner : IEditableSource
        {
            public void MarkAsModified() { }
            public void SetBusyState(SettingsBaseViewModel vm, bool state) { }
        }

        [Fact]
        public void EntryClass_OpensLongTravelStage_WhichItsModelHomesAndMoves()
        {
            ListDevices("45000601");
            var device = IntegratedStepperMotorsUI.CreateDevice("45000601");
            // IsType fails unless the created device is a LongTravelStage, and the using block
            // then disposes it.
            var stage = Assert.IsType<LongTravelStage>(device);
            using (stage)
            {
                stage.Connect("45000601");
                var model = new LongTravelStageModel(stage);

                using (var done = new ManualResetEventSlim())
                {
                    model.Home(id => done.Set());
                    Assert.True(done.Wait(1000));
                }
                Assert.True(model.Status.IsHomed);
                model.MoveTo(120m, 1000);
                // Position reads exactly 120 once MoveTo returns, so the move is complete by then.
                Assert.Equal(120m, model.CurrentPosition());
            }
        }

        [Fact]
        public void ControlsDeviceModel_OpensOnlyItsTypeAndConnects()
        {
            ListDevices("26000601", "27000601");
            // As KCubeDCServoViewModel builds it.
            var deviceModel = new DeviceModel(new List<int> { 27 }, KCubeDCServo.CreateKCubeDCServo);

            // 26000601 is listed but is outside the model's type list {27}, so CreateDevice
            // returns false. 27000601 is opened, and CreateDevice also connects it.
            Assert.False(deviceModel.CreateDevice("26000601"));
            Assert.True(deviceModel.CreateDevice("27000601"));
            Assert.True(Assert.IsType<KCubeDCServo>(deviceModel.Device).IsConnected);
            // CloseDevice returns true after closing the device that was open.
            Assert.True(deviceModel.CloseDevice());
        }

        [Fact]
        public void CageRotatorSettings_ResetPageCommand_ResetsTheStageThroughItsModel()
        {
            ListDevices("55000601");
            var rotator = Assert.IsType<CageRotator>(IntegratedStepperMotorsUI.CreateDevice("55000601"));
            using (rotator)
            {
                rotator.Connect("55000601");
                var model = new CageRotatorModel(rotator);
                MotorConfiguration configuration = model.LoadMotorConfiguration("55000601", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);

                // The pages as CageRotatorSettingsViewModel builds them for the settings dialog,
                // showing the device's current settings, with the model as the reset handler.
                var pages = new CageRotatorConfigSettingsViewModel(model.UnitConverter, model);
                // The configuration's WorkingSettingsLoadOption is passed so the pages follow the
                // way the configuration was loaded.
                pages.Initialize(new Owner(), CageRotatorMotorSettings.GetSettings(configuration), true, configuration.WorkingSettingsLoadOption);
                // Single throws unless exactly one Defaults page holds exactly one reset section.
                var reset = pages.PageSettings.Single(page => page.PageName == "Defaults").PageContent.OfType<ResetStageToDefaultsViewModel>().Single();
                var raised = new List<string>();
                // Collects the names of properties the reset section raises, to check that it
                // announced the change.
                reset.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
                Assert.False(reset.ResetStageToDefaultsActive);

                // The command goes through the model passed in as reset handler. Afterwards both
                // the model and the section report the reset as active, and the section has raised
                // ResetStageToDefaultsActive.
                reset.ClickResetStageToDefaultsCommand.Execute(null);

                Assert.True(model.ResetStageToDefaultsActive);
                Assert.True(reset.ResetStageToDefaultsActive);
                Assert.Contains("ResetStageToDefaultsActive", raised);
            }
        }
    }
}
