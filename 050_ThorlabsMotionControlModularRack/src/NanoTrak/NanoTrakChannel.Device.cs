using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.Tools.Common;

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

        protected override unsafe NanoTrakDeviceSettings CreateNanoTrakDeviceSettings(System.IntPtr ptr, sbyte* name)
        {
            return new Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings(ptr, name);
        }

        /// <summary>
        /// The horizontal and vertical travel of the circle: its positions span 0 to 10 NanoTrak
        /// units on each axis (the range the circle home position is checked against).
        /// </summary>
        public Pair<double, double> GetMaxTravel()
        {
            return new Pair<double, double>(10.0, 10.0);
        }
    }

    /// <summary>
    /// The configuration of a modular rack NanoTrak channel.
    /// </summary>
    public class ModularNanoTrakConfiguration : NanoTrakConfiguration
    {
        public ModularNanoTrakConfiguration(string serialNo)
        {
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}
