/*
 * Exposes the benchtop stepper controller's device prefixes and registers a device creator for
 * each supported prefix. On connect, it opens the controller first, then one channel object for
 * each valid bay. Channels are kept in a map keyed by bay number, so a repeated connect skips bays
 * it already holds. Comms status and device type are fixed values.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    /// <summary>
    /// The device type prefixes of the benchtop stepper motor controllers.
    /// </summary>
    public static class BenchtopStepperMotorCLI
    {
        public static readonly int DevicePrefix40 = BenchtopStepperMotor.DevicePrefix40;
        public static readonly int DevicePrefix70 = BenchtopStepperMotor.DevicePrefix70;
    }

    public partial class BenchtopStepperMotor
    {
        private const short MaxChannels = 3;

        protected BenchtopStepperMotor(string serialNo, int devicePrefix)
        {
            SerialNo = serialNo;
        }

        /// <summary>
        /// Registers every supported prefix with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
            }
            return list;
        }

        /// <summary>
        /// Connects the controller and each channel its bays hold.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // Bays 1 to MaxChannels, that is 1 to 3, are checked. A bay is skipped when it is not
            // valid or when an earlier Connect already added its channel, so repeated calls add no
            // duplicate entries.
            for (short channel = 1; channel <= MaxChannels; channel++)
            {
                if (IsBayValid(channel) && !_stepperMotorChannel.ContainsKey(channel))
                {
                    // The bay number is passed as both constructor arguments, and the channel is
                    // connected before it goes into the map.
                    StepperMotorChannel stepperMotorChannel = new StepperMotorChannel(channel, channel);
                    stepperMotorChannel.Connect(serialNo);
                    _stepperMotorChannel.Add(channel, stepperMotorChannel);
                }
            }
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // Reports OK without asking the device.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            // The controller reports MultiDevice while each of its channels reports
            // MultiDeviceChannel.
            get { return ThorlabsConnectionManager.DeviceTypes.MultiDevice; }
        }
    }
}
