/*
 * Holds native pointers for the motor layer and releases each through NativeMotor.Release.
 * NativeClassPtr and SharedPtr_t own one pointer each and null it after release, and the wrapper
 * partials release their m_NativePtr. ManagedRelay frees a GCHandle kept for native callbacks.
 * LimitsData reads fields from a CLimitsData struct, and ScaledRangeConverter maps device units to
 * physical units by a linear scale and offset.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.Application.Native;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public abstract partial class cp
    {
        private unsafe void ahw()
        {
            NativeMotor.Release(m_NativePtr);
        }
    }

    public abstract partial class NativeObjectWrapper
    {
        private unsafe void DeleteNativeObject()
        {
            NativeMotor.Release(m_NativePtr);
        }
    }

    public abstract unsafe partial class NativeObjectWrapper_MotorConfiguration
    {
        private void DisposeNativePointer()
        {
            NativeMotor.Release(m_NativePtr);
        }
    }

    public abstract unsafe partial class NativeObjectWrapper_HardwareInformation
    {
        private void DisposeNativePointer()
        {
            NativeMotor.Release(m_NativePtr);
        }
    }

    /// <summary>
    /// Holds a native handle block and releases it on dispose.
    /// </summary>
    public abstract unsafe class NativeClassPtr : INativeObjectWrapper, IDisposable
    {
        /// <summary>
        /// Points to a block whose first 64 bits hold the handle; GenericMotorCLI.MotorHandle reads
        /// the same value.
        /// </summary>
        private void* m_NativePtr;

        protected NativeClassPtr(void* ptr)
        {
            m_NativePtr = ptr;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsValid()
        {
            // The null test runs first, so a null pointer is never dereferenced; a block holding 0
            // also counts as invalid.
            return m_NativePtr != null && *(long*)m_NativePtr != 0L;
        }

        public virtual IntPtr GetIntPtr()
        {
            return new IntPtr(m_NativePtr);
        }

        /// <summary>
        /// Returns the raw pointer, which is null after Dispose.
        /// </summary>
        public void* Ptr()
        {
            return m_NativePtr;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Releases whatever the disposing flag says, then nulls the pointer so IsValid returns
            // false afterwards.
            NativeMotor.Release(m_NativePtr);
            m_NativePtr = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns a native scaled range converter block.
    /// </summary>
    public unsafe class SharedPtr_t : IDisposable
    {
        /// <summary>
        /// Owned pointer, released and set to null on Dispose.
        /// </summary>
        private Thorlabs_MotionControl_Converters__ScaledRangeConverter* _ptr;

        public SharedPtr_t(Thorlabs_MotionControl_Converters__ScaledRangeConverter* ptr)
        {
            _ptr = ptr;
        }

        public Thorlabs_MotionControl_Converters__ScaledRangeConverter* Ptr()
        {
            return _ptr;
        }

        protected virtual void Dispose(bool disposing)
        {
            NativeMotor.Release(_ptr);
            _ptr = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal static class ComOnly
    {
        internal static void MOTUnsubscribeFromStateUpdates(NativeClassPtr stateMachine)
        {
        }
    }

    /// <summary>
    /// Base of the relays which hold a managed callback for native code and free its handle.
    /// </summary>
    public abstract class ManagedRelay : IDisposable
    {
        /// <summary>
        /// A default GCHandle is unallocated. The IsAllocated check skips handles never allocated
        /// or already freed, so ReleaseCallback can run more than once.
        /// </summary>
        private GCHandle _GCH;

        protected void ReleaseCallback()
        {
            if (_GCH.IsAllocated)
            {
                _GCH.Free();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false the handle stays allocated.
            if (disposing)
            {
                ReleaseCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class ManagedMotorPositionLimitEventRelay : ManagedRelay
    {
    }

    public class ManagedMessageProcessedRelay : ManagedRelay
    {
    }

    public class ManagedErrorUpdateRelay : ManagedRelay
    {
    }

    public class ManagedStatusUpdateRelay : ManagedRelay
    {
    }

    public partial class LimitsData
    {
        /// <summary>
        /// Each getter copies one field of the native struct, so the caller must pass a valid
        /// pointer.
        /// </summary>
        private static unsafe int GetMinValue(CLimitsData* source) { return source->MinValue; }

        private static unsafe int GetMaxValue(CLimitsData* source) { return source->MaxValue; }

        private static unsafe int GetTolerance(CLimitsData* source) { return source->Tolerance; }

        private static unsafe int GetMode(CLimitsData* source) { return source->Mode; }

        private static unsafe int GetDirectionts(CLimitsData* source) { return source->Direction; }

        private static unsafe int GetLimitsSoftwareApproachPolicy(CLimitsData* source) { return source->Policy; }
    }
}

namespace Thorlabs.MotionControl.GenericMotorCLI.Converters
{
    public partial class ScaledRangeConverter
    {
        private static unsafe double thorlabs_motioncontrol_converters_ScaledRangeConverter_toPhysicalUnits(Thorlabs_MotionControl_Converters__ScaledRangeConverter* converter, int deviceUnitValue)
        {
            // Linear map physical = device * Scale + Offset: with Scale 0.5 and Offset 10, device
            // 4 gives 12.
            return deviceUnitValue * converter->Scale + converter->Offset;
        }

        private static unsafe int thorlabs_motioncontrol_converters_ScaledRangeConverter_toDeviceUnits(Thorlabs_MotionControl_Converters__ScaledRangeConverter* converter, double physicalValue)
        {
            // Inverse of the map above: (12 - 10) / 0.5 = 4. Math.Round rounds halves to even, so
            // a quotient of 2.5 becomes 2 and 3.5 becomes 4.
            return (int)Math.Round((physicalValue - converter->Offset) / converter->Scale);
        }
    }
}
