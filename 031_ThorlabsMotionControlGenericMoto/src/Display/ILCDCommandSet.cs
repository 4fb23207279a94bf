/*
 * Requests, reads and writes the LCD parameters as one LCDParameters object.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Display
{
    public interface ILCDCommandSet
    {
        void RequestLCDParams();

        LCDParameters GetLCDParams();

        void SetLCDParams(LCDParameters lcdParams);
    }
}
