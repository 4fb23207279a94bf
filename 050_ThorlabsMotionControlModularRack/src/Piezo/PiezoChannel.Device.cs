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

        public override GenericPiezoCLI.Piezo.PiezoConfiguration GetPiezoConfiguration(string serialNo)
        {
            return new ModularPiezoConfiguration(serialNo);
        }
    }

    /// <summary>
    /// The configuration of a modular rack piezo channel, named by its identity; one of the piezo
    /// module's device type is made when there is none yet.
    /// </summary>
    public class ModularPiezoConfiguration : GenericPiezoCLI.Piezo.PiezoConfiguration
    {
        public ModularPiezoConfiguration(string identity)
        {
            PrivateInternal.Settings.DeviceConfigurationManager manager = PrivateInternal.Settings.DeviceConfigurationManager.Instance;
            if (manager.GetDeviceConfiguration(identity) == null)
            {
                manager.CreateDeviceConfiguration((uint)NoStd.MC.CmdCategory_Piezo, identity, false);
            }
            Internal = manager.GetDeviceConfiguration(identity);
        }
    }
}
