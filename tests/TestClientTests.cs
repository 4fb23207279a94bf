/*
 * Checks the test client's free-form message view model and its device functions view model.
 * Output turns every item into a "type text" line and drops any data or exception, so tests can
 * assert on text alone. Store accepts every message. The device test lists a servo through a
 * devices file named in an environment variable, then creates and connects it and invokes its
 * IsConnected property through DeviceViewModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The test client's device functions model over a stand-in T-Cube DC servo.
    /// </summary>
    [Collection("NativeDevices")]
    public class TestClientTests
    {
        private const string Serial = "83000102";

        /// <summary>
        /// Runs DeviceManagerCLITests' static constructor first, so its process-wide setup is in
        /// place before these tests.
        /// </summary>
        static TestClientTests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        private class Output : IOutputView
        {
            public readonly List<string> Lines = new List<string>();

            /// <summary>
            /// An item of type Response with text "Property IsConnected returned True" becomes the
            /// line asserted at the end of the device test.
            /// </summary>
            public void AddItem(OutputViewModel.OutputTypes outputType, string text) => Lines.Add(outputType + " " + text);

            /// <summary>
            /// This overload and the next two forward to the plain form, so extra data and
            /// exceptions never reach Lines.
            /// </summary>
            public void AddItem(OutputViewModel.OutputTypes outputType, string text, Dictionary<string, object> data) => AddItem(outputType, text);

            public void AddItem(OutputViewModel.OutputTypes outputType, string text, Exception ex) => AddItem(outputType, text);

            public void AddItem(OutputViewModel.OutputItem item) => AddItem(item.OutputType, item.Text);
        }

        private class Store : IFreeMessageOwner
        {
            public bool StoreMessage(MessageBase message) => true;
        }

        [Fact]
        public void FreeMessage_OtherMessageType_ShowsTheNewMessage()
        {
            var freeMessage = new FreeMessageViewModel(new Store(), null, new Output());
            freeMessage.Initialize();
            // Captures the display string before the type changes, for comparison afterwards.
            string header = freeMessage.OutputDisplayString;

            // Changing the type replaces Message, so the new message's text must differ from the
            // old one and become the shown string.
            freeMessage.MessageType = MessageBase.MessageTypes.SimpleData;

            Assert.NotEqual(header, freeMessage.Message.OutputDisplayString());
            Assert.Equal(freeMessage.Message.OutputDisplayString(), freeMessage.OutputDisplayString);
        }

        [Fact]
        public void StandInDevice_Listed_Created_And_Property_Invoked()
        {
            string file = Path.Combine(Path.GetTempPath(), "TestClientTests.devices");
            // Unlike the aligner tests' file, this line carries two more fields after the serial.
            File.WriteAllLines(file, new[] { Serial + " 1 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            // Confirms the serial is listed before the factory is asked for it.
            Assert.Contains(Serial, DeviceManagerCLI.GetDeviceList());

            // Registration comes before CreateDevice so the factory can build this type.
            TCubeDCServo.RegisterDevice();
            using (var servo = (TCubeDCServo)DeviceFactory.CreateDevice(Serial))
            {
                servo.Connect(Serial);
                var output = new Output();
                var device = new DeviceViewModel(servo, output);

                // InitializeTests must succeed and expose IsConnected among the device elements.
                Assert.True(device.InitializeTests());
                Assert.Contains("IsConnected", device.AllDeviceElements.Keys);

                // Selecting a property name should give a PropertyDetailsViewModel, and its invoke
                // command writes the property's value to the output.
                device.SelectedElementName = "IsConnected";
                Assert.IsType<PropertyDetailsViewModel>(device.MethodDetails);
                device.MethodDetails.ClickInvokeCommand.Execute(null);

                Assert.Contains("Response Property IsConnected returned True", output.Lines);
            }
        }
    }
}
