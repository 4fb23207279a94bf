/*
 * Wraps a benchtop precision piezo for the shared device view model. DeviceModel builds the device
 * from either of two prefixes, Device reads it back by cast, and CreateUserControl creates a large
 * or small view for the requested channel before storing that channel. GenericPiezo then exposes
 * the stored channel as the generic piezo type.
 */
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class BenchtopPrecisionPiezoViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Both prefix constants share one factory, and the base receives 1 and the unloaded label.
        /// </summary>
        public BenchtopPrecisionPiezoViewModel()
            : base(new Model.DeviceModel(new System.Collections.Generic.List<int> { Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI.BenchtopPrecisionPiezoCLI.DevicePrefix44,
            Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI.BenchtopPrecisionPiezoCLI.DevicePrefix95 }, Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI.BenchtopPrecisionPiezo.CreateBenchtopPiezo), 1, "Benchtop.PrecisionPiezo - Unloaded")
        {

        }

        public Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI.BenchtopPrecisionPiezo Device
        {
            // The property is null until the model holds a BenchtopPrecisionPiezo, because as
            // returns null on a missing device or a mismatched type.
            get { return _model.Device as Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI.BenchtopPrecisionPiezo; }
        }

        public Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI.PrecisionPiezoChannel Channel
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
            var retVal = largeView ? Benchtop.PrecisionPiezoUI.BenchtopPrecisionPiezoUI.CreateLargeView(Device, (short)channel, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings) : Benchtop.PrecisionPiezoUI.BenchtopPrecisionPiezoUI.CreateSmallView(Device, (short)channel, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            // The channel is assigned only after the view has been created, so if view creation
            // throws, Channel keeps its earlier value.
            Channel = Device.GetChannel((short)channel);
            return retVal;
        }
    }
}
