/*
 * Keeps a KCube motor's panel, trigger configuration and trigger parameter settings in fields of
 * this object, while digital outputs and the front panel lock go through native blocks. Getters
 * return a new instance built from the field, and setters store a new instance built from the
 * argument. The overloads without the _DeviceUnit suffix convert with UnitConverter and delegate
 * to the device-unit ones. Every getter and setter except CanDeviceLockFrontPanel first requires a
 * valid state machine.
 */
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    /// <summary>
    /// The K-Cube panel (MMI), trigger, digital output and front panel lock parameters.
    /// </summary>
    public abstract partial class GenericKCubeMotorCLI
    {
        /// <summary>
        /// These start default-constructed, so a read before any set returns default values.
        /// </summary>
        private KCubeMMIParams_DeviceUnit _mmiParams = new KCubeMMIParams_DeviceUnit();
        private KCubeTriggerConfigParams _triggerConfigParams = new KCubeTriggerConfigParams();
        private KCubeTriggerParamsParameters_DeviceUnit _triggerParams = new KCubeTriggerParamsParameters_DeviceUnit();

        public KCubeMMIParams_DeviceUnit GetMMIParams_DeviceUnit()
        {
            VerifyCoreStateMachine(1);
            return new KCubeMMIParams_DeviceUnit(_mmiParams);
        }

        public KCubeMMIParams GetMMIParams()
        {
            // Validation happens inside GetMMIParams_DeviceUnit; conversion to real units follows.
            return new KCubeMMIParams(GetMMIParams_DeviceUnit(), UnitConverter);
        }

        public void SetMMIParams_DeviceUnit(KCubeMMIParams_DeviceUnit mmiParameters)
        {
            VerifyCoreStateMachine(1);
            _mmiParams = new KCubeMMIParams_DeviceUnit(mmiParameters);
        }

        public void SetMMIParams(KCubeMMIParams mmiParameters)
        {
            // Real values go to device units first, so conversion runs before the state machine
            // check.
            SetMMIParams_DeviceUnit(new KCubeMMIParams_DeviceUnit(mmiParameters, UnitConverter));
        }

        public KCubeTriggerConfigParams GetTriggerConfigParams()
        {
            VerifyCoreStateMachine(1);
            return new KCubeTriggerConfigParams(_triggerConfigParams);
        }

        public void SetTriggerConfigParams(KCubeTriggerConfigParams triggerConfigParameters)
        {
            VerifyCoreStateMachine(1);
            _triggerConfigParams = new KCubeTriggerConfigParams(triggerConfigParameters);
        }

        public KCubeTriggerParamsParameters_DeviceUnit GetTriggerParamsParams_DeviceUnit()
        {
            VerifyCoreStateMachine(1);
            return new KCubeTriggerParamsParameters_DeviceUnit(_triggerParams);
        }

        public KCubeTriggerParamsParameters GetTriggerParamsParams()
        {
            // Device-unit values are converted to real units with UnitConverter after the check in
            // the device-unit getter.
            return new KCubeTriggerParamsParameters(GetTriggerParamsParams_DeviceUnit(), UnitConverter);
        }

        public void SetTriggerParamsParams_DeviceUnit(KCubeTriggerParamsParameters_DeviceUnit triggerParamsParameters)
        {
            VerifyCoreStateMachine(1);
            _triggerParams = new KCubeTriggerParamsParameters_DeviceUnit(triggerParamsParameters);
        }

        public void SetTriggerParamsParams(KCubeTriggerParamsParameters triggerParamsParameters)
        {
            // Same order as SetMMIParams: convert first, then check and store.
            SetTriggerParamsParams_DeviceUnit(new KCubeTriggerParamsParameters_DeviceUnit(triggerParamsParameters, UnitConverter));
        }

        public void SetDigitalOutputs(byte bOutputsBits)
        {
            VerifyCoreStateMachine(1);
            // The byte is written unchanged to the MotorBlocks.DigitalOutputs block.
            NativeMotor.SetBlock(MotorHandle, MotorBlocks.DigitalOutputs, bOutputsBits);
        }

        public byte GetDigitalOutputs()
        {
            VerifyCoreStateMachine(1);
            byte outputs = 0;
            // Read back from the same block that SetDigitalOutputs writes.
            NativeMotor.GetBlock(MotorHandle, MotorBlocks.DigitalOutputs, ref outputs);
            return outputs;
        }

        public void RequestDigitalOutputs()
        {
            VerifyCoreStateMachine(1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanDeviceLockFrontPanel()
        {
            // Always reports support; there is no per-device check.
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFrontPanelLocked()
        {
            VerifyCoreStateMachine(1);
            bool locked = false;
            // Read as a bool from the MotorBlocks.FrontPanelLocked block, which SetFrontPanelLock
            // writes.
            NativeMotor.GetBlock(MotorHandle, MotorBlocks.FrontPanelLocked, ref locked);
            return locked;
        }

        public void RequestFrontPanelLocked()
        {
            VerifyCoreStateMachine(1);
        }

        public void SetFrontPanelLock([MarshalAs(UnmanagedType.U1)] bool locked)
        {
            VerifyCoreStateMachine(1);
            NativeMotor.SetBlock(MotorHandle, MotorBlocks.FrontPanelLocked, locked);
        }
    }
}
