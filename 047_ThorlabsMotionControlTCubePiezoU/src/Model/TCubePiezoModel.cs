/*
 * Adapts a TCubePiezo to the generic piezo model. The device, controller and piezo roles all
 * resolve to the one instance. Settings options and device information are read from that device
 * on request.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.TCube.PiezoCLI;

namespace Thorlabs.MotionControl.TCube.PiezoUI.Model
{
    /// <summary>
    /// Model of a T-Cube piezo controller. Device, Controller and Piezo all return the TCubePiezo
    /// passed to the constructor.
    /// </summary>
    public class TCubePiezoModel : GenericPiezoModel
    {
        private readonly TCubePiezo _piezo;

        public TCubePiezoModel(TCubePiezo piezo)
        {
            _piezo = piezo;
        }

        public TCubePiezo Piezo
        {
            get { return _piezo; }
        }

        public override IGenericPiezo Device
        {
            get { return _piezo; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _piezo; }
        }

        public override PiezoSettingsOptions GetSettingsOptions()
        {
            // Options are fetched from the device on each call, not cached.
            return _piezo.SettingsOptions();
        }

        public override void FetchDeviceInfo()
        {
            // The result is cast with as, so controller info that is not a SingleDeviceInfo leaves
            // DeviceInfo null.
            DeviceInfo = GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
        }

        /// <summary>
        /// Null until FetchDeviceInfo has run.
        /// </summary>
        public SingleDeviceInfo DeviceInfo { get; private set; }
    }
}
