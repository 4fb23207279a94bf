/*
 * Connects one controller channel to its native motor, builds the channel's configuration and
 * settings, and reads or writes its digital output block. Connect disposes any earlier state
 * machine wrapper before opening a new one. Both output methods check the core state machine
 * before they touch the native block.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    public partial class StepperMotorChannel
    {
        /// <summary>
        /// Opens this channel's motor on a connected controller.
        /// </summary>
        public override unsafe void Connect(string serialNo)
        {
            ReleaseManagedResources();
            ConnectDevice(serialNo);
            _pStateMachine = new NativeStateMachinePtr((std.NativeStateMachineRef*)NativeMotor.Open(serialNo, _channel));
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, _channel));
            BuildFunctionActorCollection();
        }

        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The number passed on is the serial number divided by 1000000 in integer division, so
            // "40123456" gives 40. A non-numeric SerialNo makes Int32.Parse throw, and so does one
            // too large for an int.
            return new BenchtopStepperMotorConfiguration(serialNo, (uint)(Int32.Parse(SerialNo) / 1000000));
        }

        /// <summary>
        /// The channel's settings are benchtop stepper settings.
        /// </summary>
        protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
        {
            return configuration.GetCurrentDeviceSettings<ThorlabsBenchtopStepperMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.MultiDeviceChannel; }
        }

        public byte GetDigitalOutputs()
        {
            // The depth of 1 goes up by one in VerifyStateMachine, so VerifyCoreStateMachine
            // receives 2 from here.
            VerifyStateMachine(1);
            byte outputs = 0;
            // outputs starts at 0 and is filled through the ref argument from the DigitalOutputs
            // block.
            NativeMotor.GetBlock(MotorHandle, MotorBlocks.DigitalOutputs, ref outputs);
            return outputs;
        }

        public void SetDigitalOutputs(byte outputs)
        {
            VerifyStateMachine(1);
            NativeMotor.SetBlock(MotorHandle, MotorBlocks.DigitalOutputs, outputs);
        }

        private void VerifyStateMachine(int functionDepth)
        {
            VerifyCoreStateMachine(functionDepth + 1);
        }

        private void ReleaseManagedResources()
        {
            // On the first Connect no wrapper exists yet, so the null-conditional call does
            // nothing. Clearing the field means a later call cannot dispose the same wrapper
            // twice.
            _pStateMachine?.Dispose();
            _pStateMachine = null;
        }
    }
}
