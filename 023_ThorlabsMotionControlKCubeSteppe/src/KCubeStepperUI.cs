using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.StepperMotorCLI;
using Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class KCubeStepperUI
    {
        public static List<Int32> RegisterDevice()
        {
            var idCodeList = KCubeStepper.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.StepperMotor);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = KCubeStepper.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            KCubeStepper.UnregisterDevice();
            return result;
        }
    }
}
