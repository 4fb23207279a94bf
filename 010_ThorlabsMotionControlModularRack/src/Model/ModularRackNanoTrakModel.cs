/*
 * Presents one NanoTrak channel of a modular rack as a generic NanoTrak model. It follows the same
 * pattern as the other rack models: channel lookup by index, with Device and Controller exposing
 * the channel and the rack to the base class. FetchDeviceInfo stores the rack and channel info and
 * checks the rack serial number. GetMaxTravel checks only that the device is connected before it
 * asks the channel; it reports device errors and returns null.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.TIARangeParameters;
using Thorlabs.MotionControl.ModularRackCLI.NanoTrak;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.ModularRackUI.Model
{
    public class ModularRackNanoTrakModel : NanoTrakModel, IModularRackDevice
    {
        readonly ModularRack _modularRack;
        readonly NanoTrakChannel _channel;

        /// <summary>
        /// The base constructor gets Range3nA and runs before the body, so _channel and Device are
        /// still null while it executes.
        /// </summary>
        public ModularRackNanoTrakModel(ModularRack modularRack, short channel) : base(TIARange.Range3nA)
        {
            _modularRack = modularRack;
            // The as cast gives null if this slot is not a NanoTrak channel.
            _channel = _modularRack[channel] as NanoTrakChannel;
        }

        #region Implement ModularRackDevice

        public ModularRackDevices ModularRackDeviceType => ModularRackDevices.ModularRackNanoTrak;

        #endregion

        public ModularRack Rack => _modularRack;

        public NanoTrakChannel Channel => _channel;

        public override IGenericNanoTrakBase<NanoTrakStatus> Device => _channel;

        public override IGenericCoreDeviceCLI Controller => _modularRack;

        #region Implement ThorlabsGenericDeviceBaseModel

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.Rack) as RackDeviceInfo;

            ChannelInfo = GetDeviceInfo(DeviceInfoType.Channel) as ChannelDeviceInfo;

            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public RackDeviceInfo DeviceInfo { get; private set; }

        public ChannelDeviceInfo ChannelInfo { get; private set; }

        #endregion


        /// <summary>
        /// Gets the maximum range.
        /// </summary>
        /// <returns></returns>
        public Pair<double, double> GetMaxTravel()
        {
            try
            {
                // This uses VerifyDeviceConnected rather than the VerifyDevice check that the
                // motor model uses for its calls.
                VerifyDeviceConnected(GetCurrentMethod());

                return Channel.GetMaxTravel();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }

            // Returned only after a DeviceException has been reported, so callers must test for
            // null before they read the pair.
            return null;
        }
    }
}
