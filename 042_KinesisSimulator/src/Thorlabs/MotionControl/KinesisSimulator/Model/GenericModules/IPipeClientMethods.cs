/*
 * Sends bytes or text over the pipe, tagged with a numeric id.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public interface IPipeClientMethods
    {
        bool SendToPipe(int id, byte[] byteArray);
        bool SendToPipe(int id, string text);
    }
}
