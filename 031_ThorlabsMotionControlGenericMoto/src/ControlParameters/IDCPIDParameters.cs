/*
 * Requests, reads and writes the DC PID parameters as one DCPIDParameters object.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public interface IDCPIDParameters
    {
        void RequestDCPIDParams();
        DCPIDParameters GetDCPIDParams();
        void SetDCPIDParams(DCPIDParameters DCPIDParameters);
    }
}
