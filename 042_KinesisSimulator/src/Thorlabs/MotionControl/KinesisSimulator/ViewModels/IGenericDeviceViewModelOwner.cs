/*
 * Lets a device view model ask its owner to toggle connections and clear output.
 */
namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    public interface IGenericDeviceViewModelOwner
    {
        void EnableConnection(long deviceID);
        void DisableConnection(long deviceID);
        void ClearAllOutput();
    }
}
