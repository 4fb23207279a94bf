namespace Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters
{
    /// <summary>
    /// Parameter blocks handed to and read from the device as a whole; the device keeps each as set.
    /// </summary>
    public class LUTWaveParameters
    {
    }

    public class KCubeMMIParams
    {
    }

    public class KCubeTriggerConfigParams
    {
    }

    public class KCubeMMIParamsStrainGauge
    {
    }

    public class KCubeTriggerConfigParamsStrainGauge
    {
    }

    public class IOSettings
    {
    }
}
