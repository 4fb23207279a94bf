using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.Benchtop.DCServoCLI
{
    /// <summary>
    /// One DC servo motor channel of a benchtop controller.
    /// </summary>
    public class DCServoChannel : GenericAdvancedMotorCLI
    {
        private short _channel;

        public DCServoChannel(short channel)
        {
            _channel = channel;
        }

        /// <summary>
        /// Opens this channel's motor on a connected controller.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, _channel));
            BuildFunctionActorCollection();
        }

        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            return new BenchtopDCServoConfiguration(serialNo);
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
            get { return ThorlabsConnectionManager.DeviceTypes.MultiDeviceChannel; }
        }

        /// <summary>
        /// A DC servo reports its status with the velocity.
        /// </summary>
        protected override unsafe StatusBase CurrentStatus()
        {
            if (!IsCoreStateMachineValid)
            {
                return null;
            }
            DCStatusStruct status = new DCStatusStruct();
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            return new DCStatus(&status);
        }

        private void BuildFunctionActorCollection()
        {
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
    /// The configuration of a benchtop DC servo motor channel.
    /// </summary>
    public class BenchtopDCServoConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public BenchtopDCServoConfiguration(string serialNo)
            : base(serialNo)
        {
            foreach (int devicePrefix in BenchtopDCServo.SupportedDevices())
            {
                BenchtopDCServoSettingsCollection.RegisterDeviceSettingsFactory((uint)devicePrefix);
            }
        }
    }
}
