/*
 * Drives the display panel of one brushless motor on top of the shared advanced motor view model.
 * Initialize must be called after construction to load the motor configuration. The view built
 * later supplies SettingsFactory and ShowDeviceInfoFactory. The actuator checks, ShowSettings and
 * ShowDeviceInfo need these and do nothing without them. Each settings path here ends in
 * ImplementSettings, which reads the brushless settings from the current device configuration and
 * applies them. Disconnect releases the model and clears its field, after which the null-guarded
 * methods do nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels
{
    /// <summary>
    /// Display view model for one brushless T-Cube: loads its settings, asks for the actuator when
    /// none is set and opens the settings and info views.
    /// </summary>
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel
    {
        /// <summary>
        /// Set in the constructor and cleared by Disconnect. ShowSettings and ShowDeviceInfo check
        /// it for null before use.
        /// </summary>
        private TCubeBrushlessMotorModel _brushlessMotor;
        private ICommand _getSettingsCommand;
        /// <summary>
        /// Both image fields are static, so every instance shares them; GetImage fills each one on
        /// first request.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        public DisplayViewModel(TCubeBrushlessMotorModel brushlessMotor, DisplayTypeEnum displayType)
            : base(new BrushlessMotorSettingsFactory(), brushlessMotor, displayType, new DCMotorStatusViewModel(), brushlessMotor.DeviceID)
        {
            // Builds the position controller from the ConnectionState that the base class exposes.
            PositionController = new PositionControlViewModel(ConnectionState);
            _brushlessMotor = brushlessMotor;
        }

        public ICommand ClickSettingsCommand
        {
            // Created on first access and then reused, so every binding receives the same command.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // Reads brushless settings for a configuration built from the SerialNumber property.
            return BrushlessMotorSettings.GetSettings(new TCubeBrushlessMotorConfiguration(SerialNumber));
        }

        /// <summary>
        /// Each size is loaded once and shared by every panel.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (large)
            {
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.BrushlessMotorUI;component/Images/BrushlessMotorLarge.png")));
            }
            return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.BrushlessMotorUI;component/Images/BrushlessMotor.png")));
        }

        public BitmapImage SmallDeviceImage { get { return GetImage(false); } }

        public BitmapImage DeviceImage { get { return GetImage(true); } }

        /// <summary>
        /// Waits up to 5000 ms for the settings; throws when they are not brushless settings or no
        /// configuration loads.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Waits for the default load timeout before the configuration is read, so the settings
            // have had time to arrive before the type check below.
            _brushlessMotor.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            // The startup mode decides where the configuration comes from; the static helpers
            // default to file settings.
            MotorConfiguration motorConfig = _brushlessMotor.LoadMotorConfiguration(SerialNumber, startupSettingsMode);
            // Both conditions must hold before InitializeBase runs. Otherwise a warning is logged
            // under the serial number and the exception stops initialization.
            if (!(_brushlessMotor.MotorDeviceSettings is BrushlessMotorSettings) || motorConfig == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
            InitializeBase(motorConfig);
        }

        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        protected override void Disconnect()
        {
            // The base disconnect runs first. The model is then disconnected and dropped, so a
            // second call does nothing further here.
            base.Disconnect();
            if (_brushlessMotor != null)
            {
                _brushlessMotor.Disconnect(true);
                _brushlessMotor = null;
            }
        }

        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _brushlessMotor != null && _brushlessMotor.DeviceInfo != null)
            {
                var data = new DeviceInfoViewModel.DeviceInfoData { Image = GetImage(true), ActuatorName = ActuatorProductID };
                ShowDeviceInfoFactory.ShowDeviceInfo(_brushlessMotor.DeviceInfo, data);
            }
        }

        protected override void ImplementSettings(bool persist)
        {
            // Reads the settings from whatever configuration is current, so an actuator chosen
            // just before is the one applied; persist is passed through unchanged.
            ApplySettings(BrushlessMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration), persist);
        }

        /// <summary>
        /// Null when nothing is left to ask; otherwise the actuator choice to show once a parent
        /// window exists.
        /// </summary>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> action = null;
            // Asks only on reset or while no actuator is defined, and only once a view has
            // supplied SettingsFactory. Passing !reset means that, with this project's
            // SettingsFactory, a reset never auto-selects and always yields a dialog action.
            if ((reset || !_brushlessMotor.IsActuatorDefined) && SettingsFactory != null)
            {
                var selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, MotorMoveSettings.ActuatorName, DeviceTitle, DeviceReference.Device.Fullname, !reset);
                if (selectActuatorViewModel == null)
                {
                    // Auto-selection matched: the choice is committed and applied at once. Null is
                    // then returned, so no dialog is deferred.
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    // The dialog waits until the caller supplies a window. The configuration is
                    // committed only when UserSelectActuator returns true, which includes a dialog
                    // that returns no result.
                    action = parent =>
                    {
                        if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))
                        {
                            MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }
            return action;
        }

        public override void CheckDeviceSettings(bool reset)
        {
            // Same test as the deferred version, but SelectActuator shows any dialog immediately,
            // owned by the view's window.
            if ((reset || !_brushlessMotor.IsActuatorDefined) && SettingsFactory != null
                && SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, MotorMoveSettings.ActuatorName, DeviceTitle, DeviceReference.Device.Fullname, !reset))
            {
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(false);
            }
        }

        public void ShowSettings()
        {
            bool persist;
            if (SettingsFactory != null && _brushlessMotor != null
                && SettingsFactory.ShowSettings(MotorMoveSettings, _brushlessMotor, _brushlessMotor, out persist))
            {
                ImplementSettings(persist);
            }
        }
    }
}
