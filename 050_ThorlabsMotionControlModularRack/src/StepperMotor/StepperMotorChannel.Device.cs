/*
 * Connects a modular rack stepper channel and its settings. ConnectDevice first tears down any
 * previous native wrapper, then connects the base device. Next it opens the motor for this
 * channel's bay and sets up the core state machine, and only then builds the function actors.
 * ModularStepperMotorConfiguration supplies the channel's configuration and creates one for the
 * stepper category when none exists.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.ModularRackCLI.NoStd;

namespace Thorlabs.MotionControl.ModularRackCLI.StepperMotor
{
    public partial class StepperMotorChannel
    {
        /// <summary>
        /// Opens the motor of this channel's bay.
        /// </summary>
        public override unsafe void ConnectDevice(string serialNo)
        {
            // Disposing first means that a second ConnectDevice on the same channel does not leave
            // the earlier wrapper alive.
            DestroyNative();
            base.ConnectDevice(serialNo);
            // The state-machine wrapper and the core state machine each take the result of their
            // own NativeMotor.Open call with the same serial number and bay.
            _pStateMachine = new NativeStateMachinePtr((std.NativeDeviceHandle*)NativeMotor.Open(serialNo, _bay));
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, _bay));
            // The actors are built last, after the state machine they act on is in place.
            BuildFunctionActorCollection();
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
        }

        public virtual void DisconnectDevice()
        {
            DestroyNative();
        }

        public virtual void Reset()
        {
        }

        /// <summary>
        /// startupSettingsMode is not used; the configuration is looked up by serial number alone.
        /// </summary>
        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            return new ModularStepperMotorConfiguration(serialNo);
        }

        /// <summary>
        /// The channel's settings are benchtop stepper settings.
        /// </summary>
        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            return configuration.GetCurrentDeviceSettings<Benchtop.StepperMotorCLI.ThorlabsBenchtopStepperMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.MultiDeviceChannel; }
        }

        private static unsafe int m_IsDeviceConnected(std.NativeDeviceHandle* stateMachine)
        {
            // Reads the first 8 bytes at the handle as a long and passes that to IsConnected,
            // turning the bool into 1 or 0.
            return NativeMotor.IsConnected(*(long*)stateMachine) ? 1 : 0;
        }

        private void DestroyNative()
        {
            // The null check and the reset to null make DestroyNative harmless when called twice
            // or before any connect.
            _pStateMachine?.Dispose();
            _pStateMachine = null;
        }
    }

    /// <summary>
    /// The configuration of a modular rack stepper motor channel, named by its identity (serial
    /// number and channel); one of the stepper module's device type is made when there is none yet.
    /// </summary>
    public class ModularStepperMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public ModularStepperMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            // The settings factory for the stepper category is registered before any settings are
            // read through this configuration.
            PrivateInternal.Motor.BenchtopStepperMotorSettingsCollection.RegisterDeviceSettingsFactory((uint)MC.CmdCategory_StepperMotor);
            // If the base constructor found no configuration under this serial number, one is
            // created for the stepper category and then fetched, so Internal comes from the
            // manager in both cases.
            if (Internal == null)
            {
                PrivateInternal.Settings.DeviceConfigurationManager manager = PrivateInternal.Settings.DeviceConfigurationManager.Instance;
                manager.CreateDeviceConfiguration((uint)MC.CmdCategory_StepperMotor, serialNo, true);
                Internal = manager.GetDeviceConfiguration(serialNo);
            }
        }
    }
}
