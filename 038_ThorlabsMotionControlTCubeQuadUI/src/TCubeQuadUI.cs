/*
 * Connects the quad device types to the device manager's UI. RegisterDevice has the device library
 * register its types, then attaches a UIFactory under the Quad category and a display image to
 * each returned id code. UnregisterDevice removes the UI of each supported type before
 * unregistering the devices, and returns those codes.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.QuadUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeQuadUI
    {
        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeQuad.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each id code gets its own factory instance.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Quad);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = TCubeQuad.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeQuad.UnregisterDevice();
            return result;
        }
    }
}
