namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Header type of a rack: the controller is Active, each card in a bay InUse.
    /// </summary>
    public enum StateFlags : ushort
    {
        InUse = 0x01,
        Active = 0x02
    }

    /// <summary>
    /// Address of the single channel of a K-Cube.
    /// </summary>
    public enum LocalChannels : byte
    {
        Channel1 = GenericDeviceBase.DeviceAddress
    }

    /// <summary>
    /// Header hardware type of a controller; 16 as the other K-Cubes report.
    /// </summary>
    public enum ControllerTypes : ushort
    {
        KCube = 16
    }

    /// <summary>
    /// Stage type codes of the vertical stage actuators.
    /// </summary>
    public enum Actuator : ushort
    {
        KVS30 = 1,
        KVS30_M = 2
    }
}
