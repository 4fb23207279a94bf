/*
 * Declares sending either bytes or text to a pipe chosen by int id.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public interface IPipeClientMethods
    {
        bool SendToPipe(int id, byte[] byteArray);
        bool SendToPipe(int id, string text);
    }
}
