/*
 * Checks the DLL copy utility's model and view model: building the library file list for chosen
 * device types, and checking a device type against a source folder. Each test instance gets its
 * own empty temp folder named by a new GUID, and Dispose deletes it recursively after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Thorlabs.MotionControl.Kinesis.DLLutility.Model;
using Thorlabs.MotionControl.Kinesis.DLLutility.ViewModels;
using Xunit;

namespace MotionControl.Tests
{
    public class DLLUtilityTests : IDisposable
    {
        private readonly string _source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_source, true);
        }

        private DeviceType Device(string name)
        {
            // Single throws if no device type, or more than one, has this display name, so a
            // renamed or duplicated entry fails here.
            return new DeviceTypeCollection().Devices.Single(item => item.DisplayName == name);
        }

        [Fact]
        public void BuildFileList_ListsChosenDeviceTypesLibrariesOnce()
        {
            // A HashSet gathers the names, so libraries shared by both device types are counted
            // once and 13 is the size of the union.
            var files = new HashSet<string>();
            Device("KCube DC Servo").BuildFileList(DLLCopyUtility.ProjectTypes.Net, files);
            Device("TCube DC Servo").BuildFileList(DLLCopyUtility.ProjectTypes.Net, files);

            Assert.Equal(13, files.Count);
            Assert.Contains("Thorlabs.MotionControl.KCube.DCServoCLI.dll", files);
            Assert.Contains("Thorlabs.MotionControl.TCube.DCServo.dll", files);
            Assert.Contains("Thorlabs.MotionControl.GenericMotorCLI.dll", files);
            // The UI library is left out for the .Net project type.
            Assert.DoesNotContain("Thorlabs.MotionControl.KCube.DCServoUI.dll", files);
        }

        [Fact]
        public void VerifyDevice_AvailableOnlyWithNativeLibraryInSource()
        {
            // Selected starts true so the test can see VerifyDevice clear it when the library is
            // missing.
            var viewModel = new DeviceTypeViewModel(null, Device("KCube Solenoid")) { Selected = true };
            Assert.False(viewModel.VerifyDevice(_source));
            Assert.False(viewModel.Selected);

            // An empty file with the library's name is enough for the check to pass.
            File.WriteAllText(Path.Combine(_source, "Thorlabs.MotionControl.KCube.Solenoid.dll"), "");
            Assert.True(viewModel.VerifyDevice(_source));
        }
    }
}
