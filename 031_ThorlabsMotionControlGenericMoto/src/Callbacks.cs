using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    //--------------------------------------------------
    // Limit switch callback
    //-------------------------------------------------
    class __SetLimitSwitchParamsCallback : IDisposable
    {
        //========================================================
        // Delegate declarations

        //
        // Summary:
        //     Native callback delegate
        //
        // Parameters:
        //   context:
        //     user defined context
        //
        //   pData:
        //     CLimitsData object
        public unsafe delegate void CallbackDelegateNative(void* context, CLimitsData pData);

        //
        // Summary:
        //     Callback delegate
        //
        // Parameters:
        //   context:
        //     user defined context
        //
        //   pData:
        //     CLimitsData object
        public unsafe delegate void CallbackDelegateManaged(void* context, CLimitsData pData);


        //========================================================
        // Properties
        private GCHandle _GCH = new GCHandle();
        /// <summary>
        /// A non-null value marks that the GCHandle is allocated and must be freed exactly once.
        /// </summary>
        private CallbackDelegateManaged _Callback = null;


        //========================================================
        // IDiposable
        protected virtual void Dispose(bool disposing)
        {
            // The handle is released only on explicit disposal, so the native side may keep
            // calling until Dispose runs.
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

        //========================================================
        // Methods

        private void Destroy()
        {
            // Shares the release path with Dispose so the handle is never freed twice.
            ReleaseCallback();
        }

        //
        // Summary:
        //     Releases the unmanaged resources used 
        private void ReleaseCallback()
        {
            // The null check makes repeated release calls harmless; freeing an unallocated
            // GCHandle would throw.
            if( _Callback != null )
            {            
                // Clearing the field before freeing means a second call skips the free even if
                // this one throws.
                _Callback = null;
                _GCH.Free();
            }
        }

    }



    //--------------------------------------------------
    // Complete Move callback
    //-------------------------------------------------
    class __MoveCompleteCallback : System.IDisposable
    {
        //========================================================
        // Delegate declarations

        //
        // Summary:
        //     Native callback delegate
        //
        // Parameters:
        //   context:
        //     user defined context
        //
        //   message:
        //     status bits
        public unsafe delegate void CallbackDelegateNative(void* context, ulong message);

        //
        // Summary:
        //     Callback delegate
        //
        // Parameters:
        //   context:
        //     user defined context
        //
        //   message:
        //     status bits
        public unsafe delegate void CallbackDelegateManaged(void* context, ulong message);


        //========================================================
        // Properties
        private GCHandle _GCH = new GCHandle();
        /// <summary>
        /// A non-null value marks that the GCHandle is allocated and must be freed exactly once.
        /// </summary>
        private CallbackDelegateManaged _Callback = null;




        //========================================================
        // IDiposable
        protected virtual void Dispose(bool disposing)
        {
            // The handle is released only on explicit disposal, so the native side may keep
            // calling until Dispose runs.
            if (disposing)
            {
                ReleaseCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        //========================================================
        // Methods

        private void Destroy()
        {
            ReleaseCallback();
        }

        //
        // Summary:
        //     Releases the unmanaged resources used 
        private void ReleaseCallback()
        {
            // The null check makes repeated release calls harmless; freeing an unallocated
            // GCHandle would throw.
            if( _Callback != null )
            {            
                // Clearing the field before freeing means a second call skips the free even if
                // this one throws.
                _Callback = null;
                _GCH.Free();
            }
        }

    }
}
