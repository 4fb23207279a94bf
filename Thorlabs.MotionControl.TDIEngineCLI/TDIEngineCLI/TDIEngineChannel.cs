/*
 * Drives one brushless motor channel of a TDI engine through the generic advanced motor layer.
 * Connect first connects the device, then starts the core state machine with the native handle for
 * this bay, then registers the named motion actors, so the actor collection exists only after
 * Connect. Position loop and joystick parameters are held in fields of this object rather than
 * read from the device. TDIMotorConfiguration registers brushless settings factories for every
 * prefix TDIEngine supports, and those settings are what GetCurrentMotorSettings reads.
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

namespace Thorlabs.MotionControl.TDIEngineCLI
{
    /// <summary>
    /// One brushless motor channel of a TDI engine.
    /// </summary>
    public class TDIEngineChannel : GenericAdvancedMotorCLI
    {
        /// <summary>
        /// Bay number given by TDIEngine, from 1 to its ChannelCount; passed to the native open
        /// call.
        /// </summary>
        private short _channel;

        /// <summary>
        /// Held here only: GetPosLoopParams returns a new object built from this field and
        /// SetPosLoopParams replaces it, with no call to the device.
        /// </summary>
        private PositionLoopParameters _posLoopParameters = new PositionLoopParameters();

        private JoystickParameters_DeviceUnit _joystickParameters = new JoystickParameters_DeviceUnit();

        public TDIEngineChannel(short channel)
        {
            _channel = channel;
        }

        /// <summary>
        /// Opens this channel's motor on a connected controller.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // The handle from opening this serial number and bay starts the core state machine,
            // which CurrentStatus checks before using MotorHandle.
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, _channel));
            BuildFunctionActorCollection();
        }

        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The startup settings mode is ignored; every call returns a new
            // TDIMotorConfiguration, which registers the brushless settings factories as it is
            // built.
            return new TDIMotorConfiguration(serialNo);
        }

        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            // Settings are read as BrushlessMotorSettings, matching the factories
            // TDIMotorConfiguration registers.
            return configuration.GetCurrentDeviceSettings<BrushlessMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.MultiDeviceChannel; }
        }

        /// <summary>
        /// A brushless motor reports its status with the velocity.
        /// </summary>
        protected override unsafe StatusBase CurrentStatus()
        {
            // Returns null before Connect or whenever the state machine is invalid, so callers
            // must handle a missing status.
            if (!IsCoreStateMachineValid)
            {
                return null;
            }
            DCStatusStruct status = new DCStatusStruct();
            // The native call fills the Motor part of the struct through a pointer; the struct is
            // a stack local, so its address stays fixed without pinning while DCStatus is built
            // from it.
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            return new DCStatus(&status);
        }

        public PositionLoopParameters GetPosLoopParams()
        {
            VerifyCoreStateMachine(1);
            return new PositionLoopParameters(_posLoopParameters);
        }

        public void SetPosLoopParams(PositionLoopParameters positionLoopParameters)
        {
            VerifyCoreStateMachine(1);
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
            // A new, default StageAxisDefinition is returned on each call.
            return new StageAxisDefinition();
        }

        private void BuildFunctionActorCollection()
        {
            // A new collection replaces any earlier one, so each Connect leaves exactly these six
            // actors, each found by its name string.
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
    /// The configuration of a TDI engine motor channel.
    /// </summary>
    public class TDIMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public TDIMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            // Each supported prefix is cast to uint for registration; with one supported prefix
            // this makes one registration.
            foreach (int devicePrefix in TDIEngine.SupportedDevices())
            {
                BrushlessMotorSettingsCollection.RegisterDeviceSettingsFactory((uint)devicePrefix);
            }
        }
    }
}
