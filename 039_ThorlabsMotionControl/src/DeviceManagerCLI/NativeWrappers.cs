using System;
using std;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    // The native objects behind these wrappers are released through the native module.

    public abstract partial class NativeObjectWrapper
    {
        private unsafe void deleteCPtr()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeHandleWrapper
    {
        public unsafe NativeHandleWrapper(NativeHandleData* ptr)
        {
            m_NativePtr = ptr;
        }

        private unsafe void ekm()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeOptionsWrapper
    {
        public unsafe NativeOptionsWrapper(NativeOptionsData* ptr)
        {
            m_NativePtr = ptr;
        }

        private unsafe void emk()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeStructWrapper
    {
        public unsafe NativeStructWrapper(NativeStructData* ptr)
        {
            m_NativePtr = ptr;
        }

        private unsafe void emm()
        {
            NativeModule.Release(m_NativePtr);
        }
    }

    /// <summary>Holds a native object shared with the native side, released on Dispose.</summary>
    public unsafe class SharedObject<T> : IDisposable where T : unmanaged
    {
        private T* _ptr;

        public SharedObject(T* ptr)
        {
            _ptr = ptr;
        }

        public T* Ptr()
        {
            return _ptr;
        }

        public void Dispose()
        {
            NativeModule.Release(_ptr);
            _ptr = null;
        }
    }

    /// <summary>Relays the native pipe server's messages to the managed side until disposed.</summary>
    internal class FunctionRelayHost : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
