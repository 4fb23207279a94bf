/*
 * Declares a callback through which a position units string is pushed.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    public interface IUnitsUser
    {
        void UpdatePositionUnits(string units);
    }
}
