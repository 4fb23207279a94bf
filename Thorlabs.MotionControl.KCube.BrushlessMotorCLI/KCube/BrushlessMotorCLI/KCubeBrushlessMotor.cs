/*
 * Drives a K-Cube brushless motor controller. Static methods add or remove its creator in
 * DeviceFactory under prefix 28, and CreateDevice builds an instance for a serial number. Connect
 * opens the connection, opens motor channel 1, starts the core state machine on its handle, and
 * then builds the named actors for homing, moves, jogs, stop, locking and waits. Status is read
 * into a native DC status struct, and the position loop parameters are held in a field of this
 * object, passed out and taken in as new objects, and reset to defaults.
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

namespace Thorlabs.MotionControl.KCube.BrushlessMotorCLI
{
    /// <summary>
    /// The K-Cube brushless motor controller, a single motor channel with a front panel.
    /// </summary>
    public class KCubeBrushlessMotor : GenericKCubeMotorCLI
    {
        public const int DevicePrefix = 28;

        /// <summary>
        /// Get returns a new object built from this one, and Set stores one built from its argument
        /// rather than the argument itself.
        /// </summary>
        private PositionLoopParameters _posLoopParameters = new PositionLoopParameters();

        /// <summary>
        /// Protected; instances come from CreateKCubeBrushlessMotor and CreateDevice.
        /// </summary>
        protected KCubeBrushlessMotor(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        public static List<int> RegisterDevice()
        {
            // SupportedDevices lists one prefix, so the loop registers once; the returned list is
            // what was registered.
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
                // Removes the creator for each prefix that RegisterDevice added, over the same
                // list.
                DeviceFactory.UnregisterDevice(devicePrefix);
            }
            return list;
        }

        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            // Any prefix passed gives a KCubeBrushlessMotor.
            return CreateKCubeBrushlessMotor(serialNo);
        }

        public static KCubeBrushlessMotor CreateKCubeBrushlessMotor(string serialNo)
        {
            return new KCubeBrushlessMotor(serialNo);
        }

        /// <summary>
        /// Connects the controller and opens its motor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // Channel 1 is opened after the connection, and the handle it returns starts the core
            // state machine.
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            // The actors are built last; a second Connect replaces the whole collection.
            BuildFunctionActorCollection();
        }

        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Each call makes a new configuration, and its constructor registers the brushless
            // settings factory.
            return new KCubeBrushlessMotorConfiguration(serialNo);
        }

        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            // Asks for the brushless settings type, matching the factory the configuration
            // registered.
            return configuration.GetCurrentDeviceSettings<KCubeBrushlessMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // Reports OK without querying the device; DeviceType likewise gives a fixed answer.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        /// <summary>
        /// A brushless motor reports its status with the velocity.
        /// </summary>
        protected override unsafe StatusBase CurrentStatus()
        {
            // Returns null rather than throwing when the state machine is not valid, so callers
            // must allow for null.
            if (!IsCoreStateMachineValid)
            {
                return null;
            }
            // The struct is a local variable. Only its Motor part is filled by the native call,
            // and DCStatus is built from its address while it is still in scope.
            DCStatusStruct status = new DCStatusStruct();
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            return new DCStatus(&status);
        }

        public PositionLoopParameters GetPosLoopParams()
        {
            VerifyCoreStateMachine(1);
            // Runs only with a valid core state machine, like the setter and the reset.
            return new PositionLoopParameters(_posLoopParameters);
        }

        public void SetPosLoopParams(PositionLoopParameters positionLoopParameters)
        {
            VerifyCoreStateMachine(1);
            _posLoopParameters = new PositionLoopParameters(positionLoopParameters);
        }

        /// <summary>
        /// The stage definition the controller reads from its stage: its part number.
        /// </summary>
        public unsafe StageAxisDefinition GetStageDefinition()
        {
            VerifyCoreStateMachine(1);
            // Reads the handle as the first eight bytes at the core device pointer and asks the
            // module for the stage name; the other four values are zero.
            return new StageAxisDefinition(0, 0, NativeModule.StageName(*(long*)_pCoreDevice.Ptr()), 0, 0);
        }

        /// <summary>
        /// Puts the position loop back to its defaults.
        /// </summary>
        public void ResetStageToDefaults()
        {
            VerifyCoreStateMachine(1);
            // Replaces the stored parameters with a default-constructed object.
            _posLoopParameters = new PositionLoopParameters();
        }

        private void BuildFunctionActorCollection()
        {
            // A new collection on every call, with each of the eight actors stored under its name.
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
    /// The configuration of a K-Cube brushless motor.
    /// </summary>
    public class KCubeBrushlessMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public KCubeBrushlessMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            KCubeBrushlessMotorSettingsCollection.RegisterDeviceSettingsFactory(KCubeBrushlessMotor.DevicePrefix);
        }
    }
}
