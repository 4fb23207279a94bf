/*
 * Ties a KCube NanoTrak to the shared device view model. DeviceModel accepts one device ID, Device
 * reads the created instance back by cast, and CreateUserControl returns the large or small view
 * with its view model, ignoring the channel argument.
 */
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class KCubeNanoTrakViewModel : DeviceBaseViewModel
    {

        public KCubeNanoTrakViewModel() :
            base(new Model.DeviceModel(new System.Collections.Generic.List<int> { KCube.NanoTrakCLI.KCubeNanoTrak.KCUBE_NANOTRAK_DEVICE_ID }, KCube.NanoTrakCLI.KCubeNanoTrak.CreateKCubeNanoTrak), 1, "KCube.NanoTrak - Unloaded")
        {

        }

        public KCube.NanoTrakCLI.KCubeNanoTrak Device
        {
            // The as cast returns null until a KCubeNanoTrak is loaded.
            get { return _model.Device as KCube.NanoTrakCLI.KCubeNanoTrak; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            var retVal = largeView ? KCube.NanoTrakUI.KCubeNanoTrakUI.CreateLargeView(Device, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings) : KCube.NanoTrakUI.KCubeNanoTrakUI.CreateSmallView(Device, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        }
    }

}
