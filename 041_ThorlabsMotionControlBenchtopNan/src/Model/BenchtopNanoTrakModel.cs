using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.Model
{
    /// <summary>
    /// The benchtop NanoTrak as the panel sees it: the device is its own controller, and each call
    /// checks the device and reports a device exception instead of throwing it.
    /// </summary>
    public class BenchtopNanoTrakModel : NanoTrakModel
    {
        private readonly BenchtopNanoTrak _nanoTrak;

        public BenchtopNanoTrakModel(BenchtopNanoTrak nanoTrak)
            : base(TIARangeParameters.TIARange.Range3nA)
        {
            _nanoTrak = nanoTrak;
        }

        public new BenchtopNanoTrak NanoTrak => _nanoTrak;

        public override IGenericNanoTrakBase<NanoTrakStatus> Device => _nanoTrak;

        public override IGenericCoreDeviceCLI Controller => _nanoTrak;

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// The travel of the two outputs; null when the device can't be reached.
        /// </summary>
        public Pair<double, double> GetMaxTravel()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _nanoTrak.GetMaxTravel();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return null;
        }
    }
}
