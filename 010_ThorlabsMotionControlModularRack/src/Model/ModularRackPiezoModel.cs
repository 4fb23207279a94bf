/*
 * Presents one piezo channel of a modular rack as a generic piezo model. The channel is looked up
 * by index in the constructor and is exposed as Device, with the rack as Controller. Settings
 * options are read directly from the channel. FetchDeviceInfo stores the rack and channel info and
 * checks the rack serial number.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.ModularRackCLI.Piezo;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;

namespace Thorlabs.MotionControl.ModularRackUI.Model
{
    public class ModularRackPiezoModel : GenericPiezoModel, IModularRackDevice
    {
        readonly ModularRack _modularRack;
        readonly PiezoChannel _channel;

        public ModularRackPiezoModel(ModularRack modularRack, short channel)
        {
            _modularRack = modularRack;
            // The as cast gives null if the slot at this index holds a different channel type.
            _channel = _modularRack[channel] as PiezoChannel;
        }

        #region Implement IModularRackDevice

        public ModularRackDevices ModularRackDeviceType => ModularRackDevices.ModularRackPiezo;

        #endregion

        public ModularRack Rack => _modularRack;

        public PiezoChannel Channel => _channel;

        public override IGenericPiezo Device => _channel;

        public override IGenericCoreDeviceCLI Controller => _modularRack;

        public override PiezoSettingsOptions GetSettingsOptions()
        {
            // There is no verify step or try/catch here, so any exception from the channel goes
            // straight to the caller.
            return Channel.SettingsOptions();
        }

        #region Implement ThorlabsGenericDeviceBaseModel
        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.Rack) as RackDeviceInfo;

            ChannelInfo = GetDeviceInfo(DeviceInfoType.Channel) as ChannelDeviceInfo;

            // Run this after both lookups so the rack info is available to check; DeviceInfo and
            // ChannelInfo are null until this method has run.
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public RackDeviceInfo DeviceInfo { get; private set; }

        public ChannelDeviceInfo ChannelInfo { get; private set; }
        #endregion
    }
}
