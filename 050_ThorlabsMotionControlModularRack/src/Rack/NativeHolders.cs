/*
 * Gives four native holder classes their pointer handling. Three of them take a pointer of their
 * own native type in a protected constructor and store it in m_NativePtr. In all four,
 * NativeCleanup hands that stored pointer to NativeModule.Release. NativeResourceHolder's part
 * here has only the cleanup.
 */
namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    public abstract partial class NativeHandleHolder
    {
        protected unsafe NativeHandleHolder(std.NativeControlBlock* ptr)
        {
            // The holder takes ownership of ptr, because NativeCleanup releases this same pointer.
            m_NativePtr = ptr;
        }

        private unsafe void NativeCleanup()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeBufferHolder
    {
        protected unsafe NativeBufferHolder(std.NativeDeviceHandle* ptr)
        {
            m_NativePtr = ptr;
        }

        private unsafe void NativeCleanup()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativePointerHolder
    {
        protected unsafe NativePointerHolder(std.NativeStateMachine* ptr)
        {
            m_NativePtr = ptr;
        }

        private unsafe void NativeCleanup()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeResourceHolder
    {
        private unsafe void NativeCleanup()
        {
            NativeModule.Release(m_NativePtr);
        }
    }
}
