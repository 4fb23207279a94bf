/*
 * Makes the K-Cube stepper controller available through the device factory and drives its single
 * motor channel. RegisterDevice hands CreateDevice to DeviceFactory under DevicePrefix, so the
 * factory can build instances by serial number. Connect then opens channel 1 of the native motor,
 * sets up the core state machine with that handle and fills the actor table. GetMotorConfiguration
 * builds a configuration whose constructor registers the stepper settings factory, and
 * GetCurrentMotorSettings asks that configuration for settings of the stepper type. Once the state
 * machine is valid, CurrentStatus combines the native motor status with the encoder count.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.KCube.StepperMotorCLI
{
    /// <summary>
    /// The K-Cube stepper motor controller, a single motor channel with a front panel and encoder.
    /// </summary>
    public class KCubeStepper : GenericKCubeMotorCLI
    {
        /// <summary>
        /// Key this class is registered and unregistered under, also passed to the settings factory
        /// registration in KCubeStepperMotorConfiguration.
        /// </summary>
        public const int DevicePrefix = 26;

        protected KCubeStepper(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        /// <summary>
        /// Registers CreateDevice for each supported prefix (one here) and returns the list, so the
        /// caller knows which prefixes it now serves; UnregisterDevice removes the same list.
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
        /// Matches the factory callback shape; the prefix is ignored because only one device type
        /// is built.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateKCubeStepper(serialNo);
        }

        public static KCubeStepper CreateKCubeStepper(string serialNo)
        {
            return new KCubeStepper(serialNo);
        }

        /// <summary>
        /// Connects the controller and opens its motor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            // Runs in this order: the device connection, then the state machine on the handle of
            // channel 1, then the actors, which each take this instance.
            ConnectDevice(serialNo);
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            BuildFunctionActorCollection();
        }

        /// <summary>
        /// The startup mode is not used; every call returns a new configuration for the serial
        /// number given.
        /// </summary>
        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            return new KCubeStepperMotorConfiguration(serialNo);
        }

        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            return configuration.GetCurrentDeviceSettings<ThorlabsKCubeStepperMotorSettings>();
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
        /// A K-Cube stepper reports its status with the encoder count.
        /// </summary>
        protected override unsafe StatusBase CurrentStatus()
        {
            if (!IsCoreStateMachineValid)
            {
                // Null, not an empty status, before Connect or once the state machine is invalid.
                return null;
            }
            KCubeStepperStatusStruct status = new KCubeStepperStatusStruct();
            // The native call fills the motor part of the stack struct through its address, and a
            // second native call reads the encoder.
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            status.Encoder = NativeMotor.GetEncoder(MotorHandle);
            return new KCubeStepperStatus(&status);
        }

        private void BuildFunctionActorCollection()
        {
            // A new table on each Connect replaces any earlier one, so actors from a previous
            // connection are dropped.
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
    /// The configuration of a K-Cube stepper motor.
    /// </summary>
    public class KCubeStepperMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public KCubeStepperMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            KCubeStepperMotorSettingsCollection.RegisterDeviceSettingsFactory(KCubeStepper.DevicePrefix);
        }
    }
}
