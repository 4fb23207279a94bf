/*
 * Presents a piezo unit inside a modular rack through the shared device view model.
 * CreateModularPiezo makes the rack that DeviceModel holds, and Device returns it.
 * CreateUserControl creates the piezo view for one channel, then looks up that channel with
 * GetPiezoChannel, and GenericPiezo returns it as the generic piezo type. ModularPiezo keeps only
 * the last channel shown.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.ModularRackUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.ModularRackCLI.Piezo;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class ModularPiezoViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Acts as the DeviceModel factory, creating a ModularRack with the fixed code 51 and the
        /// given serial number.
        /// </summary>
        public static ModularRack CreateModularPiezo(string serialNo)
        {
            return ModularRack.CreateModularRack(51, serialNo);
        }

        /// <summary>
        /// The base receives 2 with the ModularPiezoUnit constant.
        /// </summary>
        public ModularPiezoViewModel() :
            base(new DeviceModel(new List<int> { ThorlabsModularRackComponentConstants.ModularPiezoUnit }, CreateModularPiezo), 2, "ModularRack.Piezo - Unloaded")
        {
            
        }

        public ModularRack Device
        {
            // The property is null until a ModularRack is loaded.
            get { return _model.Device as ModularRack; }
        }

        public PiezoChannel ModularPiezo
        {
            get; private set;
        }

        public ThorlabsGenericPiezoCLI GenericPiezo
        {
            get { return ModularPiezo; }
        }

        public override Thorlabs.MotionControl.DeviceManagerUI.DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            Thorlabs.MotionControl.DeviceManagerUI.DeviceUserControl retVal = largeView ? ModularRackUI.ModularRackUI.CreatePiezoLargeView(Device, (short)channel, DeviceSettingsUseOptionType.UseFileSettings) : ModularRackUI.ModularRackUI.CreatePiezoSmallView(Device, (short)channel, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            // The channel is assigned only after the view is built, so a failing view leaves the
            // previous channel in place.
            ModularPiezo = Device.GetPiezoChannel((short)channel);
            return retVal;
        }
    }
}
