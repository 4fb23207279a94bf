using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.StepperMotorCLI;
using Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class TCubeStepperUI
    {
        public static List<Int32> RegisterDevice()
        {
            var idCodeList = TCubeStepper.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.StepperMotor);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = TCubeStepper.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeStepper.UnregisterDevice();
            return result;
        }
    }
}
