using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class TCubeBrushlessMotorUI
    {
        public static List<Int32> RegisterDevice()
        {
            var idCodeList = TCubeBrushlessMotor.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.BrushlessMotor);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = TCubeBrushlessMotor.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeBrushlessMotor.UnregisterDevice();
            return result;
        }
    }
}
