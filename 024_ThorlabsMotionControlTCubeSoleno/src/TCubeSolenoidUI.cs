/*
 * Registers the T-Cube solenoid with the device manager. RegisterDevice takes the id codes from
 * the device layer, gives each id a new UIFactory, the solenoid category and the view model's
 * image, and returns the ids. UnregisterDevice removes the UI for every supported id before
 * unregistering the device layer.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.SolenoidCLI;
using Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.SolenoidUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeSolenoidUI
    {
        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeSolenoid.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Solenoid);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = TCubeSolenoid.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeSolenoid.UnregisterDevice();
            return result;
        }
    }
}
