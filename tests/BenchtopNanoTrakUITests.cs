using System;
using System.IO;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Model;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The benchtop NanoTrak panel's model and status view model on a stand-in device.
    /// </summary>
    [Collection("NativeDevices")]
    public class BenchtopNanoTrakUITests
    {
        [Fact]
        public void BenchtopNanoTrakPanel_LatchAndTrackButtons_SetDeviceMode()
        {
            string path = Path.Combine(Path.GetTempPath(), "BenchtopNanoTrakUITests.devices");
            File.WriteAllLines(path, new[] { "22000001" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", path);
            NativeModule.BuildDeviceList();
            using (var nanoTrak = BenchtopNanoTrak.CreateBenchtopNanoTrak("22000001"))
            {
                nanoTrak.Connect("22000001");
                var model = new BenchtopNanoTrakModel(nanoTrak);
                var connection = new ConnectionState();
                connection.SetState(ThorlabsConnectionManager.ConnectionStates.Connected);
                var status = new NanoTrakStatusViewModel(connection, model, new RangeViewModel(TIARangeParameters.TIARange.Range3nA));
                // This first refresh loads the device's starting state before any flag is changed.
                status.UpdateStatus(model.Status);

                status.Tracking = true;
                status.UpdateStatus(model.Status);
                Assert.Equal(NanoTrakStatusBase.OperatingModes.TrackAB, ((NanoTrakStatusBase)model.Status).OperatingMode);
                Assert.True(status.Tracking);

                // Latch is set after Tracking, so the second assertion shows the mode switching
                // from TrackAB to Latch.
                status.Latch = true;
                status.UpdateStatus(model.Status);
                Assert.Equal(NanoTrakStatusBase.OperatingModes.Latch, ((NanoTrakStatusBase)model.Status).OperatingMode);
                Assert.True(status.Latch);
            }
        }
    }
}
