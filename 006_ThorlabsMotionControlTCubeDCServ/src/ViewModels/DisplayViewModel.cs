/*
 * Drives the main display of a DC servo cube by wrapping a TCubeDCServoModel, exposing settings
 * and device-info commands, and forwarding IDeviceViewModel members to the inherited
 * advanced-motor display logic. Initialize runs after construction: it waits for the model's
 * settings, loads a motor configuration and passes it to InitializeBase, throwing if either is
 * missing. Actuator selection has three entry points, CheckDeviceSettings, the deferrable
 * CheckAndDeferDeviceSettings and the user-triggered RecheckDeviceSettings. Each of them, once a
 * choice is made, refreshes the device configuration and rebuilds DC motor settings through
 * ImplementSettings. After Disconnect clears the model, ShowSettings, RecheckDeviceSettings and
 * ShowDeviceInfo do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.DCServoUI.Model;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Thorlabs.MotionControl.TCube.DCServoUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.TCube.DCServoUI.ViewModels
{
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel, IMotorControllerOwner
    {       
        #region Fields

        /// <summary>
        /// Set in the constructor and cleared by Disconnect. Methods that check it for null skip
        /// their work once it has been cleared.
        /// </summary>
        private TCubeDCServoModel _model;

        /// <summary>
        /// Backing fields for the two commands below. Each command is created on first access and
        /// then reused.
        /// </summary>
        private ICommand _getSettingsCommand, _getRecheckSettingsCommand;

        #endregion

        #region Commands

        public ICommand ClickSettingsCommand => _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings));

        public ICommand ClickRecheckSettingsCommand => _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings));

        #endregion

        #region Properties

        /// <summary>
        /// Assigned after construction. While it is null, the settings dialog and actuator
        /// selection are skipped.
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// Assigned after construction. ShowDeviceInfo does nothing while it is null.
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }
        

        #endregion

        /// <summary>
        /// Gives the base a DC-specific settings factory and status view model plus the model's
        /// DeviceID. PositionController is built from the inherited ConnectionState, which is read
        /// only after the base constructor has run.
        /// </summary>
        public DisplayViewModel(TCubeDCServoModel model, DisplayTypeEnum displayType)
            : base(new DCMotorSettingsFactory(), model, displayType,  new DCMotorStatusViewModel(), model.DeviceID)
        {
            PositionController = new PositionControlViewModel(ConnectionState);
             
            _model = model;
        }

        /// <summary>
        /// Loads DC motor settings for a TCube DC motor configuration keyed by the SerialNumber
        /// property.
        /// </summary>
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            return DCMotorSettings.GetSettings(new TCubeDCMotorConfiguration(SerialNumber));
        }


        /// <summary>
        /// Static, so all instances share these images, and each image is loaded only once, on its
        /// first request.
        /// </summary>
        private static BitmapImage _getImageLarge, _getImageSmall;

        /// <summary>
        /// Selects the large or small cube image from this assembly's resources through a pack URI.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            return large ? _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.DCServoUI;component/Images/CubeLarge.png")))
                : _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.DCServoUI;component/Images/Cube.png")));
        }

        public BitmapImage SmallDeviceImage { get { return GetImage(false); } }

        public BitmapImage DeviceImage { get { return GetImage(true); } }

        /// <summary>
        /// Order matters here. The model's settings are awaited, up to the default load timeout,
        /// before the configuration is loaded. InitializeBase runs only when both a configuration
        /// and DC motor settings exist.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            _model.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);      
            MotorConfiguration motorConfiguration = _model.LoadMotorConfiguration(SerialNumber, startupSettingsMode);
            var settings = _model.MotorDeviceSettings;
            // Both failure cases log the same warning and throw the same exception, so callers
            // cannot tell them apart.
            if (!(settings is DCMotorSettings) || motorConfiguration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
           InitializeBase(motorConfiguration);
        }

        /// <summary>
        /// Presses and releases both go to the button velocity controller, because the down flag is
        /// not consulted.
        /// </summary>
        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            base.ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        /// <summary>
        /// Base disconnection runs first. The model is then disconnected and dropped, and the null
        /// check means a second call skips the model step.
        /// </summary>
        protected override void Disconnect()
        {
            base.Disconnect();
            if (_model != null)
            {
                _model.Disconnect(true);
                _model = null;
            }
        }

        #region IDeviceViewModel Members

        /// <summary>
        /// Fires when the device settings are updated.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            // Forwards subscriptions to the inherited event, so handlers attached through the
            // interface receive the base class's notifications.
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value; }
        }

        /// <summary>
        /// Fires when an error occurs on the device
        /// </summary>
        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add { base.DeviceErrorUpdate += value; }
            remove { base.DeviceErrorUpdate -= value; }
        }

        /// <summary>
        /// Fires when an emergency stop is performed on the device
        /// </summary>
        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add { base.DeviceStopActivated += value; }
            remove { base.DeviceStopActivated -= value; }
        }

        /// <summary>
        /// The Device Information of the underlying device
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo { get { return base.DeviceInfo; } }

        /// <summary>
        /// A string representation of the device
        /// </summary>
        string IDeviceViewModel.DeviceTitle { get { return base.DeviceTitle; } }

        /// <summary>
        /// Indicates if the underlying device is simulated
        /// </summary>
        bool IDeviceViewModel.IsSimulation { get {return base.IsSimulation;} }

        /// <summary>
        /// A string representation of the current device settings
        /// </summary>
        string IDeviceViewModel.DeviceSettingsTitle{get{return base.DeviceSettingsTitle;}}

        /// <summary>
        /// Get and Set functions to configure the device display type
        /// </summary>
        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return base.DisplayType; } set { base.DisplayType = value; } }


        /// <summary>
        /// DeviceReferenceViewModel of the underlying device
        /// </summary>
        DeviceReferenceViewModel IDeviceViewModel.DeviceReference { get { return base.DeviceReference; } }


        /// <summary>
        /// Populates the buttons of the underlying device with the physical device state
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }

        #endregion

        #region IGenericAdvancedMotorViewModel Member

        /// <summary>
        /// Loads its own copy of the large cube image. BeginInit and EndInit bracket the UriSource
        /// assignment, as BitmapImage requires.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _model != null && _model.DeviceInfo != null)
            {
                var deviceImage = new BitmapImage();
                deviceImage.BeginInit();
                deviceImage.UriSource =  new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.DCServoUI;component/Images/CubeLarge.png");
                deviceImage.EndInit();

                var data = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = deviceImage,
                    ActuatorName = ActuatorProductID
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_model.DeviceInfo, data);
            }
        }

        /// <summary>
        /// Re-reads DC motor settings from the current device configuration and applies them. The
        /// persist flag is passed through to ApplySettings.
        /// </summary>
        protected override void ImplementSettings(bool persist)
        {
            var settings = DCMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
            ApplySettings(settings, persist);
        }

        /// <summary>
        /// Returns null when no selection is needed or when settings were applied at once.
        /// Otherwise it returns an action that, given a parent window, asks the user to choose an
        /// actuator and applies the choice, so the caller can show the dialog later.
        /// </summary>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> returnValue = null;
            int stageID = _model.GetStageID();
            string defaultStage = _model.FindActuatorFromDeviceInfo(stageID);
            // Collects the actuator names known for this device type and the connected stage ID,
            // to test whether the configured actuator is still valid.
            List<string> actuatorNames = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, stageID).Select((item) =>item.ActuatorName).ToList();
            
            // Selection is needed on a forced reset, when the model has no actuator defined, or
            // when the configured actuator is not in the valid list. Example: with reset false, an
            // actuator defined and its name in the list, nothing happens and null is returned.
            if (reset || !_model.IsActuatorDefined || !actuatorNames.Contains(MotorMoveSettings.ActuatorName))
            {
                if (SettingsFactory != null && _model != null)
                {
                    var selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, stageID, defaultStage, DeviceTitle,
                        this.DeviceReference.Device.Fullname, true);

                    // A null view model means the factory settled the choice without the user. In
                    // that case the configuration is refreshed and settings are rebuilt
                    // immediately, without persisting.
                    if (selectActuatorViewModel == null)
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);                        
                    }
                    else
                    {
                        // Captures the view model so the dialog can be raised later against a
                        // window the caller supplies. Settings change only if the user confirms.
                        returnValue = (Window parent) =>
                        {
                            if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))   
                            {
                                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                                ImplementSettings(false);                                
                            }
                        };
                    }
                }                
            }
            return returnValue;
        }

        /// <summary>
        /// Uses the same test as CheckAndDeferDeviceSettings, but runs the selection dialog
        /// immediately. Settings are rebuilt only when SelectActuator reports a selection.
        /// </summary>
        public override void CheckDeviceSettings(bool reset)
        {
            int stageID = _model.GetStageID();
            string defaultStage = _model.FindActuatorFromDeviceInfo(stageID);
            List<string> actuatorNames = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, stageID).Select((item) => item.ActuatorName).ToList();

            if (reset || !_model.IsActuatorDefined || !actuatorNames.Contains(MotorMoveSettings.ActuatorName))
            {
                if (SettingsFactory != null && _model != null && SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, stageID, defaultStage, DeviceTitle,
                    this.DeviceReference.Device.Fullname, true))
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }                
            }
        }

        /// <summary>
        /// Offers selection without checking whether the current actuator is valid, and passes
        /// autoSelect as false.
        /// </summary>
        public void RecheckDeviceSettings()
        {
            if (SettingsFactory != null && _model != null)
            {
                int stageID = _model.GetStageID();
                string defaultStage = _model.FindActuatorFromDeviceInfo(stageID);
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, stageID, defaultStage, DeviceTitle,
                    this.DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// The dialog sets persist through its out parameter. Accepted settings are rebuilt and
        /// kept only if persist is true.
        /// </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _model != null)
            {
                bool persist;
                int stageID = _model.GetStageID();
                bool settingsAccepted = SettingsFactory.ShowSettings(MotorMoveSettings, stageID, out persist);
                if (settingsAccepted)
                {
                    ImplementSettings(persist);
                }
            }
        }

        #endregion
    }
}
