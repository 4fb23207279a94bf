/*
 * Exposes LCD move settings through a single read-only LCDMove property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface ILCDMoveSettings
    {
         LCDMoveSettings LCDMove { get; }
    }
}
