/*
 * Exposes the T-Cube brushless motor controller through the device factory and drives its single
 * channel. RegisterDevice hands CreateDevice to DeviceFactory under DevicePrefix. Connect opens
 * channel 1, sets up the core state machine with that handle and builds the move actors. The
 * position loop and joystick parameters are held in this instance: their methods check the state
 * machine and copy values in or out, with no native call. CurrentStatus wraps the native motor
 * status in a DCStatus, and the configuration registers the brushless settings factory.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorCLI
{
    /// <summary>
    /// The T-Cube brushless motor controller, a single motor channel with its position loop and joystick.
    /// </summary>
    public class TCubeBrushlessMotor : GenericAdvancedMotorCLI
    {
        /// <summary>
        /// Key for factory registration and for the settings factory registered in
        /// TCubeBrushlessMotorConfiguration.
        /// </summary>
        public const int DevicePrefix = 67;

        /// <summary>
        /// Starts at defaults; replaced by SetPosLoopParams and ResetStageToDefaults.
        /// </summary>
        private PositionLoopParameters _posLoopParameters = new PositionLoopParameters();

        /// <summary>
        /// Starts at defaults and is only read, through a copy, by GetJoystickParams_DeviceUnit.
        /// </summary>
        private JoystickParameters_DeviceUnit _joystickParameters = new JoystickParameters_DeviceUnit();

        protected TCubeBrushlessMotor(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        /// <summary>
        /// Registers CreateDevice for the one supported prefix and returns the list;
        /// UnregisterDevice removes the same prefixes.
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
        /// The prefix argument is ignored; every call builds a new instance for the serial number.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateTCubeBrushlessMotor(serialNo);
        }

        public static TCubeBrushlessMotor CreateTCubeBrushlessMotor(string serialNo)
        {
            return new TCubeBrushlessMotor(serialNo);
        }

        /// <summary>
        /// Connects the controller and opens its motor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            // Order: the device connection, then the state machine on channel 1's handle, then the
            // actors, which each take this instance.
            ConnectDevice(serialNo);
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            BuildFunctionActorCollection();
        }

        /// <summary>
        /// The startup mode is not used; a new configuration is built on each call.
        /// </summary>
        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            return new TCubeBrushlessMotorConfiguration(serialNo);
        }

        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            return configuration.GetCurrentDeviceSettings<BrushlessMotorSettings>();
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
        /// A brushless motor reports its status with the velocity.
        /// </summary>
        protected override unsafe StatusBase CurrentStatus()
        {
            if (!IsCoreStateMachineValid)
            {
                // Null rather than a status before Connect or once the state machine is invalid.
                return null;
            }
            DCStatusStruct status = new DCStatusStruct();
            // The native call fills only the Motor part of the stack struct; the rest keeps its
            // default values.
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            return new DCStatus(&status);
        }

        public PositionLoopParameters GetPosLoopParams()
        {
            VerifyCoreStateMachine(1);
            // Returns a copy, so a caller's edits do not change the stored parameters.
            return new PositionLoopParameters(_posLoopParameters);
        }

        public void SetPosLoopParams(PositionLoopParameters positionLoopParameters)
        {
            VerifyCoreStateMachine(1);
            // Stores a copy, so later edits to the argument do not reach this instance.
            _posLoopParameters = new PositionLoopParameters(positionLoopParameters);
        }

        public JoystickParameters_DeviceUnit GetJoystickParams_DeviceUnit()
        {
            VerifyCoreStateMachine(1);
            return new JoystickParameters_DeviceUnit(_joystickParameters);
        }

        /// <summary>
        /// The controller holds no stage definition of its own.
        /// </summary>
        public StageAxisDefinition GetStageDefinition()
        {
            VerifyCoreStateMachine(1);
            // A new default definition on every call.
            return new StageAxisDefinition();
        }

        /// <summary>
        /// Puts the position loop back to its defaults.
        /// </summary>
        public void ResetStageToDefaults()
        {
            VerifyCoreStateMachine(1);
            // Only the position loop is reset; the joystick parameters are left as they are.
            _posLoopParameters = new PositionLoopParameters();
        }

        private void BuildFunctionActorCollection()
        {
            // Replaced on each Connect; holds the same actors as the K-Cube stepper, without the
            // two front-panel locking actors.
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
    /// The configuration of a T-Cube brushless motor.
    /// </summary>
    public class TCubeBrushlessMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public TCubeBrushlessMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            // Registration runs each time a configuration is built, under the same prefix the
            // device is registered with.
            BrushlessMotorSettingsCollection.RegisterDeviceSettingsFactory(TCubeBrushlessMotor.DevicePrefix);
        }
    }
}
