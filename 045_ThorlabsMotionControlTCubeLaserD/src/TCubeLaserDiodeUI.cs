using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeLaserDiodeUI
    {
        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeLaserDiode.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.LaserDiode);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = TCubeLaserDiode.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeLaserDiode.UnregisterDevice();
            return result;
        }
    }
}
