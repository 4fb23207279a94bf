/*
 * Checks the NanoTrak and Quad panel code against devices created from a device list. Each test
 * writes the list, creates and connects a device by serial, wraps it in a panel model or a
 * settings view model, drives it, and reads the result back from the device. The settings tests
 * keep one order: set values on the device's NanoTrakDeviceSettings, load them into a view model
 * with GetSettings, edit the view model, write with PutSettings, then fetch the settings again to
 * see what reached the device. The device list file is named by a process-wide environment
 * variable, so the class sits in the NativeDevices collection, whose tests xUnit does not run in
 * parallel with one another.
 */
using System;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;
using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.TCube.QuadUI.Model;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The NanoTrak UI parts' models and view models on stand-in devices.
    /// </summary>
    [Collection("NativeDevices")]
    public class NanoTrakUITests
    {
        /// <summary>
        /// Writes the two serials the tests here connect to, one per line, into a temp file and
        /// points MOTIONCONTROL_DEVICES_FILE at it before the list is rebuilt. Each test calls this
        /// first because other classes in the same collection point the variable at their own
        /// files.
        /// </summary>
        private static void ListDevices()
        {
            string path = Path.Combine(Path.GetTempPath(), "NanoTrakUITests.devices");
            File.WriteAllLines(path, new[] { "57000001", "89000001" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", path);
            NativeModule.BuildDeviceList();
        }

        /// <summary>
        /// A do-nothing IEditableSource handed to the view models' constructors. Modified marks and
        /// busy-state changes from the settings pages are dropped, so the tests see only what
        /// GetSettings and PutSettings move.
        /// </summary>
        private class Owner : IEditableSource
        {
            public void MarkAsModified() { }
            public void SetBusyState(SettingsBaseViewModel vm, bool state) { }
        }

        [Fact]
        public void KCubeNanoTrakPanelModel_LatchTrackAndCirclePosition_ReadBack()
        {
            ListDevices();
            // Every test here keeps the same order: create by serial, connect, then build the
            // model or read the settings from the connected device.
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                var model = new KCubeNanoTrakModel(nanoTrak);

                // Each mode is read back through model.Status straight after SetMode, with no
                // wait, so the test expects the status to follow the call at once.
                model.SetMode(NanoTrakStatusBase.OperatingModes.Latch);
                Assert.Equal(NanoTrakStatusBase.OperatingModes.Latch, model.Status.OperatingMode);

                model.SetMode(NanoTrakStatusBase.OperatingModes.Tracking);
                Assert.Equal(NanoTrakStatusBase.OperatingModes.Tracking, model.Status.OperatingMode);

                // The circle is back in Latch before homing. With a home of (3.0, 7.0), HomeCircle
                // is expected to leave the circle there, so GetCirclePosition reads H = 3.0 and V
                // = 7.0.
                model.SetMode(NanoTrakStatusBase.OperatingModes.Latch);
                model.SetCircleHomePosition(new HVPosition(3.0, 7.0));
                model.HomeCircle();
                HVPosition position = model.GetCirclePosition();
                Assert.Equal(3.0, position.HPosition);
                Assert.Equal(7.0, position.VPosition);
            }
        }

        [Fact]
        public void KCubeNanoTrakJoystick_IncrementRangeOneBelowTheTop_KeepsTheRange()
        {
            ListDevices();
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                var model = new KCubeNanoTrakModel(nanoTrak);
                // Registers the model's joystick actions under this serial. FindAction then looks
                // one up by the key that MakeUniqueKey builds from the serial and the action name,
                // and the cast expects a FireAction.
                model.PopulateHidInputs("57000001");
                var increment = (FireAction)HidActionManager.Instance().FindAction(HidActionMapItem.MakeUniqueKey("57000001", "Increment Range"));

                // One below the model's top range of 14: two more would pass it.
                model.SetTIARange(KTIARangeParameters.KTIARange.Range11);
                // Execute returns false and GetTIARange still reports Range11, so a refused step
                // leaves the range as it was.
                Assert.False(increment.Execute());
                Assert.Equal(KTIARangeParameters.KTIARange.Range11, model.GetTIARange());
            }
        }

        [Fact]
        public void TrackingSettingsViewModel_ReadsDeviceTrackingSettings_WritesEditsBack()
        {
            ListDevices();
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                // The cast to IGenericKCubeNanoTrak exposes the settings object that the view
                // models read and write.
                INanoTrakDeviceSettings settings = ((IGenericKCubeNanoTrak)nanoTrak).NanoTrakDeviceSettings;
                // The GUI section is set as well, before GetSettings, so the tracking page loads
                // with known display units and calibration rather than whatever the device already
                // held.
                settings.GUI.RelativeCircleDisplayUnits = Thorlabs.MotionControl.GenericNanoTrakCLI.GUISettings.DisplayUnits.NTUnits;
                settings.GUI.RelativeCircleCalibration = 2.0;
                settings.Tracking.LoopGain = 600;
                settings.Tracking.UserDiameter = 1.5;
                settings.Tracking.CircleOscFrequency = 35.0;
                settings.Tracking.HorizontalPhaseCompensation = -29.0;

                var tracking = new TrackingSettingsViewModel(new Owner());
                // IsValid is checked first, so the value asserts run on a page that accepted the
                // loaded settings.
                tracking.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings);

                Assert.True(tracking.IsValid);
                Assert.Equal(600, tracking.LoopGain.Value);
                // The page holds UserDiameter as a decimal (1.5M) while the device settings take a
                // floating-point value (1.5), so the value is converted in each direction.
                Assert.Equal(1.5M, tracking.UserDiameter.Value);
                Assert.Equal(35.0, tracking.CircleOscFrequency.Value);
                Assert.Equal(-29.0, tracking.HorizontalPhaseCompensation.Value);

                // LoopGain is edited through its Value and UserDiameter through its
                // Parameter.Value, which covers both ways a page field is set: 600 becomes 1200
                // and 1.5 becomes 2.5.
                tracking.LoopGain.Value = 1200;
                tracking.UserDiameter.Parameter.Value = 2.5M;
                tracking.PutSettings(settings);

                // The settings are fetched again from the device so the asserts see what
                // PutSettings wrote. CircleOscFrequency was not edited and is expected to stay at
                // 35.0.
                INanoTrakDeviceSettings readBack = ((IGenericKCubeNanoTrak)nanoTrak).NanoTrakDeviceSettings;
                Assert.Equal(1200, readBack.Tracking.LoopGain);
                Assert.Equal(2.5, readBack.Tracking.UserDiameter);
                Assert.Equal(35.0, readBack.Tracking.CircleOscFrequency);
            }
        }
    
        [Fact]
        public void GUISettingsViewModel_FixedFactorOfZeroAndStoredMicrons_ShowsNanoTrakUnits()
        {
            ListDevices();
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                INanoTrakDeviceSettings settings = ((IGenericKCubeNanoTrak)nanoTrak).NanoTrakDeviceSettings;
                // Microns are stored with a calibration of 2.0, so only the fixed factor passed to
                // the constructor can move the page off microns.
                settings.GUI.RelativeCircleDisplayUnits = Thorlabs.MotionControl.GenericNanoTrakCLI.GUISettings.DisplayUnits.Microns;
                settings.GUI.RelativeCircleCalibration = 2.0;

                // A fixed factor of zero drops microns from the choice list.
                var gui = new GUISettingsViewModel(new Owner(), null, 0.0);
                // After loading, the stored Microns value is not among the table's choices. The
                // page therefore shows NTUnits, and ShowMicrons is false.
                gui.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings);

                Assert.False(gui.DisplayUnitsTable.ContainsKey(Thorlabs.MotionControl.GenericNanoTrakCLI.GUISettings.DisplayUnits.Microns));
                Assert.Equal(Thorlabs.MotionControl.GenericNanoTrakCLI.GUISettings.DisplayUnits.NTUnits, gui.RelativeCircleDisplayUnits);
                Assert.False(gui.ShowMicrons);
            }
        }

        [Fact]
        public void KCubeIOSettingsPage_ReadsDeviceRoutings_WritesEditsBack()
        {
            ListDevices();
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                var settings = (ThorlabsNanoTrakSettings)((IGenericKCubeNanoTrak)nanoTrak).NanoTrakDeviceSettings;
                // Both the routing and the CH1 range are set, but only the routing is edited
                // below. VOLTS150 surviving the write shows that PutSettings keeps fields that
                // were loaded and left unchanged.
                settings.IOSettings.SignalInputRoute = KIOSettings.SignalInputRoutings.X_CH1_Y_CH2;
                settings.IOSettings.HighVoltageOutputRange1 = KIOSettings.CH1HighVoltageRanges.VOLTS150;

                var page = new HighVoltageIOSettings2ViewModel(new Owner());
                page.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings);
                Assert.True(page.IsValid);
                Assert.Equal(KIOSettings.SignalInputRoutings.X_CH1_Y_CH2, page.SignalInputRouting);
                Assert.Equal(KIOSettings.CH1HighVoltageRanges.VOLTS150, page.CH1HighVoltageRange);

                page.SignalInputRouting = KIOSettings.SignalInputRoutings.NO_INPUT_OR_INPUT_DISABLED;
                page.PutSettings(settings);

                var readBack = (ThorlabsNanoTrakSettings)((IGenericKCubeNanoTrak)nanoTrak).NanoTrakDeviceSettings;
                Assert.Equal(KIOSettings.SignalInputRoutings.NO_INPUT_OR_INPUT_DISABLED, readBack.IOSettings.SignalInputRoute);
                Assert.Equal(KIOSettings.CH1HighVoltageRanges.VOLTS150, readBack.IOSettings.HighVoltageOutputRange1);
            }
        }

        [Fact]
        public void KCubeIOSettingsPages_LowVoltageEdits_WrittenBack()
        {
            ListDevices();
            using (var nanoTrak = KCubeNanoTrak.CreateKCubeNanoTrak("57000001"))
            {
                nanoTrak.Connect("57000001");
                var settings = (ThorlabsNanoTrakSettings)((IGenericKCubeNanoTrak)nanoTrak).NanoTrakDeviceSettings;
                // The starting values, ZeroTo5V and VOLTS75, differ from the edits made below, so
                // the read-back can only pass if those edits reach the device.
                settings.IOSettings.LowVoltageOutputRange = KIOSettings.LowVoltageRanges.ZeroTo5V;
                settings.IOSettings.LowVoltageOutputRouting = KIOSettings.LowVoltageOutputRoutings.VOLTS75;

                // The Input / Output page's first two sections, in the order ConfigSettingsViewModel
                // loads and writes them.
                var routings = new HighVoltageIOSettings2ViewModel(new Owner());
                var calibrations = new HighVoltageIOSettings1ViewModel(new Owner());
                routings.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings);
                calibrations.GetSettings(settings, DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings);
                routings.LowVoltageRange = KIOSettings.LowVoltageRanges.VOLTS100;
                routings.LowOutputRouting = KIOSettings.LowVoltageOutputRoutings.Off;
                // The writes run in the same order as the loads, so the calibrations page writes
                // last. The read-back expects that write to leave the routing page's low-voltage
                // edits in place.
                routings.PutSettings(settings);
                calibrations.PutSettings(settings);

                var readBack = (ThorlabsNanoTrakSettings)((IGenericKCubeNanoTrak)nanoTrak).NanoTrakDeviceSettings;
                Assert.Equal(KIOSettings.LowVoltageRanges.VOLTS100, readBack.IOSettings.LowVoltageOutputRange);
                Assert.Equal(KIOSettings.LowVoltageOutputRoutings.Off, readBack.IOSettings.LowVoltageOutputRouting);
            }
        }

        [Fact]
        public void QuadPanel_OperatingModeAndPositionDemandSet_DeviceReportsThem()
        {
            ListDevices();
            using (var quad = TCubeQuad.CreateTCubeQuad("89000001"))
            {
                quad.Connect("89000001");
                // The status view model is marked connected and updated from model.Status once
                // before any edit, so it starts from the device's state.
                var model = new TCubeQuadModel(quad);
                var status = new QuadStatusViewModel(model) { Connected = true };
                status.UpdateStatus(model.Status);

                // Setting ClosedLoop on the view model is expected to switch the device's mode,
                // which model.Status.Mode confirms below.
                status.ClosedLoop = true;
                model.SetPosition(new QuadPosition(2.5, -1.0));
                // A second UpdateStatus pulls the new mode and the demand (2.5, -1.0) into the
                // view model, so XDemandPosition reads 2.5.
                status.UpdateStatus(model.Status);

                Assert.Equal(QuadStatus.OperatingModes.ClosedLoop, model.Status.Mode);
                Assert.True(status.ClosedLoop);
                Assert.Equal(new QuadPosition(2.5, -1.0), model.GetDemandedPosition());
                Assert.Equal(2.5, status.XDemandPosition);
            }
        }
    }
}
