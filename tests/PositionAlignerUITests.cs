/*
 * Checks that the position aligner panel's tuner and status view models drive a connected aligner
 * and show its state. Each test gets a freshly connected aligner from Connect, wraps it in
 * KCubePositionAlignerModel and builds view models over that model. Setting view model properties
 * or running commands should change the device, and device status comes back as formatted strings.
 * The tests share the devices file, the environment variable and the default event logger, so they
 * rely on the collection running them one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The position aligner panel's model and status view model (004) on a stand-in KCube position
    /// aligner, joined as the panel's DisplayViewModel joins them (which itself names WPF types).
    /// </summary>
    [Collection("NativeDevices")]
    public class PositionAlignerUITests
    {
        private const string Serial = "69000101";

        /// <summary>
        /// Runs DeviceManagerCLITests' static constructor before any test here, so whatever
        /// process-wide setup it does is already in place.
        /// </summary>
        static PositionAlignerUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        /// <summary>
        /// Returns a connected aligner that the caller disposes; every test does this with a using
        /// block.
        /// </summary>
        private static KCubePositionAligner Connect()
        {
            string file = Path.Combine(Path.GetTempPath(), "PositionAlignerUITests.devices");
            // Rewrites the file on each call, so it lists only this serial.
            File.WriteAllLines(file, new[] { Serial });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            // The environment variable is set before the list is rebuilt, so the rebuild sees this
            // file.
            DeviceManagerCLI.BuildDeviceList();
            // Registration comes before CreateDevice so the factory can build this device type for
            // the serial.
            KCubePositionAligner.RegisterDevice();
            var aligner = (KCubePositionAligner)DeviceFactory.CreateDevice(Serial);
            aligner.Connect(Serial);
            return aligner;
        }

        /// <summary>
        /// Lets the tuner's OK command close its dialog when no window exists.
        /// </summary>
        private class Dialog : IDialogCloseFactory
        {
            public void CloseDialog() { }

            public void CancelDialog() { }
        }

        [Fact]
        public void FilterTuner_OkBeforeTheNextTick_SendsTheChosenFrequency()
        {
            using (KCubePositionAligner aligner = Connect())
            {
                var model = new KCubePositionAlignerModel(aligner);
                // Starts from 1000 so that reading 2000 afterwards can only come from the tuner's
                // value.
                aligner.SetNotchFilterparams(new PositionAlignerNotchFilterParameters { NotchFilterCenterFrequency = 1000 });
                var tuner = new FilterTunerViewModel(model) { DialogCloseFactory = new Dialog() };

                tuner.NotchFilterCenterFrequency1 = 2000;
                // OK runs straight after the edit, with no status update in between.
                tuner.ClickOKCommand.Execute(null);

                Assert.Equal(2000, aligner.GetNotchFilterparams().NotchFilterCenterFrequency);
            }
        }

        [Fact]
        public void StatusPanel_SwitchesOperatingMode_AndShowsPositionAndSumInVolts()
        {
            using (KCubePositionAligner aligner = Connect())
            {
                var model = new KCubePositionAlignerModel(aligner);
                // The configuration has to load from the settings file that the collection fixture
                // points at.
                Assert.NotNull(model.GetPositionAlignerConfiguration(Serial, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings));
                var status = new PositionAlignerStatusViewModel(model) { Connected = true };
                // Feeds every device status update into the view model, and that is what fills its
                // string properties.
                model.Device.StatusUpdate += (sender, e) => status.UpdateStatus(e.Status);

                // Setting the radio-style property switches the device's operating mode, which the
                // next line checks.
                status.ClosedLoop = true;
                Assert.Equal(PositionAlignerStatus.OperatingModes.ClosedLoop, aligner.Status.Mode);
                model.SetClosedLoopPosition(new XYPosition(2.5, -1.0));
                Assert.True(status.ClosedLoop);
                // Values are shown with a sign and four decimals plus " V", so 2.5 becomes
                // "+2.5000 V" and -1.0 becomes "-1.0000 V".
                Assert.Equal("+2.5000 V", status.XPositionDifferenceStr);
                Assert.Equal("-1.0000 V", status.YPositionDifferenceStr);
                Assert.Equal(string.Format("{0:+0.0000;-0.0000} V", aligner.Status.Sum), status.SumStr);

                status.PositionMonitoring = true;
                Assert.Equal(PositionAlignerStatus.OperatingModes.PositionMonitoring, aligner.Status.Mode);
                status.OpenLoop = true;
                Assert.Equal(PositionAlignerStatus.OperatingModes.OpenLoop, aligner.Status.Mode);
                Assert.True(status.OpenLoop);
            }
        }

        [Fact]
        public void PositionDemand_OutsideTheDemandRange_RefusedAndLogged()
        {
            using (KCubePositionAligner aligner = Connect())
            {
                var model = new KCubePositionAlignerModel(aligner);
                // Sets a valid demand first, so there is a known value to compare against after
                // the refused one.
                model.SetPosition(new XYPosition(1.0, 2.0));
                var errors = new List<EventLoggerEntry>();
                // Collects the entries from every change and treats null arguments or lists as
                // empty.
                EventHandler<EventListChangeEventArgs> handler = (sender, e) => errors.AddRange(e?.EventList ?? new List<EventLoggerEntry>());
                EventLogManager.DefaultLogger.EventListChanged += handler;
                // The finally block removes the handler from the shared logger even if SetPosition
                // throws.
                try
                {
                    model.SetPosition(new XYPosition(10.5, 0));
                }
                finally
                {
                    EventLogManager.DefaultLogger.EventListChanged -= handler;
                }

                // The refused demand leaves the earlier demand in place.
                Assert.Equal(new XYPosition(1.0, 2.0), model.GetDemandedPosition());
                Assert.Contains(errors, entry => entry.Type == EventCatagory.Error && entry.EventID == Serial);
            }
        }
    }
}
