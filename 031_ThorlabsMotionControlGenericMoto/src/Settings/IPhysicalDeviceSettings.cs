/*
 * Same ThorlabsMotorPhysical property as IThorlabsMotorPhysical; one implementation satisfies both
 * interfaces.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public interface IPhysicalDeviceSettings
    {
        ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical { get; }
    }
}
