/*
 * Gives the two native wrapper bases their constructors and a private release step. Each
 * constructor stores a native state machine or core device pointer, and the release step passes
 * that stored pointer to NativeMotor.Release.
 */
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    public abstract partial class NativeObjectWrapperBase
    {
        protected unsafe NativeObjectWrapperBase(std.NativeStateMachineRef* ptr)
        {
            m_NativePtr = ptr;
        }

        private unsafe void ReleaseUnmanaged()
        {
            NativeMotor.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeHandleWrapperBase
    {
        protected unsafe NativeHandleWrapperBase(std.NativeCoreDeviceRef* ptr)
        {
            m_NativePtr = ptr;
        }

        private unsafe void ReleaseUnmanaged()
        {
            NativeMotor.Release(m_NativePtr);
        }
    }
}
