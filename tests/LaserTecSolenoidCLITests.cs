/*
 * Drives the laser diode, laser source, TEC, solenoid and inertial motor device classes directly,
 * without their UI models, checking that set values come back in status and that out-of-range
 * values throw DeviceParameterRangeException. Each test gets its device from Connect, which writes
 * a one-serial device list, rebuilds the list, registers the device type, creates the device
 * through DeviceFactory and connects it. A using block disposes each device when its test ends.
 * The static constructor runs DeviceManagerCLITests' static constructor first, as the other device
 * test classes do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;
using Thorlabs.MotionControl.TCube.SolenoidCLI;
using Thorlabs.MotionControl.TCube.TECCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The laser, TEC, solenoid and inertial motor controllers through the device stand-in,
    /// created and driven as their UI parts do.
    /// </summary>
    [Collection("NativeDevices")]
    public class LaserTecSolenoidCLITests
    {
        static LaserTecSolenoidCLITests()
        {
            // The device list tests set up the settings folder that listing a device reads.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        /// <summary>
        /// The list is rebuilt from the new file before the factory is asked for the serial; the
        /// cast throws InvalidCastException if the created device is not a T.
        /// </summary>
        private static T Connect<T>(string serialNo, Func<List<int>> register) where T : IGenericCoreDeviceCLI
        {
            // Every test in this class shares this file and overwrites it; each test uses its own
            // serial.
            string file = Path.Combine(Path.GetTempPath(), "LaserTecSolenoidCLITests.devices");
            File.WriteAllLines(file, new[] { serialNo });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            // The returned list is not used; only the registration matters.
            register();
            var device = (T)DeviceFactory.CreateDevice(serialNo);
            device.Connect(serialNo);
            return device;
        }

        [Fact]
        public void LaserDiode_Enabled_CurrentSet_StatusRead_Disabled()
        {
            using (var laser = Connect<KCubeLaserDiode>("98000101", KCubeLaserDiode.RegisterDevice))
            {
                LaserDiodeStatus reported = null;
                laser.StatusUpdate += (sender, e) => reported = e.Status;
                // Constant-current mode is chosen first, and the status check below expects ConstI
                // to be set.
                laser.SetConstI();
                laser.EnableDevice();
                // 42.5 reads back both as the actual current and in the last StatusUpdate, so
                // setting the point raises that event.
                laser.SetLaserSetPoint(42.5m);

                Assert.True(laser.Status.LaserEnabled);
                Assert.True(laser.Status.ConstI);
                Assert.Equal(42.5m, laser.Status.ActualCurrent);
                Assert.Equal(42.5m, reported.ActualCurrent);
                // One over MaxLaserDiodeCurrent throws rather than being clamped.
                Assert.Throws<DeviceParameterRangeException>(() => laser.SetLaserSetPoint(KCubeLaserDiode.MaxLaserDiodeCurrent + 1));

                laser.DisableDevice();
                // Disabling raises a further status update with the laser off, and the current
                // then reads 0.
                Assert.False(reported.LaserEnabled);
                Assert.Equal(0m, laser.GetLaserDiodeCurrent());
            }
        }

        [Fact]
        public void LaserSource_PowerSet_AndRead()
        {
            using (var source = Connect<TCubeLaserSource>("86000101", TCubeLaserSource.RegisterDevice))
            {
                source.SetOn();
                source.SetPower(1.25m);

                Assert.Equal(1.25m, source.GetSetPower());
                Assert.Equal(1.25m, source.Status.ActualPower);
                // The refused power leaves the earlier 1.25 set point in place, as the next
                // assertion checks.
                Assert.Throws<DeviceParameterRangeException>(() => source.SetPower(source.GetLimits().MaxPower + 1m));
                Assert.Equal(1.25m, source.Status.SetPower);
            }
        }

        [Fact]
        public void TEC_TemperatureSet_AndRead()
        {
            using (var tec = Connect<TCubeTEC>("87000101", TCubeTEC.RegisterDevice))
            {
                TECStatus reported = null;
                // reported stays null if no update fires, and the assertions below would then fail
                // on a null reference.
                tec.StatusUpdate += (sender, e) => reported = e.Status;
                tec.EnableDevice();
                tec.SetTemperature(25.5m);

                Assert.True(reported.TECEnabled);
                Assert.Equal(25.5m, reported.SetValue);
                Assert.Equal(25.5m, tec.Status.ActualValue);
            }
        }

        [Fact]
        public void TEC_TemperatureOutsideTheSensorsRange_IsRefused()
        {
            using (var tec = Connect<TCubeTEC>("87000102", TCubeTEC.RegisterDevice))
            {
                tec.SetTemperature(20m);

                // The upper limit depends on the sensor type the device reports, so the test asks
                // for it instead of fixing a number.
                var exception = Assert.Throws<DeviceParameterRangeException>(() => tec.SetTemperature(TECLimits.MaxValue(tec.GetSensorType()) + 1m));
                // The exception names the device by serial, and the earlier 20 set point is kept.
                Assert.Equal("87000102", exception.DeviceID);
                Assert.Equal(20m, tec.Status.SetValue);
            }
        }

        [Fact]
        public void Solenoid_Opened_Closed_AndSetToACycleMode()
        {
            using (var solenoid = Connect<TCubeSolenoid>("85000101", TCubeSolenoid.RegisterDevice))
            {
                solenoid.EnableDevice();
                solenoid.SetOperatingMode(SolenoidStatus.OperatingModes.Manual);
                solenoid.SetOperatingState(SolenoidStatus.OperatingStates.Active);
                // In manual mode the active state opens the solenoid and the inactive state closes
                // it.
                Assert.Equal(SolenoidStatus.SolenoidStates.Open, solenoid.Status.SolenoidState);

                solenoid.SetOperatingState(SolenoidStatus.OperatingStates.Inactive);
                Assert.Equal(SolenoidStatus.SolenoidStates.Closed, solenoid.Status.SolenoidState);

                solenoid.SetOperatingMode(SolenoidStatus.OperatingModes.Auto);
                solenoid.SetOperatingState(SolenoidStatus.OperatingStates.Active);
                Assert.Equal(SolenoidStatus.OperatingModes.Auto, solenoid.Status.OperatingMode);
                // In auto mode, setting Active shows as Running, and the key is reported enabled.
                Assert.Equal(SolenoidStatus.OperatingStates.Running, solenoid.Status.OperatingState);
                Assert.True(solenoid.Status.KeyEnabled);
            }
        }

        [Fact]
        public void SolenoidSettings_SavedToTheDevice_AndLoadedBack()
        {
            using (var solenoid = Connect<TCubeSolenoid>("85000102", TCubeSolenoid.RegisterDevice))
            {
                // File settings are loaded into the configuration, then wrapped as solenoid
                // settings whose cycle values are edited.
                SolenoidConfiguration configuration = solenoid.GetSolenoidConfiguration("85000102", DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
                ThorlabsTCubeSolenoidSettings settings = ThorlabsTCubeSolenoidSettings.GetSettings(configuration);
                settings.Cycle.OpenTime = 300;
                settings.Cycle.ClosedTime = 700;
                settings.Cycle.NumberOfCycles = 5;
                solenoid.SetSettings(settings, true);

                // Spoils one value locally, so the next check passes only if GetSettings reads the
                // values back from the device.
                settings.Cycle.OpenTime = 1;
                solenoid.GetSettings(settings);

                // GetSettings fills the object it is given, which is also the instance the device
                // holds as its current settings.
                Assert.Same(settings, solenoid.SolenoidDeviceSettings);
                Assert.Equal(300, settings.Cycle.OpenTime);
                Assert.Equal(700, settings.Cycle.ClosedTime);
                Assert.Equal(5, settings.Cycle.NumberOfCycles);
            }
        }

        [Fact]
        public void InertialMotorChannel_MovedToAPosition_AndJoggedByItsStep()
        {
            using (var motor = Connect<TCubeInertialMotor>("65000101", TCubeInertialMotor.RegisterDevice))
            {
                const InertialMotorStatus.MotorChannels channel = InertialMotorStatus.MotorChannels.Channel2;
                ulong done = 0;
                // The callback gets the command id that MoveTo returns and has already run by the
                // time MoveTo returns.
                ulong commandID = motor.MoveTo(channel, 1000, id => done = id);
                Assert.Equal(commandID, done);
                Assert.Equal(1000, motor.ChannelStatus(channel).Position);

                // Stepped mode moves by JogStep per jog: 1000 + 250 gives 1250, and a reverse jog
                // brings it back to 1000.
                motor.SetJogParameters(channel, new JogParams { JogMode = InertialMotorJogMode.Stepped, JogStep = 250, JogRate = 500, JogAcceleration = 1000 });
                motor.Jog(channel, InertialMotorJogDirection.Forward, null);
                Assert.Equal(1250, motor.GetPosition(channel));
                motor.Jog(channel, InertialMotorJogDirection.Reverse, null);
                Assert.Equal(1000, motor.Status[channel].Position);

                motor.SetJogParameters(channel, new JogParams { JogMode = InertialMotorJogMode.Continuous, JogStep = 250, JogRate = 500, JogAcceleration = 1000 });
                // In continuous mode the jog keeps running until Stop, so IsMoving is true in
                // between.
                motor.Jog(channel, InertialMotorJogDirection.Forward, null);
                Assert.True(motor.IsMoving());
                motor.Stop(channel);
                Assert.False(motor.IsMoving());
                // A rate one above DriveParams.StepRate_Max throws; JogMode is left at its default
                // here.
                Assert.Throws<DeviceParameterRangeException>(() => motor.SetJogParameters(channel, new JogParams { JogStep = 250, JogRate = DriveParams.StepRate_Max + 1, JogAcceleration = 1000 }));
            }
        }
    }
}
