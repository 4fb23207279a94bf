using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using USBMonitorEventArgs = USBDeviceManager.USBMonitorEventArgs;

    /// <summary>
    /// Singleton that turns raw USB plug and unplug events into lists of serial numbers, measured
    /// against the active device list the caller keeps up to date.
    /// </summary>
    public class USBDeviceManager
    {
        /// <summary>
        /// The USBMonitor that monitors USB plug-ns or removes that  are used to determine when to update the get device list
        /// </summary>
        private Tools.WPF.USBMonitor _usbMonitor;

        /// <summary>
        /// The singleton instance of the class
        /// </summary>
        private static USBDeviceManager _instance;

        /// <summary>
        /// and an internal list of devices
        /// </summary>
        private List<String> _currentDevices;


        /// <summary>
        /// Private so the only instance comes from Instance(). The monitor is subscribed once here
        /// and stays subscribed for the life of the singleton.
        /// </summary>
        private USBDeviceManager()
        {
            _usbMonitor = new Tools.WPF.USBMonitor();
            _usbMonitor.UsbDeviceChanged += new Tools.WPF.USBMonitor.USB_Device_Changed(USBDeviceChanged1);
            _currentDevices = new List<String>();
        }

        public enum USBAction
        {
            Added = 1,
            Removed = 2
        }

        /// <summary>
        ///  A USB Class for returning to the USB event delegates that caller.
        ///  Intended to tell the caller that a USB device has changed
        ///  Retries USB Mode (Add, Remove) and the Serial Numbers.
        /// </summary>

        public class USBMonitorEventArgs : EventArgs
        {
            private List<String> _serialNos;
            private USBAction _mode;

            public USBMonitorEventArgs(USBAction mode, List<String> serialNos)
            {
                // The caller's list is stored by reference, not copied.
                this._serialNos = serialNos;
                this._mode = mode;
            }

            public List<String> SerialNos { get { return this._serialNos; } }
            public USBAction Mode { get { return this._mode; } }
        }

        /// <summary>
        /// This delegate can be used to register notification for issues relating to the USB monitor. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void USBDeviceMonitorDelegate(object sender, USBMonitorEventArgs e);

        /// <summary>
        /// This event is used as a general purpose callback to inform the user that a device has been added or removed from the system.
        /// </summary>
        public event USBDeviceMonitorDelegate USBDeviceMonitorUpdate;

        /// <summary>
        /// Returns the singleton instance of the USBDeviceManager class
        /// </summary>
        public static USBDeviceManager Instance()
        {
            // Created on the first call. Later calls return the same object, so there is only ever
            // one monitor subscription.
            if (_instance == null)
            {
                _instance = new USBDeviceManager();
            }

            return _instance;

        }

        /// <summary>
        /// Call to set the active device list. Used to inform of devices added or removed
        /// </summary>
        public void SetActiveDevice(List<String> list)
        {
            // Stores the caller's list by reference, so later AddActiveDevice and
            // RemoveActiveDevice calls also change the caller's list.
            _currentDevices = list;
        }

        /// <summary>
        /// Call to add a device into the list that the USB Monitor can send insfomration on
        /// </summary>
        /// <param name="device"></param>
        public void AddActiveDevice(string device)
        {
            // The Contains check keeps the active list free of duplicate serial numbers.
            if (!_currentDevices.Contains(device))
            {
                _currentDevices.Add(device);
            }
        }

        /// <summary>
        /// Call to remove a device from the list that the USB Monitor can send insfomration on
        /// </summary>
        /// <param name="device"></param>
        public void RemoveActiveDevice(string device)
        {
            if (_currentDevices.Contains(device))
            {
                _currentDevices.Remove(device);
            }
        }



        /// <summary>
        /// This handler never changes _currentDevices. An added device keeps being reported on
        /// later Added events until the caller calls AddActiveDevice for it.
        /// </summary>
        private void USBDeviceChanged1(Tools.WPF.USBMonitor.USBState state, uint pid, uint vid)
        {
            //pids of interest
            const ushort PID_TCube_DC = 0xFAF0;
            const ushort VID_Thorlabs = 0x0403;
            const ushort VID_Benchtop = (ushort)0x26D1;

            // Accepts only one PID under the first vendor ID, but any nonzero PID under the
            // second. Every other USB event is ignored.
            if (((vid == VID_Thorlabs) && ((pid == PID_TCube_DC))) ||
                ((vid == VID_Benchtop) && (pid > 0)))
            {
                // The outer catch also swallows exceptions thrown by subscribers' handlers, so
                // they never reach the USB monitor.
                try
                {
                    try
                    {
                        // A failed rebuild does not stop the comparison below.
                        DeviceManagerCLI.BuildDeviceList();
                    }
                    catch (Exception) { };  //If the DLL isn't loaded then there is nothing to do.

                    List<string> deviceAdded = DeviceManagerCLI.GetDeviceList();
                    List<string> dev = new List<string>();
                    //New "added" changed" detected Do Stuff
                    if (state == Tools.WPF.USBMonitor.USBState.Added)
                    {
                        foreach (string device in deviceAdded)
                        {
                            if (!_currentDevices.Contains(device))
                            {
                                dev.Add(device);
                            }
                        }
                        // Raised even when dev is empty, for example when every listed device is
                        // already active.
                        USBDeviceMonitorUpdate?.Invoke(this, new USBMonitorEventArgs(USBAction.Added, dev));
                    }

                    //We have had usb remove
                    if (state == Tools.WPF.USBMonitor.USBState.Removed)
                    {
                        foreach (string device in _currentDevices)
                        {
                            if (!deviceAdded.Contains(device))
                            {
                                dev.Add(device);
                            }
                        }
                        USBDeviceMonitorUpdate?.Invoke(this, new USBMonitorEventArgs(USBAction.Removed, dev));
                    }
                }
                catch (Exception) { }
            }
        }


    }
}
