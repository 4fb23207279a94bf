/*
 * Shows a block of history text that the caller supplies, through one call.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.FactoryInterfaces
{
    public interface IShowHistoryFactory
    {
        void ShowHistory(string historyText);
    }
}
