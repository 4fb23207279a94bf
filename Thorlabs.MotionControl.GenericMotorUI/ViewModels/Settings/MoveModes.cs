namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// Jog modes offered in the settings; the values are those of JogParametersBase.JogModes.
    /// </summary>
    public enum JogModesX : short
    {
        Continuous = 1,
        Jog = 2
    }

    /// <summary>
    /// Stop modes offered in the settings; the values are those of JogParametersBase.StopModes.
    /// </summary>
    public enum StopModesX : short
    {
        Immediate = 1,
        Profiled = 2
    }
}
