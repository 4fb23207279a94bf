using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.TCube.NanoTrakCLI;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.Model
{
    /// <summary>
    /// The T-Cube NanoTrak as the panel sees it: the device is its own controller, and each call
    /// checks the device and reports a device exception instead of throwing it.
    /// </summary>
    public class TCubeNanoTrakModel : NanoTrakModel
    {
        private readonly TCubeNanoTrak _nanoTrak;

        public TCubeNanoTrakModel(TCubeNanoTrak nanoTrak)
            : base(TIARangeParameters.TIARange.Range3nA)
        {
            _nanoTrak = nanoTrak;
        }

        public new TCubeNanoTrak NanoTrak => _nanoTrak;

        public override IGenericNanoTrakBase<NanoTrakStatus> Device => _nanoTrak;

        public override IGenericCoreDeviceCLI Controller => _nanoTrak;

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }
    }
}
