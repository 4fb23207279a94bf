/*
 * Binds one benchtop NanoTrak to the shared device view model. The constructor hands DeviceModel a
 * single device ID and the device factory, Device reads the created instance back, and
 * CreateUserControl builds the view and then records the device as Channel, so Channel and
 * GenericNanoTrak stay null until a control has been built.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class BenchtopNanoTrakViewModel : DeviceBaseViewModel
    {

        /// <summary>
        /// Only OLD_NANOTRAK_DEVICE_ID is accepted; the base also receives 1 and the unloaded
        /// label.
        /// </summary>
        public BenchtopNanoTrakViewModel() :
            base(new DeviceModel(new List<int> { BenchtopNanoTrakCLI.OLD_NANOTRAK_DEVICE_ID }, BenchtopNanoTrak.CreateBenchtopNanoTrak), 1, "Benchtop.NanoTrak - Unloaded")
        { }

        public BenchtopNanoTrak Device 
        {
            get { return _model.Device as BenchtopNanoTrak; }
        }

        public BenchtopNanoTrak Channel
        {
            get; private set;
        }

        public ThorlabsGenericNanoTrakCLI GenericNanoTrak
        {
            get 
            {
                return Channel;
            }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            var retVal = largeView ? BenchtopNanoTrakUI.CreateLargeView(Device, DeviceSettingsUseOptionType.UseFileSettings) : BenchtopNanoTrakUI.CreateSmallView(Device, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            // The whole device doubles as the channel, and the channel argument is ignored here.
            Channel = Device;
            return retVal;
        }
    }

}
