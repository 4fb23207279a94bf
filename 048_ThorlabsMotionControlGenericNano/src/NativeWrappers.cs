/*
 * Wraps three kinds of native object. Each wrapper keeps the native pointer it is built with and
 * gives it back to NativeModule.Release in a private method. Each finalizer takes the finalizer
 * path of the dispose pattern by calling Dispose(false).
 */
namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    // The native objects behind these wrappers are released through the native module.

    public abstract partial class NativeObjectBase
    {
        public unsafe NativeObjectBase(std.NativeDeviceSettings* ptr)
        {
            m_NativePtr = ptr;
        }

        /// <summary>
        /// Passing false tells Dispose that it is running from the finalizer, where other managed
        /// objects may already have been reclaimed.
        /// </summary>
        ~NativeObjectBase()
        {
            Dispose(false);
        }

        private unsafe void rt()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeConfigurationBase
    {
        public unsafe NativeConfigurationBase(std.NativeBlock16N* ptr)
        {
            m_NativePtr = ptr;
        }

        ~NativeConfigurationBase()
        {
            Dispose(false);
        }

        private unsafe void rw()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeStatusWrapper
    {
        public unsafe NativeStatusWrapper(std.NativeStatusHandle* ptr)
        {
            m_NativePtr = ptr;
        }

        ~NativeStatusWrapper()
        {
            Dispose(false);
        }

        private unsafe void ui()
        {
            NativeModule.Release(m_NativePtr);
        }
    }
}
