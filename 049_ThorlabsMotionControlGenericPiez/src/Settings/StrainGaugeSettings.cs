namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// Settings sections that only some piezo and strain gauge cubes have; their devices fill them in.
    /// </summary>
    public class ForceCalibrationSettings
    {
    }

    public class KCubeMMISettingsStrainGauge
    {
    }

    public class KCubeTriggerConfigSettingsStrainGauge
    {
    }

    public class KCubeTriggerConfigSettings
    {
    }
}
