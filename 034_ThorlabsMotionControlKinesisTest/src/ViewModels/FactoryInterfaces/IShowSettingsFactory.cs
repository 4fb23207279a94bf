/*
 * Lets view models open the modal settings dialog for a config without depending on a window type.
 */
using Thorlabs.MotionControl.Kinesis.TestClient.Model;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FactoryInterfaces
{
    public interface IShowSettingsFactory
    {
        bool ShowSettings(AppConfig config);
    }
}
