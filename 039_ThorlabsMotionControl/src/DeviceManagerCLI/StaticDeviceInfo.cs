/*
 * Exposes device description values held in native memory. Every getter reads the first 64-bit
 * word of the handle data owned by _pInfo, passes it to a Module1 function and returns the result,
 * turning character pointers into managed strings. Disposing releases that handle through the
 * nested NativePtr wrapper. Getters dereference the pointer without checks, so they must not run
 * once _pInfo is null or disposed, because the wrapper then returns a null pointer.
 */
using System;
using std;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{

    public partial class StaticDeviceInfo : IStaticDeviceInfo, IDisposable
    {
        NativePtr _pInfo;

        /// <summary>
        /// Implementation of call to Dispose resources used
        /// </summary>
        void Dispose_Impl()
        {
            // The null-conditional lets Dispose run when no handle was ever assigned.
            _pInfo?.Dispose();
        }

        public unsafe string GetSerialNo()
        {
            // new string(pointer) copies the native characters up to the terminating null, so the
            // returned string does not depend on the native buffer afterwards.
            return new string(Module1.dnt(*(long*)_pInfo.Ptr()));
        }

        public unsafe string GetDescription()
        {
            return new string(Module1.dns(*(long*)_pInfo.Ptr()));
        }

        public virtual unsafe string GetStdDeviceName()
        {
            return new string(Module1.dnr(*(long*)_pInfo.Ptr()));
        }

        public virtual unsafe short GetWakeupTime()
        {
            return Module1.dnq(*(long*)_pInfo.Ptr());
        }

        public virtual unsafe ulong GetPID()
        {
            return Module1.dnp(*(long*)_pInfo.Ptr());
        }

        public virtual unsafe ulong GetTypeID()
        {
            return Module1.dno(*(long*)_pInfo.Ptr());
        }

        public unsafe bool IsKnownType()
        {
            return Module1.dnn(*(long*)_pInfo.Ptr());
        }

        public virtual unsafe bool IsMotor()
        {
            return Module1.dnm(*(long*)_pInfo.Ptr());
        }

        public unsafe bool IsPiezoDevice()
        {
            return Module1.dnl(*(long*)_pInfo.Ptr());
        }

        public unsafe bool IsDCMotor()
        {
            return Module1.dnk(*(long*)_pInfo.Ptr());
        }

        public unsafe bool IsStepperMotor()
        {
            return Module1.dnj(*(long*)_pInfo.Ptr());
        }

        public unsafe bool IsLaser()
        {
            return Module1.dni(*(long*)_pInfo.Ptr());
        }

        public unsafe bool IsCustomType()
        {
            return Module1.dnh(*(long*)_pInfo.Ptr());
        }

        public virtual unsafe bool IsRack()
        {
            return Module1.dng(*(long*)_pInfo.Ptr());
        }

        public virtual unsafe int MaxChannels()
        {
            return Module1.dnf(*(long*)_pInfo.Ptr());
        }

        public virtual unsafe ushort OccupiedChannelFlags()
        {
            return Module1.dne(*(long*)_pInfo.Ptr());
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose_Impl();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Private NativeHandleWrapper subclass that only forwards the pointer to the base
        /// constructor, so release follows the base class's dispose rules.
        /// </summary>
        private class NativePtr : NativeHandleWrapper
        {
            public unsafe NativePtr(NativeHandleData* ptr) : base(ptr)
            {

            }
        }
    }
}
