using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.TECUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeTECUI
    {
        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeTEC.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.TEC);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = TCubeTEC.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeTEC.UnregisterDevice();
            return result;
        }
    }
}
