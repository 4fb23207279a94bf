/*
 * Presents a stepper motor unit inside a modular rack through the shared device view model.
 * CreateModularStepperMotor builds the rack for DeviceModel, and Device reads it back.
 * CreateUserControl creates the stepper view for the requested channel and then stores that
 * channel, which GenericStepperMotor hands out as a GenericAdvancedMotorCLI. The stored channel is
 * null before the first call and reflects only the latest one.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.ModularRackUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.ModularRackCLI.StepperMotor;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class ModularStepperViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Used as the DeviceModel factory, creating a ModularRack from the fixed code 50 and the
        /// serial number.
        /// </summary>
        public static ModularRack CreateModularStepperMotor(string serialNo)
        {
            return ModularRack.CreateModularRack(50, serialNo);
        }

        /// <summary>
        /// The base receives 2 together with the ModularStepperMotorUnit constant.
        /// </summary>
        public ModularStepperViewModel() :
            base(new DeviceModel(new List<int> { ThorlabsModularRackComponentConstants.ModularStepperMotorUnit }, CreateModularStepperMotor), 2, "ModularRack.Stepper - Unloaded")
        {
            
        }

        public ModularRack Device
        {
            // The property is the rack, or null when the model holds none.
            get { return _model.Device as ModularRack; }
        }

        public StepperMotorChannel ModularStepperMotor
        {
            get; private set;
        }

        public GenericAdvancedMotorCLI GenericStepperMotor
        {
            get { return ModularStepperMotor; }
        }

        public override Thorlabs.MotionControl.DeviceManagerUI.DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            Thorlabs.MotionControl.DeviceManagerUI.DeviceUserControl retVal = largeView ? ModularRackUI.ModularRackUI.CreateStepperMotorLargeView(Device, (short)channel, DeviceSettingsUseOptionType.UseFileSettings) : ModularRackUI.ModularRackUI.CreateStepperMotorSmallView(Device, (short)channel, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            // GetStepperChannel receives the same short-cast channel number as the view factory.
            ModularStepperMotor = Device.GetStepperChannel((short)channel);
            return retVal;
        }
    }
}
