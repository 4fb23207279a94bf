/*
 * Adapts a K-Cube piezo controller to the generic piezo model. The shared piezo UI reaches the
 * device through Device and Controller, and it gets the settings options and controller info from
 * the same object.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.KCube.PiezoCLI;

namespace Thorlabs.MotionControl.KCube.PiezoUI.Model
{
    /// <summary>
    /// Model of a K-Cube piezo controller. Device, Controller and Piezo all return the KCubePiezo
    /// passed to the constructor.
    /// </summary>
    public class KCubePiezoModel : GenericPiezoModel
    {
        private readonly KCubePiezo _piezo;

        public KCubePiezoModel(KCubePiezo piezo)
        {
            _piezo = piezo;
        }

        public KCubePiezo Piezo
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
            return _piezo.SettingsOptions();
        }

        public override void FetchDeviceInfo()
        {
            // The as cast leaves DeviceInfo null if the returned info is not a SingleDeviceInfo.
            DeviceInfo = GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
        }

        /// <summary>
        /// Set only by FetchDeviceInfo, so it stays null until that has run.
        /// </summary>
        public SingleDeviceInfo DeviceInfo { get; private set; }
    }
}
