/*
 * Read-only VelocityProfile property whose type is the general VelocityProfileSettings, not a
 * Brushless-prefixed settings type.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IBrushlessVelocityProfileSettings 
    {
        VelocityProfileSettings VelocityProfile
        {
             get ;
        }
    }
}
