/*
 * Drives a K-Cube DC servo controller. Its creator is added to or removed from DeviceFactory under
 * prefix 27. Connect opens the connection, motor channel 1 and the core state machine, then builds
 * the named actors for homing, moves, jogs, stop, locking and waits. Status comes from a native DC
 * status struct filled through the motor handle. The PID parameters are held in a field of this
 * object, passed out and taken in as new objects, and reset to a default.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.KCube.DCServoCLI
{
    /// <summary>
    /// The K-Cube DC servo motor controller, a single motor channel with a front panel.
    /// </summary>
    public class KCubeDCServo : GenericKCubeMotorCLI, IDCPIDParameters
    {
        public const int DevicePrefix = 27;

        /// <summary>
        /// GetDCPIDParams returns a new object built from this one, and SetDCPIDParams stores one
        /// built from its argument, so the stored object is never the caller's instance.
        /// </summary>
        private DCPIDParameters _pidParameters = new DCPIDParameters();

        /// <summary>
        /// Protected; CreateKCubeDCServo and CreateDevice make the instances.
        /// </summary>
        protected KCubeDCServo(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        public static List<int> RegisterDevice()
        {
            // One prefix gives one registration; the returned list tells the caller which prefix
            // was added.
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
            // Walks the same list as RegisterDevice, so it removes exactly what that method added.
            foreach (int devicePrefix in list)
            {
                DeviceFactory.UnregisterDevice(devicePrefix);
            }
            return list;
        }

        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            // Any prefix passed gives a KCubeDCServo.
            return CreateKCubeDCServo(serialNo);
        }

        public static KCubeDCServo CreateKCubeDCServo(string serialNo)
        {
            return new KCubeDCServo(serialNo);
        }

        /// <summary>
        /// Connects the controller and opens its motor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // Channel 1 is opened after the connection, and its handle starts the state machine.
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            // Built last; calling Connect again replaces the whole collection.
            BuildFunctionActorCollection();
        }

        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Each call makes a new configuration, whose constructor registers the DC motor
            // settings factory.
            return new KCubeDCServoConfiguration(serialNo);
        }

        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            // The DC motor settings type matches the factory that the configuration registered.
            return configuration.GetCurrentDeviceSettings<KCubeDCMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // A constant OK, with no query to the device.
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
            // Returns null, not an exception, when the state machine is not valid.
            if (!IsCoreStateMachineValid)
            {
                return null;
            }
            DCStatusStruct status = new DCStatusStruct();
            // Only the Motor part of the local struct is filled natively; DCStatus reads it
            // through the pointer while the struct is still in scope.
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            return new DCStatus(&status);
        }

        public void RequestDCPIDParams()
        {
            VerifyCoreStateMachine(1);
        }

        public DCPIDParameters GetDCPIDParams()
        {
            VerifyCoreStateMachine(1);
            return new DCPIDParameters(_pidParameters);
        }

        public void SetDCPIDParams(DCPIDParameters dcPIDParameters)
        {
            VerifyCoreStateMachine(1);
            _pidParameters = new DCPIDParameters(dcPIDParameters);
        }

        /// <summary>
        /// Puts the PID loop back to its defaults.
        /// </summary>
        public void ResetStageToDefaults()
        {
            VerifyCoreStateMachine(1);
            // A default-constructed object replaces the stored one.
            _pidParameters = new DCPIDParameters();
        }

        private void BuildFunctionActorCollection()
        {
            // Each actor is stored under its name, and the collection is new on every call.
            _functionActorCollection = new FunctionActorCollection();
            _functionActorCollection.SetFunctionActor("Home", new HomeActor(this));
            _functionActorCollection.SetFunctionActor("MoveTo", new MoveToActor(this));
            _functionActorCollection.SetFunctionActor("MoveRelative", new MoveRelativeActor(this));
            _functionActorCollection.SetFunctionActor("Jog", new JogActor(this));
            _functionActorCollection.SetFunctionActor("Stop", new StopMoveActor(this));
            _functionActorCollection.SetFunctionActor("SetLockingOn", new SetLockingOnActor(this));
            _functionActorCollection.SetFunctionActor("SetLockingOff", new SetLockingOffActor(this));
            _functionActorCollection.SetFunctionActor("Wait", new WaitActor(this));
        }
    }

    /// <summary>
    /// The configuration of a K-Cube DC servo motor.
    /// </summary>
    public class KCubeDCServoConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public KCubeDCServoConfiguration(string serialNo)
            : base(serialNo)
        {
            KCubeDCMotorSettingsCollection.RegisterDeviceSettingsFactory(KCubeDCServo.DevicePrefix);
        }
    }
}
