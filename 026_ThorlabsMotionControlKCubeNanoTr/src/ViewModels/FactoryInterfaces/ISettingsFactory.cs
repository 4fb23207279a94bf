/*
 * Declares the dialog operations for KCube NanoTrak settings and actuator selection. ShowSettings
 * works on a NanoTrakConfiguration with scanner access and a version, and returns a persist flag
 * through an out parameter. AutoSelectActuator builds a selection view model that
 * UserSelectActuator can show under a parent window. SelectActuator takes the same inputs but
 * returns only a bool.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;
using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;
using DeviceConfiguration = Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;


namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels.FactoryInterfaces
{
    public interface ISettingsFactory
    {
        bool ShowSettings(NanoTrakConfiguration settings, IXYScanner scanner, Version version,
            out Boolean persist);

        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, String device, String serialNo);
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, String device, String serialNo);
        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
