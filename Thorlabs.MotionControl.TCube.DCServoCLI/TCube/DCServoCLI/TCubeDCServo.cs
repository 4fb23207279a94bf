/*
 * Adapts the generic advanced motor layer to the T-Cube DC servo under device prefix 83.
 * RegisterDevice and UnregisterDevice tie that prefix to CreateDevice in DeviceFactory, so the
 * factory builds one instance per serial number. Connect must run before any motor call: it
 * connects, opens the native motor into the core state machine and only then builds the function
 * actors. Status is read through a DC-specific structure. Settings come from a configuration that
 * registers the DC servo settings factory when it is built.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.TCube.DCServoCLI
{
    /// <summary>
    /// The T-Cube DC servo motor controller, a single motor channel.
    /// </summary>
    public class TCubeDCServo : GenericAdvancedMotorCLI
    {
        /// <summary>
        /// Prefix under which the factory creates this class; TCubeDCMotorConfiguration registers
        /// the settings factory under the same prefix.
        /// </summary>
        public const int DevicePrefix = 83;


        /// <summary>
        /// Protected, so instances come from CreateTCubeDCServo or the factory delegate.
        /// </summary>
        protected TCubeDCServo(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        /// <summary>
        /// Returns the prefixes it registered, here only 83, so the caller knows what was added;
        /// UnregisterDevice returns the same list after removing them.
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
        /// The prefix argument is not used, so every registered prefix yields a DC servo.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateTCubeDCServo(serialNo);
        }

        public static TCubeDCServo CreateTCubeDCServo(string serialNo)
        {
            return new TCubeDCServo(serialNo);
        }

        /// <summary>
        /// Connects the controller and opens its motor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            // The order matters. The device is connected first, then the handle from
            // NativeMotor.Open starts the core state machine, and the actors, which take this
            // instance, are built last.
            ConnectDevice(serialNo);
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            BuildFunctionActorCollection();
        }

        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The startup mode is not consulted. A new configuration is returned on each call, and
            // building it registers the settings factory.
            return new TCubeDCMotorConfiguration(serialNo);
        }

        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            return configuration.GetCurrentDeviceSettings<DCMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        /// <summary>
        /// A DC servo reports its status with the velocity.
        /// </summary>
        protected override unsafe StatusBase CurrentStatus()
        {
            // Before Connect, or while the state machine is invalid, callers get null instead of a
            // status.
            if (!IsCoreStateMachineValid)
            {
                return null;
            }
            // The struct lives on the stack. GetStatus fills its Motor part through a pointer, and
            // DCStatus is built from the struct's address while it is still in scope.
            DCStatusStruct status = new DCStatusStruct();
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            return new DCStatus(&status);
        }

        public PotentiometerParameters_DeviceUnit GetPotentiometerParams_DeviceUnit()
        {
            VerifyCoreStateMachine(1);
            return GetPotentiometerBlocks();
        }

        private void BuildFunctionActorCollection()
        {
            // A fresh collection replaces any earlier one, so a second Connect leaves no stale
            // actors. Each actor is stored under its string key, so lookups must use exactly these
            // names.
            _functionActorCollection = new FunctionActorCollection();
            _functionActorCollection.SetFunctionActor("Home", new HomeActor(this));
            _functionActorCollection.SetFunctionActor("MoveTo", new MoveToActor(this));
            _functionActorCollection.SetFunctionActor("MoveRelative", new MoveRelativeActor(this));
            _functionActorCollection.SetFunctionActor("Jog", new JogActor(this));
            _functionActorCollection.SetFunctionActor("Stop", new StopMoveActor(this));
            _functionActorCollection.SetFunctionActor("Wait", new WaitActor(this));
            _functionActorCollection.SetFunctionActor("NameTag", new NameTagActor(this));
            _functionActorCollection.SetFunctionActor("Repeat", new RepeatActor(this));
            _functionActorCollection.SetFunctionActor("LogMessage", new LogOutputActor(this));
        }
    }

    /// <summary>
    /// The configuration of a T-Cube DC servo motor.
    /// </summary>
    public class TCubeDCMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public TCubeDCMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            // Every new configuration registers the DC servo settings factory for prefix 83 before
            // settings are requested from it.
            TCubeDCServoMotorSettingsCollection.RegisterDeviceSettingsFactory(TCubeDCServo.DevicePrefix);
        }
    }
}
