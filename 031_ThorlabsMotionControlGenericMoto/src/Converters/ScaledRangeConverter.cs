/*
 * Wraps a native scaled-range converter pointer in a shared-pointer holder and converts values
 * between integer device units and double physical units through native calls. The constructor
 * must run first to set the holder. Each conversion falls back to a plain pass-through or rounding
 * when no holder is present. Disposing releases the holder.
 */
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.Application.Native;

namespace Thorlabs.MotionControl.GenericMotorCLI.Converters
{
    public partial class ScaledRangeConverter : System.IDisposable
    {
        private SharedPtr _nativeConverter = null;
        
        /// Constructor for ScaledRangeConverter from a native converter pointer.
        public unsafe ScaledRangeConverter(Thorlabs_MotionControl_Converters__ScaledRangeConverter* pConverter)
        {
            _nativeConverter = new ScaledRangeConverter.SharedPtr(pConverter); 
        }

        //
        // Summary:
        //     Releases the unmanaged resources used by the converter
        private void ReleaseNativeConverter()
        {
            // Copied to a local so the null check and the later use see the same reference.
            var nativeConverter = _nativeConverter;
            if (null != nativeConverter) nativeConverter.Dispose();
        }

        public unsafe Thorlabs_MotionControl_Converters__ScaledRangeConverter* NativePtr()
        {
            return (_nativeConverter.Ptr());
        }

        public unsafe double ToPhysicalUnits( int deviceUnitValue )
        {
            var nativeConverter = _nativeConverter;

            if( nativeConverter == null)
            {
                // With no native converter the device value is returned unchanged, so 1500 becomes
                // 1500.0.
                return (deviceUnitValue);
            }

            return thorlabs_motioncontrol_converters_ScaledRangeConverter_toPhysicalUnits((nativeConverter.Ptr()), deviceUnitValue);
        }

        public unsafe int ToDeviceUnits( double physicalValue )
        {
            var nativeConverter = _nativeConverter;

            if( nativeConverter == null)
            {
                // The fallback uses Math.Round's default round-half-to-even rule, so 2.5 gives 2
                // and 3.5 gives 4.
                return( (int) System.Math.Round(physicalValue) );
            }

            return thorlabs_motioncontrol_converters_ScaledRangeConverter_toDeviceUnits((nativeConverter.Ptr()), physicalValue);
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNativeConverter();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected class SharedPtr : Thorlabs.MotionControl.GenericMotorCLI.SharedPtr_t
        {
            /// <summary>
            /// The typed constructor passes the converter pointer to the SharedPtr_t base, which
            /// holds it.
            /// </summary>
            public unsafe SharedPtr(Thorlabs_MotionControl_Converters__ScaledRangeConverter* ptr) : base (ptr) { }
        }
    }
}
