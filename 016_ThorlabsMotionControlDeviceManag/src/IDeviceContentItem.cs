/*
 * A comparable entry in a device holder's list that pairs a device and its reference view model
 * with its user control and index.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public interface IDeviceContentItem : IComparable
    {
        DeviceUserControl DeviceUserControl { get; set; }
        DeviceReferenceViewModel DeviceReference { get; }
        DeviceReference Device { get; }
        int Index { get; }
    }
}
