/*
 * Settings-group interfaces for K-Cube strain gauges. They expose MMI and trigger configuration
 * settings read-only to implementing settings classes.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    public interface IKCubeStrainGaugeMMISettings
    {
        KCubeMMISettingsStrainGauge MMISettings { get; }
    }

    public interface IKCubeStrainGaugeTriggerConfigSettings
    {
        KCubeTriggerConfigSettingsStrainGauge TriggerConfigSettings { get; }
    }
}
