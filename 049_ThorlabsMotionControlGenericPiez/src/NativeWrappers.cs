/*
 * Each wrapper stores the native pointer it is given. Its finalizer runs Dispose(false), so an
 * object that was never disposed still reaches the release path, and the private release methods
 * hand the pointer to NativeModule.Release.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI
{
    // The native objects behind these wrappers are released through the native module.

    public unsafe abstract partial class NativeConfigHandleBase
    {
        /// <summary>
        /// The pointer is stored without checks; from here the wrapper's release method hands it to
        /// NativeModule.Release.
        /// </summary>
        public NativeConfigHandleBase(std.NativeCellM* ptr)
        {
            m_NativePtr = ptr;
        }

        /// <summary>
        /// Runs on the finalizer thread; passing false marks that no managed caller disposed the
        /// object.
        /// </summary>
        ~NativeConfigHandleBase()
        {
            Dispose(false);
        }

        private void Delete_Native()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract unsafe partial class NativeConfigurationPtr
    {
        public NativeConfigurationPtr(std.NativeCellN* ptr)
        {
            m_NativePtr = ptr;
        }

        ~NativeConfigurationPtr()
        {
            Dispose(false);
        }

        private void wn()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public unsafe abstract partial class NativeHandleBase
    {
        public NativeHandleBase(std.NativeSettingsHandle* ptr)
        {
            m_NativePtr = ptr;
        }

        ~NativeHandleBase()
        {
            Dispose(false);
        }

        private void Delete_Native()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract unsafe partial class NativeSettingsPtr
    {
        public NativeSettingsPtr(std.ci* ptr)
        {
            m_NativePtr = ptr;
        }

        ~NativeSettingsPtr()
        {
            Dispose(false);
        }

        private void wk()
        {
            NativeModule.Release(m_NativePtr);
        }
    }
}
