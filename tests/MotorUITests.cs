/*
 * Checks motor UI models and settings view models: stage lookup, identify, resetting a stage to
 * defaults, and settings pages whose edits are written back and reach the device. Tests create
 * devices either through DeviceFactory after RegisterDevice or through the type's own Create
 * method, connect them, wrap them in the matching model and load a MotorConfiguration. The
 * settings tests follow one chain: an edit on a page, PutSettings or a tab change to copy it into
 * the settings object, SetSettings to send it to the device, then a read from the device. Owner
 * and MoveSettings supply what a motor panel would hand its settings pages.
 */
using System;
using System.IO;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.KCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.KCube.DCServoCLI;
using Thorlabs.MotionControl.KCube.DCServoUI.Model;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels;
using Thorlabs.MotionControl.TCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Thorlabs.MotionControl.TCube.DCServoUI.Model;
using Thorlabs.MotionControl.TCube.StepperMotorCLI;
using Thorlabs.MotionControl.TCube.StepperMotorUI.Model;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The device models of the T-Cube motor UI parts, and the K-Cube DC servo's, brushless
    /// motor's and T-Cube stepper's settings dialog models, over stand-in devices.
    /// </summary>
    [Collection("NativeDevices")]
    public class MotorUITests
    {
        static MotorUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        private static void ListDevices(string serial)
        {
            string file = Path.Combine(Path.GetTempPath(), "MotorUITests.devices");
            // Every serial is listed with one channel.
            File.WriteAllLines(file, new[] { serial + " 1 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
        }

        /// <summary>
        /// An owner for settings pages that ignores modification and busy notices.
        /// </summary>
        private class Owner : Thorlabs.MotionControl.DeviceManagerUI.ViewModels.IEditableSource
        {
            public void MarkAsModified() { }
            public void SetBusyState(Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel vm, bool state) { }
        }

        /// <summary>What a motor panel hands its settings dialog.</summary>
        private class MoveSettings : IMotorMoveSettings
        {
            /// <summary>
            /// The model is read on each access for the unit converter and motor limits, so the
            /// dialog sees the model's current values.
            /// </summary>
            private readonly GenericAdvancedMotorModel _model;

            public MoveSettings(GenericAdvancedMotorModel model, MotorConfiguration configuration)
            {
                _model = model;
                DeviceConfiguration = configuration;
            }

            public MotorConfiguration DeviceConfiguration { get; }
            /// <summary>
            /// All three actuator names come from the configuration's settings names, so renaming
            /// the settings there renames the actuator.
            /// </summary>
            public string ActuatorName => DeviceConfiguration.DeviceSettingsName;
            public string ActuatorGenericName => DeviceConfiguration.DeviceSettingsGenericName;
            public string ActuatorFilter => DeviceConfiguration.DeviceSettingsUnaliasedName;
            public DeviceUnitConverter UnitConverter => _model.UnitConverter;
            public AdvancedMotorLimits AdvancedMotorLimits => _model.MotorLimits();
        }

        [Fact]
        public void DCServoModel_FindsActuatorFromStageIdReportedByDevice()
        {
            ListDevices("83000401");
            TCubeDCServo.RegisterDevice();
            using (var servo = (TCubeDCServo)DeviceFactory.CreateDevice("83000401"))
            {
                servo.Connect("83000401");
                var model = new TCubeDCServoModel(servo);
                model.FetchDeviceInfo();

                // The stand-in reports no stage, and ids 0 and 1 name no actuator.
                Assert.Equal(0, model.GetStageID());
                Assert.Null(model.FindActuatorFromDeviceInfo(model.GetStageID()));
                // Id 9 maps to the Z825 actuator.
                Assert.Equal("Z825", model.FindActuatorFromDeviceInfo(9));
            }
        }

        /// <summary>
        /// A motor panel's identify button runs its model's IdentifyDevice, as
        /// AdvancedMotorDisplayViewModel.ClickIdentifyCommand does (the view model itself names WPF types).
        /// </summary>
        [Fact]
        public void MotorPanelIdentify_ReachesTheDevice()
        {
            ListDevices("83000402");
            TCubeDCServo.RegisterDevice();
            using (var servo = (TCubeDCServo)DeviceFactory.CreateDevice("83000402"))
            using (var collector = new DeviceManagerCLITests.TestLogCollector())
            {
                servo.Connect("83000402");
                var model = new TCubeDCServoModel(servo);
                // Information logging is switched on only around the identify, then masked off
                // again.
                LogCollector.StartLogging((uint)LoggingCatagoryCLI.Information, 0);
                Assert.True(model.IdentifyDevice());
                LogCollector.SetMasks(0, 0);

                // The collector holds the device's entry, matched by serial and message.
                Assert.Contains(collector.Items, item => item.IDString == "83000402" && item.Message == "Device identified");
            }
        }

        [Fact]
        public void BrushlessModel_ResetsStageToDefaultsOnlyOnce()
        {
            ListDevices("67000401");
            TCubeBrushlessMotor.RegisterDevice();
            using (var motor = (TCubeBrushlessMotor)DeviceFactory.CreateDevice("67000401"))
            {
                motor.Connect("67000401");
                var model = new TCubeBrushlessMotorModel(motor);
                var loop = model.GetPosLoopParams();
                loop.ProportionalGain = 120;
                model.SetPosLoopParams(loop);

                // The first reset applies the defaults, giving a gain of 0, and sets
                // ResetStageToDefaultsActive.
                model.ResetStageToDefaults();
                Assert.True(model.ResetStageToDefaultsActive);
                Assert.Equal(0, model.GetPosLoopParams().ProportionalGain);

                model.SetPosLoopParams(loop);
                // With the flag still set, a second reset leaves the re-applied gain of 120 in
                // place.
                model.ResetStageToDefaults();
                Assert.Equal(120, model.GetPosLoopParams().ProportionalGain);
            }
        }

        [Fact]
        public void KCubeDCServoSettings_ChangedJogStep_GoesIntoTheStageSettings()
        {
            ListDevices("27000401");
            using (KCubeDCServo servo = KCubeDCServo.CreateKCubeDCServo("27000401"))
            {
                servo.Connect("27000401");
                var model = new KCubeDCServoModel(servo);
                model.FetchDeviceInfo();
                MotorConfiguration configuration = model.LoadMotorConfiguration("27000401", DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
                // MTS25-Z8 becomes the current stage settings, which are sent to the device; its
                // jog step of 0.25 is what the page shows below.
                configuration.DeviceSettingsName = "MTS25-Z8";
                configuration.UpdateCurrentConfiguration();
                model.SetSettings(KCubeDCMotorSettings.GetSettings(configuration), false);

                // As the panel's settings factory builds it.
                int stageID = model.GetStageID();
                // The stage id and the actuator found from it come from the model, as in the
                // panel.
                var settings = new SettingsViewModel(new MoveSettings(model, configuration), servo.FirmwareVersion, model, stageID, model.FindActuatorFromDeviceInfo(stageID));
                // The jog page is the only JogSettingsViewModel on the first page.
                var jog = settings.ConfigSettingsViewModel.PageSettings[0].PageContent.OfType<JogSettingsViewModel>().Single();
                Assert.True(settings.ShowCurrentSettings);
                Assert.Equal(0.25m, jog.StepSize.ValueMM);

                // Leaving the device settings tab for the startup settings tab puts the edit back,
                // as OK does (OK's method names a message box, which does not load under Mono).
                jog.StepSize.Value = 0.75m;
                // Tab 2 is the startup settings tab; switching to it writes 0.75 into the
                // configuration's settings, which are then sent to the device and read back as the
                // jog step.
                settings.SelectedTabIndex = 2;

                Assert.Equal(0.75m, KCubeDCMotorSettings.GetSettings(configuration).Jog.JogStepSize);
                model.SetSettings(KCubeDCMotorSettings.GetSettings(configuration), false);
                Assert.Equal(0.75m, model.GetJogParams().StepSize);
            }
        }

        [Fact]
        public void KCubeBrushlessSettings_StageAxisPageIsValid_AndItsEditReachesTheDevice()
        {
            ListDevices("28000401");
            using (KCubeBrushlessMotor motor = KCubeBrushlessMotor.CreateKCubeBrushlessMotor("28000401"))
            {
                motor.Connect("28000401");
                var model = new KCubeBrushlessMotorModel(motor);
                MotorConfiguration configuration = model.LoadMotorConfiguration("28000401", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                KCubeBrushlessMotorSettings settings = KCubeBrushlessMotorSettings.GetSettings(configuration);

                // The pages as 007's settings dialog builds them over the device's current settings
                // (its dialog model names a message box, which does not load under Mono).
                var pages = new Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels.ConfigSettingsViewModel(model.UnitConverter, motor.FirmwareVersion, model, model);
                pages.Initialize(new Owner(), settings, true, configuration.WorkingSettingsLoadOption);
                // The Stage / Axis page is found by its name and must be valid over the device's
                // current settings.
                var page = pages.PageSettings.Single(item => item.PageName == "Stage / Axis");
                Assert.True(page.IsValid);

                // 1.5 on the page goes into settings through PutSettings, reaches the device
                // through SetSettings and reads back as the homing velocity.
                page.PageContent.OfType<HomingSettingsViewModel>().Single().Velocity.Value = 1.5m;
                pages.PutSettings(settings);
                model.SetSettings(settings, false);
                Assert.Equal(1.5m, motor.GetHomingVelocity());
            }
        }

        /// <summary>012's settings pages but the Advanced one.</summary>
        private class TCubeStepperPages : Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels.ConfigSettingsViewModel
        {
            public TCubeStepperPages(DeviceUnitConverter converter) : base(converter, true, true) { }

            public override System.Collections.Generic.List<MotorSettingsPages> BuildPageStructure(Thorlabs.MotionControl.DeviceManagerUI.ViewModels.IEditableSource owner)
            {
                // Drops the Advanced page by name and keeps the other pages in their order.
                return base.BuildPageStructure(owner).Where(page => page.PageName != "Advanced").ToList();
            }
        }

        [Fact]
        public void TCubeStepperSettings_StagePagesAreValid_AndAnEditedLimitReachesTheDevice()
        {
            ListDevices("80000401");
            using (TCubeStepper motor = TCubeStepper.CreateTCubeStepper("80000401"))
            {
                motor.Connect("80000401");
                var model = new TCubeStepperModel(motor);
                MotorConfiguration configuration = model.LoadMotorConfiguration("80000401", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                ThorlabsTCubeStepperMotorSettings settings = ThorlabsTCubeStepperMotorSettings.GetSettings(configuration);

                // The pages as 012's settings dialog builds them for hardware version 3 (its dialog
                // model and the Advanced page's potentiometer view name a message box, which does
                // not load under Mono).
                var pages = new TCubeStepperPages(model.UnitConverter);
                pages.Initialize(new Owner(), settings, true, configuration.WorkingSettingsLoadOption);
                // The Moves / Jogs page must be valid as well as Stage / Axis.
                Assert.True(pages.PageSettings.Single(item => item.PageName == "Moves / Jogs").IsValid);
                var page = pages.PageSettings.Single(item => item.PageName == "Stage / Axis");
                Assert.True(page.IsValid);

                // 12.5 set as the clockwise soft limit reaches the device after PutSettings and
                // SetSettings and reads back as ClockwisePosition.
                page.PageContent.OfType<LimitSwitchesSettingsViewModel>().Single().ClockwiseSoftLimit.Value = 12.5m;
                pages.PutSettings(settings);
                model.SetSettings(settings, false);
                Assert.Equal(12.5m, motor.GetLimitSwitchParams().ClockwisePosition);
            }
        }
    }
}
