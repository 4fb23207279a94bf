namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// The level of an output port; On is High.
    /// </summary>
    public enum OutputPortStates
    {
        Low = 0,
        High = 1,
        On = High,
    }

    /// <summary>
    /// What a device can restore after a sequence: nothing, its position, or all its state. The
    /// second names of each level share its value.
    /// </summary>
    public enum PostSequenceRestoreTypes
    {
        None = 0,
        NoRestore = None,
        AllowNone = None,
        Move = 1,
        All = 2,
        AllowAll = All,
        RestoreParametersAndParams = All,
        FullRestoreMustStop = All,
    }

    public delegate void DeviceErrorUpdateDelegate(object sender, ErrorUpdateBaseEventArgs e);

    public delegate void SettingsUpdateDelegate(object sender, SettingsUpdateEventArgs e);

    public delegate void CommsListenerDelegate(object sender, CommsListenerEventArgs e);
}

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>The kind of failure a device's USB interface return code reports.</summary>
    public enum DeviceReturnCodeCatagory
    {
        ErrorCheckFT = 1,
        WarningFT = 2,
    }
}
