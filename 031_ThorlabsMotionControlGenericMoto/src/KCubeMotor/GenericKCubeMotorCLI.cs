/*
 * Abstract base for KCube motor devices that joins the KCube and lockable-device interfaces to the
 * advanced motor class. Its Dispose override hands both the disposing call and the finalizer call
 * to the base class's Dispose.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{   
    public abstract partial class GenericKCubeMotorCLI : GenericAdvancedMotorCLI, IKCubeMotor, ILockableDeviceCLI
    {
        protected GenericKCubeMotorCLI() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // call the base class's Dispose()
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
    }
}
