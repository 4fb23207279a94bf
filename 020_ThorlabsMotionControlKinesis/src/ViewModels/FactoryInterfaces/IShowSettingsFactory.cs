/*
 * Shows settings for an app configuration and options model, and returns a boolean result.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.FactoryInterfaces
{
    public interface IShowSettingsFactory
    {
        bool ShowSettings(Thorlabs.MotionControl.Kinesis.Model.AppConfig config, Thorlabs.MotionControl.Kinesis.Model.OptionsModel options);
    }
}
