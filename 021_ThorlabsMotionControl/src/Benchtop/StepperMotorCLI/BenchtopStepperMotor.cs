using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    /// <summary>
    /// Allow us to create either a 40 or 70 instance depending on the serial number
    /// </summary>
    public partial class BenchtopStepperMotor : ThorlabsGenericCoreDeviceCLI, IGenericRackDevice
    {
        // Create shorthands for both valid values of Device Prefix
        public static readonly unsafe int DevicePrefix40 = *NativeMethods.BenchtopStepperPrefix40;
        /// <summary>
        /// Both prefixes are read once from native memory when the type is first initialised.
        /// </summary>
        public static readonly unsafe int DevicePrefix70 = *NativeMethods.BenchtopStepperPrefix70;

        // This Dictionary holds each stepper motor channel interface, keyed by the Identify 
        private Dictionary<short, StepperMotorChannel> _stepperMotorChannel = new Dictionary<short, StepperMotorChannel>();

        private NativeCoreDevicePtr _coreDevice;

        #region Public members

        /// <summary>
        /// Returns the supported devices for benchtop3ch stepper motor
        /// </summary>
        public static unsafe List<int> SupportedDevices()
        {
            // Lists the two device prefixes this class registers for with the device factory.
            List<int> list = new List<int>();
            list.Add(*NativeMethods.BenchtopStepperPrefix40);
            list.Add(*NativeMethods.BenchtopStepperPrefix70);
            return list;
        }

        /// <summary>
        /// Unregisters the device for all supported devices by this class.
        /// </summary>
        public static List<int> UnregisterDevice()
        {
            // Unregisters every supported prefix and returns the same list, so callers can see
            // which prefixes were removed.
            List<int> list = SupportedDevices();
            foreach (int sup_device in list)
            {
                DeviceFactory.UnregisterDevice(sup_device);
            }
            return list;
        }

        /// <summary>
        /// Generic Device Creator for the Thorlabs Device Factory
        /// </summary>
        /// <param name="devicePrefix">The device prefix.</param>
        /// <param name="serialNo">The serial no.</param>
        /// <returns></returns>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            // The devicePrefix argument is ignored; the prefix is always derived again from the
            // serial number.
            return CreateBenchtopStepperMotor(serialNo);
        }

        public static BenchtopStepperMotor CreateBenchtopStepperMotor(string serialNo)
        {
            // Throws FormatException for a non-numeric serial and OverflowException beyond Int32
            // range.
            int serNo = Int32.Parse(serialNo);

            // We can tell whether we have a 40 or 70 so we determine which prefix we need
            return new BenchtopStepperMotor(serialNo, serNo / 1000000);
        }

        public virtual IGenericDeviceCLI this[short index]
        {
            get
            {
                // Returns null rather than throwing for an unknown channel key.
                return _stepperMotorChannel.ContainsKey(index) ? _stepperMotorChannel[index] : null;
            }
        }

        /// <summary>
        /// Gets the channel count.
        /// </summary>
        /// <value>The channel count.</value>
        public virtual short ChannelCount
        {
            get
            {
                // The count is the number of channels stored in the dictionary, not a fixed
                // hardware number.
                return (short)this._stepperMotorChannel.Count;
            }
        }

        /// <summary>
        /// Returns whether the device uses actuators
        /// </summary>
        public override bool UsesActuators
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is device busy. Until we get a generic interface for checking the device status
        /// we will explicitly check the IsDeviceBusy of each item controlled by this instance
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is device busy; otherwise, <c>false</c>.
        /// </value>
        public override bool IsDeviceBusy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Here we go through each channel and check
                foreach (StepperMotorChannel channel in this._stepperMotorChannel.Values)
                {
                    // The device counts as busy as soon as any one channel is busy; with no
                    // channels it is never busy.
                    if (channel.IsDeviceBusy)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the instance of a stepper motor channel
        /// </summary>
        public StepperMotorChannel GetChannel(short channel)
        {
            return this._stepperMotorChannel.ContainsKey(channel) ? this._stepperMotorChannel[channel] : null;
        }

        /// <summary>Releases all resources used by this <see cref="BenchtopStepperMotor"/>.</summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Channels are disposed before the core device they belong to, and then the
                    // base cleans up in the finally.
                    foreach (KeyValuePair<short, StepperMotorChannel> cpl in this._stepperMotorChannel)
                    {
                        if (cpl.Value != null)
                        {
                            cpl.Value?.Dispose();
                        }
                    }

                    _coreDevice?.Dispose();
                }
                finally
                {
                    // Always let the base class tidy up as well
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion Public members

        /// <summary>
        /// Helper class to hold references to native Core Device pointers
        /// </summary>
        class NativeCoreDevicePtr : NativeHandleWrapperBase
        {
            /// <summary>
            /// The base wrapper takes over the core device pointer and its release.
            /// </summary>
            unsafe public NativeCoreDevicePtr(std.NativeCoreDeviceRef* ptr) : base(ptr) { }
        }
    }
}
