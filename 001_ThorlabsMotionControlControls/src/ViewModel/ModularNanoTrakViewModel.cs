/*
 * Presents a NanoTrak unit inside a modular rack through the shared device view model. The device
 * the model creates is the rack itself, built by CreateModularNanoTrak. CreateUserControl builds
 * the NanoTrak view for one rack channel and then fetches that channel, which GenericNanoTrak
 * exposes through the generic NanoTrak type. ModularNanoTrak stays null until the first control is
 * built.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.ModularRackUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.ModularRackCLI.NanoTrak;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class ModularNanoTrakViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Serves as the DeviceModel factory, turning a serial number into a ModularRack created
        /// with the fixed code 52.
        /// </summary>
        public static ModularRack CreateModularNanoTrak(string serialNo)
        {
            return ModularRack.CreateModularRack(52, serialNo);
        }

        /// <summary>
        /// The rack is registered under the ModularNanoTrakUnit constant rather than a device
        /// prefix.
        /// </summary>
        public ModularNanoTrakViewModel() :
            base(new DeviceModel(new List<int> { ThorlabsModularRackComponentConstants.ModularNanoTrakUnit }, CreateModularNanoTrak), 1, "ModularRack.NanoTrak - Unloaded")
        {
            
        }

        public ModularRack Device
        {
            // The property is the rack, not the NanoTrak channel, and is null until the model
            // holds a ModularRack.
            get { return _model.Device as ModularRack; }
        }

        public NanoTrakChannel ModularNanoTrak
        {
            get; private set;
        }
        
        public ThorlabsGenericNanoTrakCLI GenericNanoTrak
        {
            get { return ModularNanoTrak; }
        }

        public override Thorlabs.MotionControl.DeviceManagerUI.DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            Thorlabs.MotionControl.DeviceManagerUI.DeviceUserControl retVal = largeView ?  ModularRackUI.ModularRackUI.CreateNanoTrakLargeView(Device, (short)channel, DeviceSettingsUseOptionType.UseFileSettings) : ModularRackUI.ModularRackUI.CreateNanoTrakSmallView(Device, (short)channel, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            // The channel is fetched after the view exists; the same short value selects both.
            ModularNanoTrak = Device.GetNanoTrakChannel((short)channel);
            return retVal;
        }
    }
}
