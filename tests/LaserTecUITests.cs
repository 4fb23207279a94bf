/*
 * Checks UI models of the TEC and laser devices: held jogs that repeat until stopped, a laser
 * source status that redraws its power in dBm, and two T-Cube laser diode settings view models.
 * Each test calls ListDevices, registers the device type, creates the device through
 * DeviceFactory, connects it and wraps it in the model under test. The jog tests depend on real
 * time: they hold a jog with Thread.Sleep, stop it, then wait again so that any step still under
 * way finishes before the set point is read.
 */
using System;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.KCube.LaserSourceCLI;
using Thorlabs.MotionControl.KCube.LaserSourceUI.Model;
using Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI.Model;
using TLaserDiode = Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using TLaserDiodeUI = Thorlabs.MotionControl.TCube.LaserDiodeUI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The TEC and laser panels' models and status: a held jog button repeats the jog until it is
    /// released.
    /// </summary>
    [Collection("NativeDevices")]
    public class LaserTecUITests
    {
        static LaserTecUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        /// <summary>
        /// All tests share this file, rewritten with one serial and read at once by
        /// BuildDeviceList.
        /// </summary>
        private static void ListDevices(string serialNo)
        {
            string file = Path.Combine(Path.GetTempPath(), "LaserTecUITests.devices");
            File.WriteAllLines(file, new[] { serialNo });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
        }

        [Fact]
        public void TECModel_HeldJog_RepeatsUntilReleased()
        {
            ListDevices("87000201");
            TCubeTEC.RegisterDevice();
            using (var tec = (TCubeTEC)DeviceFactory.CreateDevice("87000201"))
            {
                tec.Connect("87000201");
                var model = new TCubeTECModel(tec);
                model.SetTemperature(20m);
                model.SetJogStepSize(0.5m);

                // One step of 0.5 from 20 gives 20.5.
                model.JogForward();
                Assert.Equal(20.5m, tec.GetTemperatureSet());

                // StartJogging returns true when a held jog starts and false while one is already
                // running, so the forward request is refused.
                Assert.True(model.StartJogging(TECLimits.TECJogDirection.Reverse));
                Assert.False(model.StartJogging(TECLimits.TECJogDirection.Forward));
                // The number of repeats in this time depends on the timer, so only the end value
                // is checked; from 20.5, reaching 20 or less takes at least one reverse step of
                // 0.5.
                Thread.Sleep(900);
                model.StopJogging();
                // Lets a step already under way finish, so the value read is the final one.
                Thread.Sleep(100);
                decimal released = tec.GetTemperatureSet();
                Assert.True(released <= 20m);
                Thread.Sleep(500);
                // No change over another 500 ms shows that the repeats stopped.
                Assert.Equal(released, tec.GetTemperatureSet());
            }
        }

        [Fact]
        public void KCubeLaserDiodeModel_HeldJogRefusedAtTheLimit_LaterHeldJogsStillRun()
        {
            ListDevices("98000201");
            KCubeLaserDiode.RegisterDevice();
            using (var laser = (KCubeLaserDiode)DeviceFactory.CreateDevice("98000201"))
            {
                laser.Connect("98000201");
                laser.SetConstI();
                laser.SetJogStepSize(1m);
                // 0.5 below the maximum with a step of 1, so every forward step would end 0.5 over
                // the limit.
                decimal top = KCubeLaserDiode.MaxLaserDiodeCurrent - 0.5m;
                laser.SetLaserSetPoint(top);
                var model = new KCubeLaserDiodeModel(laser);

                // Every repeat goes past the limit and is refused by the device.
                Assert.True(model.StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward));
                Thread.Sleep(900);
                model.StopJogging();
                Thread.Sleep(100);
                // The refused steps leave the set point unchanged.
                Assert.Equal(top, laser.GetLaserSetPoint());

                Assert.True(model.StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection.Reverse));
                Thread.Sleep(900);
                model.StopJogging();
                Thread.Sleep(100);
                // A new held jog after the refused ones still runs, so a refusal does not leave
                // the model stuck.
                Assert.True(laser.GetLaserSetPoint() < top);
            }
        }

        [Fact]
        public void KCubeLaserSourceStatus_UnitSwitchedToDbm_RedrawsThePowerReading()
        {
            ListDevices("56000201");
            KCubeLaserSource.RegisterDevice();
            using (var laser = (KCubeLaserSource)DeviceFactory.CreateDevice("56000201"))
            {
                laser.Connect("56000201");
                laser.SetPower(2m);
                laser.SetOn();
                var model = new KCubeLaserSourceModel(laser);
                // The status view model is given a connected state.
                var connection = new ConnectionState();
                connection.SetState(ThorlabsConnectionManager.ConnectionStates.Connected);
                var status = new LaserSourceStatusViewModel(model, connection);
                status.IsMilliWatts = true;
                // With milliwatts chosen and 2 set, the reading begins with 2.00.
                status.UpdateStatus(model.Status);
                Assert.StartsWith("2.00", status.DisplayPower);

                // 2 mW is 10 * log10(2) = 3.01 dBm; the device status has not changed.
                status.IsMilliDB = true;
                Assert.StartsWith("3.01", status.DisplayPower);
                Assert.EndsWith("dBm", status.DisplayPower);
            }
        }

        // The T-Cube laser diode's settings pages (045).

        private static TLaserDiode.TCubeLaserDiode ConnectTCubeLaserDiode()
        {
            ListDevices("64000201");
            TLaserDiode.TCubeLaserDiode.RegisterDevice();
            var laser = (TLaserDiode.TCubeLaserDiode)DeviceFactory.CreateDevice("64000201");
            laser.Connect("64000201");
            return laser;
        }

        [Fact]
        public void TCubeLaserDiodeMaxCurrent_AdjustTurnedOff_LaserShownOff()
        {
            using (var laser = ConnectTCubeLaserDiode())
            {
                // The first argument is null; the view model works on a TCubeLaserDiodeModel over
                // the connected laser.
                var maxCurrent = new TLaserDiodeUI.ViewModels.MaxCurrentViewModel(null, new TLaserDiodeUI.Model.TCubeLaserDiodeModel(laser));
                maxCurrent.EnableMaxAdjust = true;
                maxCurrent.EnableLaserDiode = true;

                // Leaving adjust mode switches the laser off.
                maxCurrent.EnableMaxAdjust = false;
                Assert.False(maxCurrent.EnableLaserDiode);
            }
        }

        [Fact]
        public void TCubeLaserDiodeInputSource_SettingsLoaded_SourceBoxesRedrawn()
        {
            using (var laser = ConnectTCubeLaserDiode())
            {
                // Loads the device's settings into LaserDiodeDeviceSettings, which is then edited
                // in memory.
                laser.GetLaserDiodeConfiguration("64000201", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                var settings = laser.LaserDiodeDeviceSettings;
                settings.InputSource.InputSource = TLaserDiode.InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_POTENTIOMETER;
                var page = new TLaserDiodeUI.ViewModels.InputSourceSettingsViewModel(null);
                var redrawn = new System.Collections.Generic.List<string>();
                page.PropertyChanged += (sender, e) => redrawn.Add(e.PropertyName);

                // Loading raises PropertyChanged for all three source options, so each box
                // redraws, not only the one now selected.
                page.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseDeviceSettings);
                Assert.True(page.Potentiometer);
                Assert.Contains("SoftwareOnly", redrawn);
                Assert.Contains("Potentiometer", redrawn);
                Assert.Contains("ExternalSignal", redrawn);
            }
        }
    }
}
