using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.DCServoCLI;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.DCServoUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class KCubeDCServoUI
    {
        public static List<Int32> RegisterDevice()
        {
            var idCodeList = KCubeDCServo.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.DCServo);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = KCubeDCServo.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            KCubeDCServo.UnregisterDevice();
            return result;
        }
    }
}
