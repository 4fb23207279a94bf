namespace Thorlabs.MotionControl.ModularRackCLI.NanoTrak
{
    public partial class NanoTrakChannel
    {
        /// <summary>
        /// Opens the NanoTrak module of this channel's bay.
        /// </summary>
        public override unsafe void ConnectDevice(string serialNo)
        {
            NativeDestroy();
            base.ConnectDevice(serialNo);
            OpenNanoTrak(_bay);
            _pNanoTrakDevice = new NativeStateMachinePtr((std.NativeStateMachine*)NativeModule.CreateCoreDevice(serialNo));
            BuildFunctionActorCollection();
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
        }

        public virtual void DisconnectDevice()
        {
            NativeDestroy();
        }
    }
}
