/*
 * Wraps a benchtop piezo controller for the shared device view model. DeviceModel creates the
 * device through CreateBenchtopPiezo when either prefix matches, and Device casts it back.
 * CreateUserControl builds a view for one channel and then records that channel, which
 * GenericPiezo exposes through the generic piezo type. Channel holds only the most recently built
 * channel and is null before the first call.
 */
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Accepts two benchtop piezo prefixes, DevicePrefix41 and DevicePrefix71, and offers three channels.
    /// </summary>
    public class BenchtopPiezoViewModel : DeviceBaseViewModel
    {
        public BenchtopPiezoViewModel() : base(new Model.DeviceModel(new System.Collections.Generic.List<int> { Thorlabs.MotionControl.Benchtop.PiezoCLI.BenchtopPiezo.DevicePrefix41,
            Thorlabs.MotionControl.Benchtop.PiezoCLI.BenchtopPiezoCLI.DevicePrefix71 }, Thorlabs.MotionControl.Benchtop.PiezoCLI.BenchtopPiezo.CreateBenchtopPiezo), 3, "Benchtop.Piezo - Unloaded")
        {
            
        }

        public Thorlabs.MotionControl.Benchtop.PiezoCLI.BenchtopPiezo Device
        {
            // The as cast yields null while the model holds no device or a device of another type.
            get { return _model.Device as Thorlabs.MotionControl.Benchtop.PiezoCLI.BenchtopPiezo; }
        }

        public Thorlabs.MotionControl.Benchtop.PiezoCLI.PiezoChannel Channel
        {
            get;
            private set;
        }

        public Thorlabs.MotionControl.GenericPiezoCLI.Piezo.ThorlabsGenericPiezoCLI GenericPiezo
        {
            get { return Channel; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            // The cast on the first branch gives the conditional the type DeviceUserControl, so
            // both view kinds fit retVal. The channel number is narrowed to short for both the
            // view and GetChannel.
            var retVal = largeView ? (DeviceUserControl)Benchtop.PiezoUI.BenchtopPiezoUI.CreateLargeView(Device, (short)channel, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings) : Benchtop.PiezoUI.BenchtopPiezoUI.CreateSmallView(Device, (short)channel, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            Channel = Device.GetChannel((short)channel);
            return retVal;
        }
    }
}
