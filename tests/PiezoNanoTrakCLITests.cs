/*
 * Tests for the piezo controller, NanoTrak and related K-Cube and T-Cube drivers, run against
 * device entries read from a temporary list file. Each test first rewrites that file and rebuilds
 * the device list, then connects to one serial number and checks values read back from the device
 * or its status. Voltages and positions are compared with a tolerance of one count, because the
 * device stores them as counts rather than exact decimals. The class joins the "NativeDevices"
 * xUnit collection. Tests in one collection never run in parallel, which matters here because the
 * list file's environment variable and the built device list are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.Benchtop.PiezoCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;
using Thorlabs.MotionControl.TCube.PiezoCLI;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Runs against the device stand-in, listing its devices before each device is connected.
    /// </summary>
    [Collection("NativeDevices")]
    public class PiezoNanoTrakCLITests
    {
        /// <summary>
        /// One count of a 75 V full scale split into 32767 steps, about 0.00229 V. This is the
        /// tolerance for every voltage read-back in this class.
        /// </summary>
        private const decimal VoltageResolution = 75M / 32767M;

        /// <summary>
        /// The list is written to the same temp file and rebuilt before every connection, so a test
        /// never depends on what an earlier test left behind. The environment variable must be set
        /// before BuildDeviceList, which reads the file it names.
        /// </summary>
        private static void ListDevices()
        {
            string path = Path.Combine(Path.GetTempPath(), "PiezoNanoTrakCLITests.devices");
            File.WriteAllLines(path, new[] { "81000001", "81000002", "81000003", "81000004", "22000001", "71000001 3", "59000001", "57000001", "69000001", "89000001" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", path);
            NativeModule.BuildDeviceList();
        }

        /// <summary>
        /// Shared by the generic piezo tests: lists the devices, then connects to the given serial
        /// number. Disposing the returned object is left to the caller's using block.
        /// </summary>
        private static ThorlabsGenericPiezoCLI Piezo(string serialNo)
        {
            ListDevices();
            var piezo = new ThorlabsGenericPiezoCLI();
            piezo.Connect(serialNo);
            return piezo;
        }

        /// <summary>
        /// Every generic NanoTrak test connects to the one NanoTrak entry in the list, serial
        /// 22000001.
        /// </summary>
        private static ThorlabsGenericNanoTrakCLI NanoTrak()
        {
            ListDevices();
            var nanoTrak = new ThorlabsGenericNanoTrakCLI();
            nanoTrak.Connect("22000001");
            return nanoTrak;
        }

        [Fact]
        public void OutputVoltage_Set_ReadBackWithinOneCount()
        {
            using (var piezo = Piezo("81000001"))
            {
                piezo.SetOutputVoltage(12.34M);

                // The value is checked in two places: the direct getter and the status snapshot.
                // Both must fall within one count of 12.34 V.
                Assert.InRange(piezo.GetOutputVoltage(), 12.34M - VoltageResolution, 12.34M + VoltageResolution);
                Assert.InRange(piezo.Status.Voltage, 12.34M - VoltageResolution, 12.34M + VoltageResolution);
                Assert.Equal(75M, piezo.GetMaxOutputVoltage());
            }
        }

        [Fact]
        public void OutputVoltage_AboveMaximum_RefusedAndOutputKept()
        {
            using (var piezo = Piezo("81000001"))
            {
                piezo.SetOutputVoltage(30M);

                // A value just above the 75 V maximum must throw. The exception must carry the
                // device's serial number, and the earlier 30 V output must stay in place.
                var e = Assert.Throws<DeviceParameterRangeException>(() => piezo.SetOutputVoltage(75.5M));
                Assert.Equal("81000001", e.DeviceID);
                Assert.InRange(piezo.GetOutputVoltage(), 30M - VoltageResolution, 30M + VoltageResolution);
            }
        }

        [Fact]
        public void MaxOutputVoltage_Lowered_ScalesTheSameCounts()
        {
            using (var piezo = Piezo("81000003"))
            {
                piezo.SetOutputVoltage(60M);
                // The output is held as counts, not volts. At 60 V of 75 V the counts are 80% of
                // full scale. Lowering the maximum to 37.5 V keeps those counts, so the output now
                // reads 37.5 × 0.8 = 30 V and the travel still reads 80%.
                piezo.SetMaxOutputVoltage(37.5M);

                Assert.InRange(piezo.GetOutputVoltage(), 30M - VoltageResolution, 30M + VoltageResolution);
                Assert.InRange(piezo.GetPercentageTravel(), 79.99M, 80.01M);
                // 151 V is above the highest maximum the device accepts, so changing the limit is
                // refused too.
                Assert.Throws<DeviceParameterRangeException>(() => piezo.SetMaxOutputVoltage(151M));
            }
        }

        [Fact]
        public void SetZero_ZeroesOutputAndMarksZeroed()
        {
            using (var piezo = Piezo("81000001"))
            {
                piezo.SetOutputVoltage(20M);
                piezo.SetZero();

                // An exact 0 is expected rather than a range, because zero is exactly one count.
                Assert.Equal(0M, piezo.GetOutputVoltage());
                Assert.True(piezo.Status.IsZeroed);
                // SetZero has to finish before it returns: the status shows zeroed and no longer
                // zeroing.
                Assert.False(piezo.Status.IsZeroing);
            }
        }

        [Fact]
        public void Position_WithoutPositionSensor_Refused()
        {
            using (var piezo = Piezo("81000001"))
            {
                // This serial reports no travel, so a position request of any size is out of
                // range. The available modes must then exclude Position.
                Assert.Equal(0M, piezo.GetMaxTravel());
                Assert.Throws<DeviceParameterRangeException>(() => piezo.SetPosition(1M));
                Assert.Equal(DeviceUnitsModes(false), piezo.GetAvailableModes());
            }
        }

        /// <summary>
        /// Builds the expected display-mode flags: Voltage and Percentage always, plus Position
        /// only when the device has a position sensor.
        /// </summary>
        private static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes DeviceUnitsModes(bool position)
        {
            var modes = Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Voltage | Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Percentage;
            return position ? modes | Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Position : modes;
        }

        [Fact]
        public void Jog_OpenLoop_StepsVoltageBySettingsStepAndStopsAtMaximum()
        {
            using (var piezo = Piezo("81000002"))
            {
                // Jogging in voltage steps depends on open-loop mode, set before the jog steps and
                // the starting voltage.
                piezo.SetPositionControlMode(PiezoControlModeTypes.OpenLoop);
                piezo.SetJogSteps(new ControlSettings.JogStepStruct { VoltageStepSize = 2.5M, PercentageStepSize = 1M, PositionStepSize = 1M });
                piezo.SetOutputVoltage(10M);

                piezo.Jog(ControlSettings.PiezoJogDirection.Forward);
                // A forward jog adds the 2.5 V step from the jog settings: 10 + 2.5 = 12.5 V.
                Assert.InRange(piezo.GetOutputVoltage(), 12.5M - VoltageResolution, 12.5M + VoltageResolution);

                // The 100 V step would reach 112.5 V, but the output stops at the 75 V maximum,
                // which is checked as an exact value.
                piezo.Jog(100M, ControlSettings.PiezoJogDirection.Forward);
                Assert.Equal(75M, piezo.GetOutputVoltage());
            }
        }

        [Fact]
        public void PiezoDeviceSettings_ControlSection_ReachesDeviceJogSteps()
        {
            using (var piezo = Piezo("81000001"))
            {
                // The settings object is changed in place and not written back explicitly. The
                // test expects the Control section's change to reach the device's jog steps
                // directly.
                PiezoDeviceSettings settings = piezo.PiezoDeviceSettings;
                settings.Control.VoltageStepSize = 0.7M;
                settings.Display.DisplayIntensity = 70000;

                Assert.Equal(0.7M, piezo.GetJogSteps().VoltageStepSize);
                // The expected 4464 equals 70000 − 65536. The intensity read back is therefore the
                // value cut to 16 bits, not the 70000 that was set.
                Assert.Equal(4464, settings.Display.DisplayIntensity);
                // The property list shows the step as text under its display name.
                Assert.Equal("0.7", settings.Control.PropertyList()["Voltage Step Size"]);
            }
        }

        [Fact]
        public void NanoTrak_TrackingModes_ReportedThroughStatusBits()
        {
            using (var nanoTrak = NanoTrak())
            {
                nanoTrak.SetMode(NanoTrakStatus.OperatingModes.HorizontalTracking);
                // Each mode change is checked through the status, which is decoded from status
                // bits rather than read from a stored setting. Horizontal tracking also sets the
                // TrackingAOnly bit.
                Assert.Equal(NanoTrakStatus.OperatingModes.HorizontalTracking, nanoTrak.Status.OperatingMode);
                Assert.True(nanoTrak.Status.TrackingAOnly);

                nanoTrak.SetMode(NanoTrakStatus.OperatingModes.Tracking);
                Assert.Equal(NanoTrakStatus.OperatingModes.Tracking, nanoTrak.Status.OperatingMode);

                nanoTrak.SetMode(NanoTrakStatus.OperatingModes.Latch);
                Assert.Equal(NanoTrakStatus.OperatingModes.Latch, nanoTrak.Status.OperatingMode);
                Assert.True(nanoTrak.Status.Valid);
            }
        }

        [Fact]
        public void NanoTrak_CircleHomedToHomePosition_OffSquareRefused()
        {
            using (var nanoTrak = NanoTrak())
            {
                // (3, 4) lies inside the accepted square, so homing the circle moves it there
                // exactly.
                nanoTrak.SetCircleHomePosition(new HVPosition(3.0, 4.0));
                nanoTrak.HomeCircle();
                HVPosition position = nanoTrak.GetCirclePosition();
                Assert.Equal(3.0, position.HPosition);
                Assert.Equal(4.0, position.VPosition);

                // 10.5 is outside the accepted range for H, so it is refused. The earlier home
                // position of 3 must stay unchanged.
                Assert.Throws<DeviceParameterRangeException>(() => nanoTrak.SetCircleHomePosition(new HVPosition(10.5, 4.0)));
                Assert.Equal(3.0, nanoTrak.GetCircleHomePosition().HPosition);
            }
        }

        [Fact]
        public void NanoTrak_CircleParameters_UserDiameterSetAndRangeModeShowsAutoRanging()
        {
            using (var nanoTrak = NanoTrak())
            {
                // A user-defined diameter takes effect as given, seen both from the parameters and
                // from the status.
                nanoTrak.SetCircleParams(new CircleParameters { Mode = CircleParameters.CircleDiameterModes.UserDefined, Diameter = 2.5 });
                Assert.Equal(2.5, nanoTrak.GetCircleParams().Diameter);
                Assert.Equal(2.5, nanoTrak.Status.CircleDiameter);

                nanoTrak.SetTIARangeMode(TIARangeParameters.TIARangeModes.Auto, TIARangeParameters.OddOrEven.Odd);
                Assert.True(nanoTrak.Status.AutoRanging);
                Assert.Equal(TIARangeParameters.OddOrEven.Odd, nanoTrak.GetTIArangeParams().ChangeToOddOrEven);

                // Passing null for odd/even on the switch to manual keeps the earlier Odd choice,
                // as the last check shows.
                nanoTrak.SetTIARangeMode(TIARangeParameters.TIARangeModes.Manual, null);
                Assert.False(nanoTrak.Status.AutoRanging);
                Assert.Equal(TIARangeParameters.OddOrEven.Odd, nanoTrak.GetTIArangeParams().ChangeToOddOrEven);
            }
        }

        [Fact]
        public void SetTrackingModeParameters_Verify_AcceptsTrackingThroughCircleMoveOnly()
        {
            var parameters = new SetTrackingModeFunctionParameters();
            // A freshly built parameter object must pass Verify, so its default mode counts as
            // valid.
            Assert.True(SetTrackingModeFunctionParameters.Verify(parameters, null));

            parameters.Mode = NanoTrakStatus.OperatingModes.CircleMove;
            Assert.True(SetTrackingModeFunctionParameters.Verify(parameters, null));

            parameters.Mode = NanoTrakStatus.OperatingModes.Latch;
            // Modes from Tracking through CircleMove are accepted; Latch is not.
            Assert.False(SetTrackingModeFunctionParameters.Verify(parameters, null));
        }

        [Fact]
        public void SetTrackingModeParameters_Collection_RoundTripsAndDefaultsToTracking()
        {
            var parameters = new SetTrackingModeFunctionParameters { Mode = NanoTrakStatus.OperatingModes.VerticalTracking };
            Dictionary<string, object> collection = parameters.CreateCollection();
            // The mode is stored in the collection as the integer value of the enum, 5 for
            // VerticalTracking.
            Assert.Equal(5, collection["Mode"]);

            var read = new SetTrackingModeFunctionParameters { Mode = NanoTrakStatus.OperatingModes.Latch };
            // Reading starts from Latch, so a match proves the value came from the collection.
            read.PopulateFromCollection(collection);
            Assert.Equal(NanoTrakStatus.OperatingModes.VerticalTracking, read.Mode);

            // An empty collection does not keep the current mode; it resets to Tracking.
            read.PopulateFromCollection(new Dictionary<string, object>());
            Assert.Equal(NanoTrakStatus.OperatingModes.Tracking, read.Mode);
        }

        [Fact]
        public void BenchtopPiezoChannel_ClosedLoopPositionSet_ReadBackAndOutOfTravelRefused()
        {
            // The benchtop piezo is created through its own factory method and connected with the
            // same serial number it was created from.
            ListDevices();
            using (var piezo = BenchtopPiezo.CreateBenchtopPiezo("71000001"))
            {
                piezo.Connect("71000001");
                // Channels are reached by index on the controller. Index 2 is cast to PiezoChannel
                // to use the per-channel calls.
                var channel = (PiezoChannel)piezo[2];
                channel.SetPositionControlMode(PiezoControlModeTypes.CloseLoop);
                channel.SetPosition(12.5M);

                // Closed-loop position uses a tolerance of one count of 20 over 32767 steps, and
                // 20.5 lies beyond that 20.
                Assert.InRange(channel.GetPosition(), 12.5M - 20M / 32767M, 12.5M + 20M / 32767M);
                Assert.True(channel.Status.IsClosedLoop);
                Assert.Throws<DeviceParameterRangeException>(() => channel.SetPosition(20.5M));
                // Index 4 gives null rather than throwing.
                Assert.Null(piezo[4]);
            }
        }

        [Fact]
        public void TCubePiezoSettings_SavedToDeviceAndLoadedBack()
        {
            using (var piezo = Piezo("81000002"))
            {
                // The settings object is built for this serial number with the arguments "TPZ001"
                // and 81. The same arguments are used again below, so the read-back fills an
                // identical fresh object.
                var settings = ThorlabsTCubePiezoSettings.GetSettings("TPZ001", "81000002", 81);
                settings.Control.VoltageStepSize = 1.5M;
                // The false argument is passed unchanged. The check that follows expects the step
                // to reach the device's jog steps.
                piezo.SetSettings(settings, false);
                Assert.Equal(1.5M, piezo.GetJogSteps().VoltageStepSize);

                var loaded = ThorlabsTCubePiezoSettings.GetSettings("TPZ001", "81000002", 81);
                // GetSettings fills the given object from the device, so 1.5 here comes from the
                // device, not from the first object.
                piezo.GetSettings(loaded);
                Assert.Equal(1.5M, loaded.Control.VoltageStepSize);
            }
        }

        [Fact]
        public void KCubeStrainGauge_ReadingFollowsDisplayModeAndZeroing()
        {
            ListDevices();
            using (var gauge = KCubeStrainGauge.CreateKCubeStrainGauge("59000001"))
            {
                gauge.Connect("59000001");
                gauge.SetDisplayMode(DisplayModeSettings.TSGDisplayModes.Voltage);
                // The reading is zeroed after voltage display is chosen. It is expected to be
                // exactly 0 in that mode, with the zeroed flag set.
                gauge.SetZero();

                Assert.Equal(DisplayModeSettings.TSGDisplayModes.Voltage, gauge.Status.ReadingMode);
                Assert.Equal(0M, gauge.Status.Reading);
                Assert.True(gauge.Status.IsZeroed);
                Assert.Equal(20M, gauge.GetMaxTravel());
            }
        }

        [Fact]
        public void KCubeNanoTrak_RangeSetAndSignalRead_OutOfRangeRefused()
        {
            ListDevices();
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                // The mode and range calls go through the IGenericKCubeNanoTrak interface.
                IGenericKCubeNanoTrak kCube = nanoTrak;
                kCube.SetMode(NanoTrakStatusBase.OperatingModes.TrackA);
                kCube.SetTIARange(KTIARangeParameters.KTIARange.Range3);

                // TrackA is reported back through the status as HorizontalTracking, not TrackA.
                Assert.Equal(NanoTrakStatusBase.OperatingModes.HorizontalTracking, kCube.Status.OperatingMode);
                Assert.Equal(KTIARangeParameters.KTIARange.Range3, (KTIARangeParameters.KTIARange)kCube.Status.Reading.SelectedRange);
                // Compared to 12 decimal places, because the absolute reading is a double of about
                // 1e-7.
                Assert.Equal(100e-9, kCube.Status.Reading.AbsoluteReading, 12);
                kCube.SetTIARange(KTIARangeParameters.KTIARange.Range4);
                Assert.Equal(60.241, kCube.Status.Reading.RelativeReading, 3);
                // 16 is cast into the enum but is outside the accepted ranges, so the call throws.
                Assert.Throws<DeviceParameterRangeException>(() => kCube.SetTIARange((KTIARangeParameters.KTIARange)16));
            }
        }

        [Fact]
        public void KCubeNanoTrak_XYScan_HoldsTheSignalAtEachPointAndReportsScanningWhileItRuns()
        {
            ListDevices();
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                ((IGenericKCubeNanoTrak)nanoTrak).SetTIARange(KTIARangeParameters.KTIARange.Range5);
                var scanning = new List<bool>();
                // Every scanning-state event is recorded. Exactly one start and one stop are
                // expected by the end.
                nanoTrak.ScanningUpdate += (sender, isScanning) => scanning.Add(isScanning);
                Assert.False(nanoTrak.IsXYScanning());

                nanoTrak.RequestXYScan();
                Assert.True(nanoTrak.IsXYScanning());
                // Waits up to 10 seconds for the first scan line to become available. The test
                // fails if it never does.
                Assert.True(SpinWait.SpinUntil(() => nanoTrak.IsXYScanLineAvailable(0), 10000));
                // The status is refreshed after the scan. The assertions that follow expect the
                // finished scan to show there as not scanning, along with its stop event.
                nanoTrak.RequestStatus();

                Assert.False(nanoTrak.IsXYScanning());
                Assert.Equal(new[] { true, false }, scanning);
                // The 100 nA peak, as 255ths of Range5's 500 nA: the scanner panel's autoscale reads it back as 100 nA.
                XYScanLine peak = nanoTrak.GetXYScanLine(48);
                Assert.Equal(KTIARangeParameters.KTIARange.Range5, peak.TIARange);
                // 100 nA out of 500 nA, on a scale of 255, gives 100 / 500 × 255 = 51, so 50 to 52
                // allows one step either way.
                Assert.InRange(peak.ScanData[48], 50, 52);
                Assert.True(peak.ScanData[48] > nanoTrak.GetXYScanLine(0).ScanData[0] + 40);
            }
        }
    }
}
