/*
 * Contract for starting a parameter reset and asking whether a reset is active.
 */
namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels
{
    public interface IResetParametersToDefaults
    {
        void ResetParameters();

        bool ResetParametersToDefaultsActive { get; }
    }
}
