/*
 * Exposes physical motor settings through one read-only ThorlabsMotorPhysical property.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IThorlabsMotorPhysical
    {
        ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical { get; }
    }
}
