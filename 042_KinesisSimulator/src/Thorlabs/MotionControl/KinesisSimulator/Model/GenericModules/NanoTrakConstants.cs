namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Piezo input voltage limit IDs; cast into the DeviceConstants enums, so they follow on from
    /// its IDs in set, request, get order.
    /// </summary>
    public static class PiezoConstants
    {
        public enum Setters : ushort { PZMOT_SETINPUTVOLTSLIMIT = 0xC80 }
        public enum Requests : ushort { PZMOT_REQINPUTVOLTSLIMIT = 0xC81 }
        public enum Getters : ushort { PZMOT_GETSETINPUTVOLTSLIMIT = 0xC82 }
    }

    /// <summary>
    /// NanoTrak loop IDs, numbered as PiezoConstants.
    /// </summary>
    public static class NanoTrakConstants
    {
        public enum Setters : ushort { PZMOT_SETLOOPBANDWIDTH = 0xC83, PZMOT_SETLOOPSENSOR = 0xC86 }
        public enum Requests : ushort { PZMOT_REQLOOPBANDWIDTH = 0xC84, PZMOT_REQLOOPSENSOR = 0xC87 }
        public enum Getters : ushort { PZMOT_GETSETLOOPBANDWIDTH = 0xC85, PZMOT_GETSETLOOPSENSOR = 0xC88 }
    }
}
