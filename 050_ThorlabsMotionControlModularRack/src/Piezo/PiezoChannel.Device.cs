namespace Thorlabs.MotionControl.ModularRackCLI.Piezo
{
    public partial class PiezoChannel
    {
        /// <summary>
        /// Opens the piezo module of this channel's bay.
        /// </summary>
        public override unsafe void ConnectDevice(string serialNo)
        {
            DestroyNative();
            base.ConnectDevice(serialNo);
            OpenPiezo(_bay, 750, 0);
            _pPiezoDevice = new NativeStateMachinePtr((std.NativeControlBlock*)NativeModule.CreateCoreDevice(serialNo));
            BuildFunctionActorCollection();
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
        }

        public virtual void DisconnectDevice()
        {
            DestroyNative();
        }
    }
}
