/*
 * Adapts one KCubeStrainGauge to the StrainGaugeModel base class, so shared strain gauge views
 * reach the cube through the overridden members. FetchDeviceInfo caches the controller's info.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI.Model
{
    /// <summary>
    /// Model of a K-Cube strain gauge reader. Device, Controller and StrainGauge all return the
    /// KCubeStrainGauge passed to the constructor.
    /// </summary>
    public class KCubeStrainGaugeModel : StrainGaugeModel
    {
        private readonly KCubeStrainGauge _strainGauge;

        public KCubeStrainGaugeModel(KCubeStrainGauge strainGauge)
        {
            _strainGauge = strainGauge;
        }

        public KCubeStrainGauge StrainGauge
        {
            get { return _strainGauge; }
        }

        public override IGenericStrainGauge Device
        {
            get { return _strainGauge; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _strainGauge; }
        }

        public override void FetchDeviceInfo()
        {
            // The as cast leaves DeviceInfo null when the returned info is not a SingleDeviceInfo.
            // DeviceInfo also stays null until this method is first called.
            DeviceInfo = GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }
    }
}
