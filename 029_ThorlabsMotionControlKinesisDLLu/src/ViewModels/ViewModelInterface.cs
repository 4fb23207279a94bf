/*
 * Declares two single-method callbacks, Close and SelectionChanged, for implementers.
 */
namespace Thorlabs.MotionControl.Kinesis.DLLutility.ViewModels
{
    public interface IClosable
    {
        void Close();
    }

    public interface IDeviceTypeOwner
    {
        void SelectionChanged();
    }
}
