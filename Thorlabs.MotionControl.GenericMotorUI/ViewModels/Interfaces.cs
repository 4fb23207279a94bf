using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels
{
    /// <summary>
    /// The motor's configuration and units as handed to the settings dialogs.
    /// </summary>
    public interface IMotorMoveSettings
    {
        MotorConfiguration DeviceConfiguration { get; }
        string ActuatorName { get; }
        string ActuatorGenericName { get; }
        string ActuatorFilter { get; }
        DeviceUnitConverter UnitConverter { get; }
        AdvancedMotorLimits AdvancedMotorLimits { get; }
    }

    /// <summary>
    /// Marks a display view model that owns a motor controller.
    /// </summary>
    public interface IMotorControllerOwner
    {
    }

    public interface IResetStageToDefaultsHandler
    {
        void ResetStageToDefaults();
        bool ResetStageToDefaultsActive { get; }
    }
}
