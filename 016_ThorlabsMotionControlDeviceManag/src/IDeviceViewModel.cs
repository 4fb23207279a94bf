using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    /// <summary>
    /// Events let views react to settings changes, errors and stop requests without polling the
    /// view model.
    /// </summary>
    public interface IDeviceViewModel
    {
        event EventHandler SettingsUpdated;
        event EventHandler<ErrorUpdateBaseEventArgs> DeviceErrorUpdate;
        event EventHandler DeviceStopActivated;

        BitmapImage SmallDeviceImage { get; }
        BitmapImage DeviceImage { get; }
        DeviceInfo DeviceInfo { get; }
        string DeviceTitle { get; }
        bool IsSimulation { get; }
        string DeviceSettingsTitle { get; }
        DisplayTypeEnum DisplayType { get; set; }
        DeviceReferenceViewModel DeviceReference { get; }
        /// <summary>
        /// The startup mode decides which stored settings are applied when the device is
        /// initialized.
        /// </summary>
        void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);
        void Uninitialize();
        void ShowDeviceInfo();
        void CheckDeviceSettings(bool reset);

        /// <summary>
        /// Checks the device settings, but if the device is doing a move then the operation doesn't complete until the move has completed.
        /// When the move completes, any confirmation dialog for the settings may be forwarded onto an external view.
        /// </summary>
        /// <remarks>
        /// This is necessary because of an undesired behaviour caused by the UI synchronously confirming settings
        /// with the user, which then pauses homing.
        /// </remarks>
        /// <param name="reset">
        /// If true then the settings dialog will always be shown.
        /// If false and the device setting_option_type is 'SettingsUseNoSettings' then the settings dialog won't display
        /// </param>
        /// <returns>
        /// A delegate which can be used to forward the dialog to a new owner, or if there is no action then returns null;
        /// The returns parameter for the action is the dialog result
        /// </returns>
        Action<Window> CheckAndDeferDeviceSettings(bool reset);
        /// <summary>
        /// Receives both key-down and key-up events; down tells them apart.
        /// </summary>
        void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down);

        void PopulateHidInputs();
        void RemoveHidInputs();
    }
}
