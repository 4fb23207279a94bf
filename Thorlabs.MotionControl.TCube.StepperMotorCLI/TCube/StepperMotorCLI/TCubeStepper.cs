/*
 * Registers a single-channel stepper controller type with DeviceFactory under device prefix 80 and
 * builds instances of it. A caller first registers the factory with RegisterDevice; the factory
 * then calls CreateDevice with a prefix and serial number. The resulting object is connected with
 * Connect, which connects the device, opens motor channel 1 through NativeMotor, starts the core
 * state machine on that motor, and then fills the named function actors. Configuration comes from
 * TCubeStepperMotorConfiguration, whose constructor registers the settings factory for the same
 * prefix, and current settings are read from it as ThorlabsTCubeStepperMotorSettings.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.TCube.StepperMotorCLI
{
    /// <summary>
    /// The T-Cube stepper motor controller, a single motor channel.
    /// </summary>
    public class TCubeStepper : GenericAdvancedMotorCLI
    {
        /// <summary>
        /// Prefix by which DeviceFactory selects this class; TCubeStepperMotorConfiguration
        /// registers its settings factory under the same value, so the two stay tied together.
        /// </summary>
        internal const int DevicePrefix = 80;

        /// <summary>
        /// Protected, so instances come from CreateTCubeStepper or the factory; only the serial
        /// number is stored, and no connection is made until Connect.
        /// </summary>
        protected TCubeStepper(string serialNo)
        {
            SerialNo = serialNo;
        }

        /// <summary>
        /// The list holds a single prefix, so registering or unregistering touches one factory
        /// entry.
        /// </summary>
        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        /// <summary>
        /// Maps every supported prefix to CreateDevice and returns the prefixes registered, so the
        /// caller can see which device types it now handles.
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
        /// Removes exactly the prefixes that RegisterDevice added and returns them.
        /// </summary>
        public static List<int> UnregisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.UnregisterDevice(devicePrefix);
            }
            return list;
        }

        /// <summary>
        /// The prefix argument is ignored: every supported prefix yields the same class.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateTCubeStepper(serialNo);
        }

        public static TCubeStepper CreateTCubeStepper(string serialNo)
        {
            return new TCubeStepper(serialNo);
        }

        /// <summary>
        /// Connects the controller and opens its motor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            // The device connection comes first; the handle for motor channel 1 is then passed to
            // the core state machine, and the function actors, which are built around this object,
            // come last.
            ConnectDevice(serialNo);
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            BuildFunctionActorCollection();
        }

        /// <summary>
        /// The startup mode is not used here, and a new configuration object is created on each
        /// call.
        /// </summary>
        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            return new TCubeStepperMotorConfiguration(serialNo);
        }

        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            // Reads the settings as the T-Cube stepper type, which adds the potentiometer section
            // to the stepper settings.
            return configuration.GetCurrentDeviceSettings<ThorlabsTCubeStepperMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // A fixed value; no query is made to the device or the link.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        private void BuildFunctionActorCollection()
        {
            // Each call replaces any earlier collection, so reconnecting rebuilds the actors; each
            // actor is stored under the name callers use to look it up.
            _functionActorCollection = new FunctionActorCollection();
            _functionActorCollection.SetFunctionActor("Home", new HomeActor(this));
            _functionActorCollection.SetFunctionActor("MoveTo", new MoveToActor(this));
            _functionActorCollection.SetFunctionActor("MoveRelative", new MoveRelativeActor(this));
            _functionActorCollection.SetFunctionActor("Jog", new JogActor(this));
            _functionActorCollection.SetFunctionActor("Stop", new StopMoveActor(this));
            _functionActorCollection.SetFunctionActor("Wait", new WaitActor(this));
        }
    }

    /// <summary>
    /// The configuration of a T-Cube stepper motor.
    /// </summary>
    public class TCubeStepperMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public TCubeStepperMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            // Runs on every construction, registering the settings factory under the stepper's
            // prefix before any settings are read through this configuration.
            TCubeStepperMotorSettingsCollection.RegisterDeviceSettingsFactory(TCubeStepper.DevicePrefix);
        }
    }
}
