/*
 * A device panel view model for a T-Cube piezo. It wraps a TCubePiezoModel and plugs T-Cube
 * settings, status and target controllers into a generic piezo display base. After construction,
 * Initialize waits for the device settings, subscribes to the device's status and control-mode
 * events, and seeds the settings and loop mode. Uninitialize removes those subscriptions. Each
 * status event switches the display, the target controller and the jog parameters between voltage
 * (open loop) and travel (closed loop). Settings dialogs go through SettingsFactory, and a
 * confirmed dialog re-applies DeviceConfiguration. Disconnect disposes the model and nulls it,
 * which is why most members check the model for null first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.TCube.PiezoCLI;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.TCube.PiezoUI.Model;
using Thorlabs.MotionControl.TCube.PiezoUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.PiezoUI.ViewModels
{
    public class DisplayViewModel : AdvancedPiezoDisplayViewModel, IDeviceViewModel
    {
        private TCubePiezoModel _piezoModel;
        private ICommand _getSettingsCommand;
        /// <summary>
        /// Static, so every instance shares one image per size, loaded on first request.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// Created on first access and then reused, so bindings always see the same command.
        /// </summary>
        public ICommand ClickSettingsCommand => _getSettingsCommand ??
                          (_getSettingsCommand = new RelayCommand(ShowSettings));

        /// <summary>
        /// Assigned from outside; while it is null, ShowSettings, CheckDeviceSettings and
        /// CheckAndDeferDeviceSettings do nothing.
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        public DisplayViewModel(TCubePiezoModel piezoModel, DisplayTypeEnum displayType)
            : base(new ThorlabsTCubePiezoSettingsFactory(),
                piezoModel,
                displayType,
                new PiezoStatusViewModel(piezoModel),
                new TargetControlViewModel(),
                piezoModel.DeviceID)
        {
            // Replaces the base display with the T-Cube version, which permits only voltage at
            // first; the DisplayOutput property casts it back.
            DisplayOutputBase = new DisplayOutputViewModel(ConnectionState);
            _piezoModel = piezoModel;
        }

        protected override DeviceSettings AttachToSettings(string SerialNo)
        {
            // Builds settings from a fresh T-Cube configuration for the device's serial number.
            return ThorlabsTCubePiezoSettings.GetSettings(new TCubePiezoConfiguration(SerialNumber));
        }

        public static BitmapImage GetImage(bool large)
        {
            // Each size is built once on first use and then returned from its cached field.
            if (!large)
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.PiezoUI;component/Images/Cube.png")));
            else
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.PiezoUI;component/Images/CubeLarge.png")));
        }

        public BitmapImage SmallDeviceImage => GetImage(false);

        public BitmapImage DeviceImage => GetImage(true);

        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Blocks for at most LoadSettingsTimeout. If either settings object is still missing,
            // a warning is logged and the method throws before any event handler is attached.
            _piezoModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            var settings = _piezoModel.GetPiezoConfiguration(SerialNumber, startupSettingsMode);
            var piezoDeviceSettings = _piezoModel.PiezoDeviceSettings;
            if ((piezoDeviceSettings == null) || (settings == null))
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            // These subscriptions are paired with the removals in Uninitialize; adding one without
            // the other leaks the handler or leaves it stale.
            _piezoModel.Device.StatusChanged += StatusChanged;
            _piezoModel.Device.ControlModeUpdate += ControlModeUpdate;
            InitializeBase(settings);
            UpdateSettings(piezoDeviceSettings);
            // Seeds the loop mode from the current status flag rather than waiting for a device
            // event.
            UpdateControlMode(_piezoModel.Status.IsClosedLoop ? PiezoControlModeTypes.CloseLoop : PiezoControlModeTypes.OpenLoop);
        }

        public override void Uninitialize()
        {
            // Handlers are detached before the base tears down, so no status update reaches a
            // half-uninitialized view.
            _piezoModel.Device.StatusChanged -= StatusChanged;
            _piezoModel.Device.ControlModeUpdate -= ControlModeUpdate;
            base.Uninitialize();
        }

        protected override void Disconnect()
        {
            base.Disconnect();

            // The null guard makes a repeated Disconnect skip the model, because the first call
            // disposes and clears it.
            if (_piezoModel != null)
            {
                _piezoModel.Disconnect(true);
                _piezoModel.Dispose();
                _piezoModel = null;
            }

        }

        public void ShowDeviceInfo()
        {
            // Does nothing without a factory, a model or device info.
            if (ShowDeviceInfoFactory != null && _piezoModel != null && _piezoModel.DeviceInfo != null)
            {
                // A new image object is built on every call instead of using the cached large
                // image.
                BitmapImage deviceImage = new BitmapImage();
                deviceImage.BeginInit();
                deviceImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.PiezoUI;component/Images/CubeLarge.png");
                deviceImage.EndInit();

                var model = new DeviceInfoViewModel.DeviceInfoData { Image = deviceImage };
                ShowDeviceInfoFactory.ShowDeviceInfo(_piezoModel.DeviceInfo, model);
            }
        }

        /// <summary>
        /// Reads the settings for the current DeviceConfiguration and passes the persist flag
        /// through to ApplySettings.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            var settings = ThorlabsTCubePiezoSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);
        }

        /// <summary>
        /// Makes sure the settings store knows this device type under the "TCube.Piezo" group; if
        /// not, it clones the current settings as "Default" for this serial number. It returns the
        /// group name used for actuator selection.
        /// </summary>
        private string InitDeviceConfig()
        {
            var settings = ThorlabsTCubePiezoSettings.GetSettings(DeviceConfiguration);
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown("TCube.Piezo", DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, "TCube.Piezo", SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }

            return "TCube.Piezo";
        }        

        /// <summary>
        /// Returns null when there is nothing to defer: settings are already known, there is no
        /// model or factory, or automatic selection already applied settings. Otherwise it returns
        /// an action that the caller runs later with a parent window to ask the user.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> action = null;
            if (_piezoModel != null && !_piezoModel.IsSettingsKnown && SettingsFactory != null)
            {
                string name = InitDeviceConfig();
                var selectSettingsViewModel = SettingsFactory.AutoSelectActuator(
                    DeviceConfiguration,
                    name,
                    DeviceTitle,
                    DeviceReference.Device.Fullname);

                // A null view model means the automatic choice needed no user input, so the
                // configuration is updated and applied right away.
                if (selectSettingsViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    // The captured selection view model is shown when the caller invokes the
                    // action, and settings change only if the user confirms.
                    action = parent =>
                    {
                        if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }

            return action;
        }

        /// <summary>
        /// The blocking version of the deferred check: the selection runs immediately, and settings
        /// are applied only when it returns true.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (_piezoModel != null && !_piezoModel.IsSettingsKnown && SettingsFactory != null)
            {
                string name = InitDeviceConfig();

                if (SettingsFactory.SelectActuator(
                    DeviceConfiguration,
                    name,
                    DeviceTitle,
                    DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// The feedback-loop editor is seeded from the current feedback mode and constants. On
        /// confirm, the constants are written first, then the control mode, then the settings with
        /// the dialog's persist choice.
        /// </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _piezoModel != null)
            {
                var feedbackLoopControlViewModel = new FeedbackLoopControlViewModel.FeedbackControlMode(DeviceStatus.FeedbackMode, _piezoModel.GetFeedbackLoopSettings());
                bool persist;

                if (SettingsFactory.ShowSettings(DeviceConfiguration, SettingsOptions, feedbackLoopControlViewModel, out persist))
                {
                    _piezoModel.SetFeedbackLoopSettings(feedbackLoopControlViewModel.FeedbackLoopConstants);
                    _piezoModel.SetPositionControlMode(feedbackLoopControlViewModel.ControlMode);
                    ImplementSettings(persist);
                }
            }
        }

        /// <summary>
        /// Only a change to the piezo display settings section refreshes the jog parameters; every
        /// other section is ignored here.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            if (settingsID == DeviceSettingsSectionIDs.PiezoDisplaySettings)
                JogParameters.Update();
        }

        /// <summary>
        /// The passed settings are not read; the maximum output voltage from the model's own piezo
        /// settings sets the target controller's range.
        /// </summary>
        protected override void UpdateSettings(DeviceSettings deviceSettings)
        {
            var piezoSettings = _piezoModel.PiezoDeviceSettings;
            if (piezoSettings != null)
            {
                TargetController.SetVoltageRange(piezoSettings.OutputVoltageRange.MaxOutputVoltage);
            }
        }

        /// <summary>
        /// Runs on each device status report: it updates the status bits, then reconfigures the
        /// display, the target and the jog parameters to match the loop state.
        /// </summary>
        void StatusChanged(object sender, PiezoStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);

            var display = DisplayOutput;
            var controller = TargetController;

            if (e.Status.IsClosedLoop)
            {
                // Control is permitted before its travel value is written, because SetModeData
                // skips modes that are not in its permitted collection. SetPermittedModes runs
                // only when the permitted set actually changes.
                if (!display.PermittedModes.HasFlag(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control))
                {
                    display.SetPermittedModes(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control);
                }
                display.SetModeData(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Output, e.Status.Voltage);
                // In closed loop both readings are kept, voltage for Output and the travel
                // percentage for Control, so either can be shown.
                display.SetModeData(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control, e.Status.TravelPC);

                controller.SetMode(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control);
                JogParameters.RefreshParameters(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control);
            }
            else
            {
                // In open loop, travel is withdrawn only if it was permitted, and only the voltage
                // is updated.
                if (display.PermittedModes.HasFlag(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control))
                {
                    display.SetPermittedModes(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Output);
                }
                display.SetModeData(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Output, e.Status.Voltage);

                controller.SetMode(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Output);
                JogParameters.RefreshParameters(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Output);
            }

            // A single refresh at the end raises every derived property once the mode data is in
            // place.
            display.UpdateDisplay();
        }

        void ControlModeUpdate(object sender, ControlModeEventArgs controlModeEventArgs)
        {
            // The mode change is posted to the GUI thread; with no Application it runs on the
            // event's thread.
            if (System.Windows.Application.Current == null)
            {
                UpdateControlMode(controlModeEventArgs.ControlMode);
                return;
            }
            // BeginInvoke queues the change on the GUI thread and returns without waiting, so the
            // mode switch happens after this handler returns.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => {
               UpdateControlMode(controlModeEventArgs.ControlMode);
            }));
        }

        /// <summary>
        /// Both closed-loop variants map to travel (Control); every other mode maps to voltage
        /// (Output).
        /// </summary>
        protected override void UpdateControlMode(PiezoControlModeTypes mode)
        {
            if (mode == PiezoControlModeTypes.CloseLoop || mode == PiezoControlModeTypes.CloseLoopSmooth)
            {
                UpdateControlMode(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control, GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Control);
            }
            else
            {
                UpdateControlMode(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Output, GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Output);
            }
        }

        /// <summary>
        /// The permitted set is changed before Mode is assigned, so the selected mode is allowed
        /// when it becomes current. The target controller and jog parameters then follow the same
        /// mode.
        /// </summary>
        private void UpdateControlMode(GenericPiezoCLI.DeviceUnits.ControlDisplayModes permitted, GenericPiezoCLI.DeviceUnits.ControlDisplayModes selected)
        {
            DisplayOutput.SetPermittedModes(permitted);
            DisplayOutput.Mode = selected;

            TargetController.SetMode(selected);

            JogParameters.RefreshParameters(selected);
        }

        /// <summary>
        /// An as-cast yields null if the base holds another controller type, which SetZero checks
        /// for.
        /// </summary>
        public TargetControlViewModel TargetController => TargetControllerBase as TargetControlViewModel;

        public DisplayOutputViewModel DisplayOutput => DisplayOutputBase as DisplayOutputViewModel;

        /// <summary>
        /// Zeroing sets the target to 0 and sends it through the same path as a user-entered
        /// voltage.
        /// </summary>
        protected override void SetZero()
        {
            if (TargetController != null && _piezoModel != null)
            {
                TargetController.Target = 0.0m;
                SetVoltage();
            }
        }

        #region IDeviceViewModel Implementation

        /// <summary>
        /// Explicit interface events forward add and remove to the base events, so subscribers
        /// using the interface attach to the same handlers.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add
            {
                base.SettingsUpdated += value;
            }
            remove
            {
                base.SettingsUpdated -= value;
            }
        }

        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add
            {
                base.DeviceErrorUpdate += value;
            }
            remove
            {
                base.DeviceErrorUpdate -= value;
            }
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add
            {
                base.DeviceStopActivated += value;
            }
            remove
            {
                base.DeviceStopActivated -= value;
            }
        }

        /// <summary>
        /// Each explicit IDeviceViewModel member below forwards directly to the matching base
        /// member.
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo => base.DeviceInfo;

        string IDeviceViewModel.DeviceTitle => base.DeviceTitle;

        bool IDeviceViewModel.IsSimulation => base.IsSimulation;

        string IDeviceViewModel.DeviceSettingsTitle => base.DeviceSettingsTitle;
        
        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get
            {
                return base.DisplayType;
            }
            set
            {
                base.DisplayType = value;
            }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference => base.DeviceReference;

        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }
        #endregion 

    }
}
