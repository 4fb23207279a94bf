/*
 * Drives the WPF panel for a T-Cube TEC controller. It binds the buttons, the jog controls and the
 * target-value control to a TCubeTECModel, and it shows the device's status. Initialize must run
 * after construction: it waits for settings, loads the TEC configuration, subscribes to the
 * device's StatusUpdate event and, when connected, starts polling. Uninitialize undoes this and
 * disconnects, leaving the model reference null. Settings chosen through the settings factory go
 * through ImplementSettings into ApplySettings, which writes them to the model and refreshes the
 * jog and value-range displays. Status events set IsReady, which gates both the set-value command
 * and editing of the target.
 */
using System;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using static Thorlabs.MotionControl.DeviceManagerUI.ViewModels.DeviceInfoViewModel;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI.Model;
using Thorlabs.MotionControl.TCube.TECUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;


namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
   public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
   {
      /// <summary>
      /// Set in the constructor and set to null by Disconnect, so it is null after Uninitialize.
      /// </summary>
      private TCubeTECModel _tecModel;
      private readonly TECStatusViewModel _status;
      /// <summary>
      /// Null until Initialize succeeds; DeviceConfiguration and DeviceSettingsTitle return or read
      /// it.
      /// </summary>
      private TECConfiguration _deviceConfiguration;
      /// <summary>
      /// Each command is created on first access of its property and then reused.
      /// </summary>
      private System.Windows.Input.ICommand _getIdentifyCommand;
      private System.Windows.Input.ICommand _getEnableCommand;
      private System.Windows.Input.ICommand _getDisableCommand;
      private System.Windows.Input.ICommand _getSettingsCommand;
      private System.Windows.Input.ICommand _getSetVoltageCommand;
      private System.Windows.Input.ICommand _getJogBackCommand;
      private System.Windows.Input.ICommand _getJogForwardCommand;
      private bool _isReady;
      /// <summary>
      /// These mirror the jog buttons' pressed state; the setters act only when the value changes.
      /// </summary>
      private bool _jogReverseButtonPressed;
      private bool _jogForwardButtonPressed;
      private readonly ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel();
      private readonly ValueControlViewModel _valueControlViewModel = new ValueControlViewModel();
      /// <summary>
      /// Static, so one image of each size is shared by every instance; each is loaded on first
      /// request.
      /// </summary>
      private static System.Windows.Media.Imaging.BitmapImage _getImageLarge;
      private static System.Windows.Media.Imaging.BitmapImage _getImageSmall;

      public System.Windows.Input.ICommand ClickSettingsCommand
      {
         get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
      }

      public System.Windows.Input.ICommand ClickIdentifyCommand
      {
         get { return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice)); }
      }

      public System.Windows.Input.ICommand ClickEnableCommand
      {
         get { return _getEnableCommand ?? (_getEnableCommand = new RelayCommand(EnableDevice)); }
      }

      public System.Windows.Input.ICommand ClickDisableCommand
      {
         get { return _getDisableCommand ?? (_getDisableCommand = new RelayCommand(DisableDevice)); }
      }

      public System.Windows.Input.ICommand ClickSetValueCommand
      {
         // This is the only command with a can-execute check; CanSetValue returns IsReady.
         get { return _getSetVoltageCommand ?? (_getSetVoltageCommand = new RelayCommand(SetValue, CanSetValue)); }
      }

      public System.Windows.Input.ICommand ClickJogBackCommand
      {
         get { return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(JogBack)); }
      }

      public System.Windows.Input.ICommand ClickJogForwardCommand
      {
         get { return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(JogForward)); }
      }
      public ISettingsFactory SettingsFactory { get; set; }
      public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

      /// <summary>
      /// The model's device ID goes to the base class, and the value control starts disconnected
      /// until UpdateStatusDisplay copies the connection state to it.
      /// </summary>
      public DisplayViewModel(TCubeTECModel tecModel, DisplayTypeEnum displayType)
         : base(new ConnectionState(), (DeviceSettingsFactory)new ThorlabsTECSettingsFactory(), tecModel, displayType, tecModel.TEC.DeviceID)
      {
         _tecModel = tecModel;
         _valueControlViewModel.Connected = false;
         _status = new TECStatusViewModel(_tecModel, ConnectionState);
         DisplayType = displayType;
      }

      public static System.Windows.Media.Imaging.BitmapImage GetImage(bool large)
      {
         if (large == false)
            return _getImageSmall ?? (_getImageSmall =
                      new System.Windows.Media.Imaging.BitmapImage(
                         new Uri(
                            "pack://application:,,,/Thorlabs.MotionControl.TCube.TECUI;component/Images/TEC.png")));
         return _getImageLarge ?? (_getImageLarge =
                   new System.Windows.Media.Imaging.BitmapImage(
                      new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.TECUI;component/Images/TECLarge.png")));
      }

      public System.Windows.Media.Imaging.BitmapImage SmallDeviceImage { get { return GetImage(false); } }
      public System.Windows.Media.Imaging.BitmapImage DeviceImage { get { return GetImage(true); } }
      /// <summary>
      /// If the device settings or the configuration are still null after the timed wait, this logs
      /// a warning and throws instead of building a partial display. The jog parameters get the
      /// configuration before InitializeBase runs. The StatusUpdate subscription is made before the
      /// first refresh so that later events keep the display current. Device info, polling and the
      /// value range are set up only when the device is connected.
      /// </summary>
      public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
      {
         _tecModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
         var deviceConfiguration = _tecModel.GetTECConfiguration(SerialNumber, startupSettingsMode);
         if (_tecModel.TECDeviceSettings == null || deviceConfiguration == null)
         {
            EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
            throw new NullReferenceException("Current Device Settings Null");
         }
         _deviceConfiguration = deviceConfiguration;
         ConnectionText = _tecModel.IsConnected ? "Yes" : "No";
         _jogParamsViewModel.Initialize(_tecModel, deviceConfiguration, new ThorlabsTECSettingsFactory());
         InitializeBase(_deviceConfiguration);
         // Paired with the unsubscribe in Uninitialize; without it, status events would keep
         // reaching this view model.
         _tecModel.Device.StatusUpdate += StatusUpdate;
         ConnectionState.SetState(_tecModel.GetConnectionState());
         RefreshDisplay();
         UpdateStatusBitsDisplay(_tecModel.Status);
         if (_tecModel.IsConnected)
         {
            _tecModel.FetchDeviceInfo();
            _tecModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
            // The sensor type decides the range the target value may take.
            _valueControlViewModel.SetValueRange(_tecModel.TEC.GetSensorType());
         }
      }

      /// <summary>
      /// The handler is removed before Disconnect, because Disconnect sets _tecModel to null and
      /// the unsubscribe goes through _tecModel.Device.
      /// </summary>
      public override void Uninitialize()
      {
         base.Uninitialize();
         _tecModel.Device.StatusUpdate -= StatusUpdate;
         ConnectionState.SetState(ThorlabsConnectionManager.ConnectionStates.Disconnected);
         Disconnect();
      }

      /// <summary>
      /// Polling stops before the disconnect, and the model reference is dropped afterwards.
      /// </summary>
      private void Disconnect()
      {
         _tecModel.StopPolling();
         _tecModel.Disconnect(true);
         _tecModel = null;
      }
      

      /// <summary>
      /// The settings are written first, then the value range is taken from the sensor type the
      /// device reports. TEC settings supply their own sensor type and jog step to the refresh. Any
      /// other settings refresh with the model's sensor type and no jog step. SetSettingsUpdated is
      /// raised last.
      /// </summary>
      protected void ApplySettings(DeviceSettings settings, bool persist)
      {
         _tecModel.SetSettings(settings, persist);
         _valueControlViewModel.SetValueRange(_tecModel.TEC.GetSensorType());
         if (settings is ThorlabsTECSettings)
         {
            var tecSettings = settings as ThorlabsTECSettings;
            RefreshDisplay(tecSettings.SensorType.SensorType, tecSettings.Control.JogStep);
         }
         else
         {
            RefreshDisplay();
         }
         SetSettingsUpdated();
      }

      /// <summary>
      /// Builds settings from a new TECConfiguration for this view model's SerialNumber.
      /// </summary>
      protected DeviceSettings AttachToSettings(string SerialNo)
      {
         return ThorlabsTECSettings.GetSettings(
             new TECConfiguration(SerialNumber));
      }

      /// <summary>
      /// Does nothing unless the factory, the model and its device info are all present. A new
      /// large image is built on each call.
      /// </summary>
      public void ShowDeviceInfo()
      {
         if ((ShowDeviceInfoFactory != null) && (_tecModel != null) && (_tecModel.DeviceInfo != null))
         {
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.TECUI;component/Images/TECLarge.png");
            bitmapImage.EndInit();

            DeviceInfoData data = new DeviceInfoData
            {
                Image = bitmapImage
            };
            ShowDeviceInfoFactory.ShowDeviceInfo(_tecModel.DeviceInfo, data);
         }
      }

      /// <summary>
      /// If the settings store has no "TEC" entry for this device type ID, the current settings are
      /// cloned into it under "Default". The returned "TEC" is what callers pass as the connected
      /// actuator name.
      /// </summary>
      private string InitDeviceConfig()
      {
         var thorlabsTECSettings = ThorlabsTECSettings.GetSettings(DeviceConfiguration);
         if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown("TEC", DeviceConfiguration.DeviceTypeID))
         {
            DeviceSettingsManager.Instance.CloneSettings(thorlabsTECSettings, "TEC", SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
         }
         return "TEC";
      }

      /// <summary>
      /// When settings are unknown and a factory exists, automatic selection runs first. A null
      /// result means settings are applied at once without persisting, and null is returned.
      /// Otherwise the caller gets an action to run later with a parent window. That action asks
      /// the user and applies the settings only if they changed. The method also returns null when
      /// settings are already known.
      /// </summary>
      public Action<Window> CheckAndDeferDeviceSettings(bool reset)
      {
         if (!_tecModel.IsSettingsKnown && (SettingsFactory != null) && (_tecModel != null))
         {
            var deviceName = InitDeviceConfig();
            var selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, deviceName, DeviceTitle,
                                                                  DeviceReference.Device.Fullname);

            if (selectSettingsViewModel == null)
            {
               DeviceConfiguration.UpdateCurrentConfiguration();
               ImplementSettings(false);
            }
            else
            {
               return (parent =>
               {
                  var change = SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent);

                  if (change)
                  {
                     DeviceConfiguration.UpdateCurrentConfiguration();
                     ImplementSettings(false);
                  }
               });
            }
         }
         return null;
      }

      /// <summary>
      /// Synchronous form of the check: SelectActuator returns whether the choice changed, and
      /// settings are applied unpersisted only then.
      /// </summary>
      public void CheckDeviceSettings(bool reset)
      {
         if (!_tecModel.TEC.IsSettingsKnown && (SettingsFactory != null) && (_tecModel != null))
         {
            var deviceName = InitDeviceConfig();
            var change = SettingsFactory.SelectActuator(DeviceConfiguration, deviceName, DeviceTitle,
                                                                  DeviceReference.Device.Fullname);

            if (change)
            {
               DeviceConfiguration.UpdateCurrentConfiguration();
               ImplementSettings(false);
            }
         }
      }

      /// <summary>
      /// The persist flag chosen in the dialog is passed on to the model's SetSettings.
      /// </summary>
      public void ShowSettings()
      {
         bool persist;
         if ((SettingsFactory != null) && (_tecModel != null))
         {
            var change = SettingsFactory.ShowSettings(DeviceConfiguration, out persist);

            if (change)
            {
               ImplementSettings(persist);
            }
         }
      }

      /// <summary>
      /// The reset control shows only while disconnected, and the value control's enabled state
      /// follows the connection.
      /// </summary>
      protected override void UpdateStatusDisplay()
      {
         ResetVisibility = !ConnectionState.Connected;

         // Shows "Unplugged" whenever the USB state is Disconnected.
         ConnectionText = _tecModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected
                              ? "Unplugged"
                              : ConnectionState.ConnectedText;
         StatusText = "IsReady";
         _valueControlViewModel.Connected = ConnectionState.Connected;
      }

      /// <summary>
      /// Redraw the interface (as at start up)
      /// </summary>
      protected override void RefreshDisplay()
      {
         RefreshDisplay(null, null);
      }
      /// <summary>
      /// A null sensor type is filled in from the model. A null jog step is passed through
      /// unchanged to the jog parameters view model.
      /// </summary>
      private void RefreshDisplay(TECLimits.SensorTypes? sensorType,  decimal? jogStep)
      {
         if (sensorType == null)
         {
            sensorType = _tecModel.GetSensorType();
         }

         _jogParamsViewModel.RefreshDisplay(sensorType, jogStep);
      }

      /// <summary>
      /// Returns true straight away when there are no unapplied jog edits. Otherwise it asks the
      /// user: Yes applies the edits through ClickSetCommand and returns true, No returns true and
      /// keeps the device's current values, and Cancel or any other result returns false so the jog
      /// is skipped.
      /// </summary>
      protected bool CheckJogParamUpdates()
      {
         if ((_jogParamsViewModel == null) || (_jogParamsViewModel.Modified == false))
            return true;

         var result = System.Windows.MessageBox.Show("The jog settings have been modified but not downloaded to the device" + Environment.NewLine + "Do you wish to apply the updated settings, Yes or No", "Settings not updated", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);

         switch (result)
         {
            case MessageBoxResult.Yes:
               _jogParamsViewModel.ClickSetCommand.Execute(null);
               return true;

            case MessageBoxResult.No:
               return true;

            case MessageBoxResult.Cancel:
               return false;

            default:
               return false;
         }
      }

      /// <summary>
      /// IsReady is set to the inverse of IsBusy after the status bits are applied.
      /// </summary>
      private void UpdateStatusBitsDisplay(TECStatus status)
      {
         DeviceStatus.UpdateStatus(status);
         IsReady = !IsBusy;
         // Ensure no one can adjust the "target value" while the device is busy, because
         // that would directly change the device setting via SetValue().
         ValueController.TargetEnabled = IsReady;
      }

      /// <summary>
      /// A sensor-section change refreshes the jog display with the new sensor type and step, and
      /// resets the value range. A control-section change refreshes only the jog step and reads the
      /// sensor type from the model. Other sections and null settings are ignored.
      /// </summary>
      protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
      {
         switch (settingsID)
         {
            case DeviceSettingsSectionIDs.TECSensorSetting:
            {
               var tSettings = _tecModel.TECDeviceSettings;
               if (tSettings != null)
               {
                  RefreshDisplay(tSettings.SensorType.SensorType, tSettings.Control.JogStep);
                  _valueControlViewModel.SetValueRange(tSettings.SensorType.SensorType);
               }
            }
               break;
            case DeviceSettingsSectionIDs.TECControlSettings:
            {
               var tSettings = _tecModel.TECDeviceSettings;
               if (tSettings != null)
               {
                  RefreshDisplay(null, tSettings.Control.JogStep);
               }
            }
               break;
         }
      }

      /// <summary>
      /// Handles events from the device: it updates readiness and the status view model from the
      /// same status.
      /// </summary>
      private void StatusUpdate(object sender, TECStatusEventArgs e)
      {
         UpdateStatusBitsDisplay(e.Status);
         _status.UpdateStatus(e.Status);
      }

      /// <summary>
      /// When connected and the settings do not initialize within the timeout, settings built for
      /// this serial number are applied without persisting.
      /// </summary>
      protected override void RefreshConfiguration()
      {
         if (_tecModel.IsConnected)
         {
            if (!_tecModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
               _tecModel.SetSettings(
                 AttachToSettings(SerialNumber), false);
            }
         }
      }

      private void IdentifyDevice()
      {
         _tecModel?.IdentifyDevice();
      }

      private void EnableDevice()
      {
         _tecModel?.EnableDevice();
      }

      private void DisableDevice()
      {
         _tecModel.DisableDevice();
      }

      /// <summary>
      /// Reads settings from the current DeviceConfiguration, so callers run
      /// UpdateCurrentConfiguration first when a new choice must take effect.
      /// </summary>
      private void ImplementSettings(bool persist)
      {
         var settings = ThorlabsTECSettings.GetSettings(DeviceConfiguration);
         ApplySettings(settings, persist);
      }

      /// <summary>
      /// Sends the target temperature and closes the value popup; it does nothing once the model is
      /// null.
      /// </summary>
      private void SetValue()
      {
         if (_tecModel != null)
         {
            _tecModel.SetTemperature(_valueControlViewModel.Target);
            ValueController.IsOpen = false;
         }
      }

      private bool CanSetValue()
      {
         return IsReady;
      }

      public ExtJogParamsViewModel JogParameters { get { return _jogParamsViewModel; } }
      /// <summary>
      /// The change is raised on every set, but the device acts only on transitions. For example, a
      /// false-to-true change prompts, and if not cancelled it jogs back once and then starts
      /// reverse jogging. Setting true again does nothing. A true-to-false change stops jogging,
      /// even if the prompt was cancelled.
      /// </summary>
      public bool ReverseButtonPressed
      {
         get { return _jogReverseButtonPressed; }
         set
         {
            var oldValue = _jogReverseButtonPressed;
            _jogReverseButtonPressed = value;
            RaisePropertyChanged(() => ReverseButtonPressed);
            if (oldValue != value)
            {
               if (value)
               {
                  // Jogging starts only when the user did not cancel the prompt.
                  if (CheckJogParamUpdates())
                  {
                     _tecModel.JogBack();
                     _tecModel.StartJogging(TECLimits.TECJogDirection.Reverse);
                  }
               }
               else
               {
                  _tecModel.StopJogging();
               }
            }
         }
      }
      /// <summary>
      /// Same transition rules as ReverseButtonPressed, in the forward direction.
      /// </summary>
      public bool ForwardButtonPressed
      {
         get { return _jogForwardButtonPressed; }
         set
         {
            var oldValue = _jogForwardButtonPressed;
            _jogForwardButtonPressed = value;
            RaisePropertyChanged(() => ForwardButtonPressed);
            if (oldValue != value)
            {
               if (value)
               {
                  if (CheckJogParamUpdates())
                  {
                     _tecModel.JogForward();
                     _tecModel.StartJogging(TECLimits.TECJogDirection.Forward);
                  }
               }
               else
               {
                  _tecModel.StopJogging();
               }
            }
         }
      }
      /// <summary>
      /// A single step from the command, also blocked when the user cancels the jog prompt.
      /// </summary>
      private void JogBack()
      {
         if (CheckJogParamUpdates())
         {
            _tecModel.JogBack();
         }
      }

      private void JogForward()
      {
         if (CheckJogParamUpdates())
         {
            _tecModel.JogForward();
         }
      }

      public ValueControlViewModel ValueController { get { return _valueControlViewModel; } }

      public TECConfiguration DeviceConfiguration
      {
         get { return _deviceConfiguration; }
      }

      /// <summary>
      /// Raises the change on every set, even when the value is the same.
      /// </summary>
      public bool IsReady
      {
         get { return _isReady; }
         set
         {
            _isReady = value;
            RaisePropertyChanged(() => IsReady);
         }
      }

      /// <summary>
      /// Reads _deviceConfiguration directly, so it needs Initialize to have succeeded.
      /// </summary>
      public string DeviceSettingsTitle
      {
         get { return _deviceConfiguration.DeviceSettingsGenericName; }
      }

      public TECStatusViewModel DeviceStatus { get { return _status; } }

      /// <summary>
      /// The explicit interface events forward subscriptions to the base class events.
      /// </summary>
      event EventHandler IDeviceViewModel.SettingsUpdated
      {
         add { SettingsUpdated += value; }
         remove { SettingsUpdated -= value; }
      }

      event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
      {
         add { DeviceErrorUpdate += value; }
         remove { DeviceErrorUpdate -= value; }
      }

      event EventHandler IDeviceViewModel.DeviceStopActivated
      {
         add { DeviceStopActivated += value; }
         remove { DeviceStopActivated -= value; }
      }

      /// <summary>
      /// These explicit members expose base class state and methods through IDeviceViewModel.
      /// </summary>
      DeviceInfo IDeviceViewModel.DeviceInfo { get { return DeviceInfo; } }
      string IDeviceViewModel.DeviceTitle { get { return DeviceTitle; } }
      bool IDeviceViewModel.IsSimulation { get { return IsSimulation; } }

      DisplayTypeEnum IDeviceViewModel.DisplayType
      {
         get { return DisplayType; }
         set { DisplayType = value; }
      }

      DeviceReferenceViewModel IDeviceViewModel.DeviceReference
      {
         get { return DeviceReference; }
      }

      void IDeviceViewModel.PopulateHidInputs()
      {
         PopulateHidInputs();
      }

      void IDeviceViewModel.RemoveHidInputs()
      {
         RemoveHidInputs();
      }

   }
}
