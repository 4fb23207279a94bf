/*
 * Declares the dialogs the piezo UI uses: one shows the piezo configuration settings and reports
 * through an out flag whether to persist them, and the others choose an actuator configuration for
 * a device and serial number.
 */
using System.Windows;

using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;


namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.FactoryInterfaces
{

    public interface ISettingsFactory
    {
        bool ShowSettings(PiezoConfiguration settings, 
                          PiezoSettingsOptions options, 
                          IResetParametersToDefaults resetParametersToDefaultsHandler,
                          out bool persist, 
                          bool isClosedLoop);

        bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo);

        /// <summary>
        /// AutoSelectActuator returns the view model that UserSelectActuator takes, so a caller can
        /// prepare a selection first and then show it under a parent window.
        /// </summary>
        SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, 
                                                         string connectedActuator, 
                                                         string device, 
                                                         string serialNo);

        bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent);
    }
}
