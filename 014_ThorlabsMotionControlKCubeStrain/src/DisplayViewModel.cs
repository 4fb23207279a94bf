/*
 * Shows a KCube strain gauge device in the WPF device manager by extending the advanced strain
 * gauge display view model around a KCubeStrainGaugeModel. It also exposes max travel and force
 * calibration as display strings, and a more-bar that holds a device locking view. Initialize must
 * run after construction: it waits for settings, fills both strings, subscribes to the device's
 * MaxTravelChanged event (Uninitialize unsubscribes) and refreshes locking. Settings dialogs and
 * actuator selection go through ISettingsFactory and update DeviceConfiguration, then
 * ImplementSettings applies settings read from it. Disconnect nulls the model, so the later
 * null-guarded methods do nothing.
 */
using System;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
    using Thorlabs.MotionControl.KCube.StrainGaugeCLI;
    using Thorlabs.MotionControl.KCube.StrainGaugeUI.Model;
    using Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels.FactoryInterfaces;
    using Thorlabs.MotionControl.Tools.Logging;
    using Thorlabs.MotionControl.Tools.WPF;

    public class DisplayViewModel : AdvancedStrainGaugeDisplayViewModel, IDeviceViewModel
    {
        private KCubeStrainGaugeModel _cube;
        private ICommand _getSettingsCommand;
        private string _maxTravel;
        private string _forceCalib;
        private readonly DeviceLockingViewModel _deviceLocking;

        public ICommand ClickSettingsCommand
        {
            // The command is created on first access and then reused, and each execution opens the
            // settings dialog through ShowSettings.
            get { return this._getSettingsCommand ?? (this._getSettingsCommand = new RelayCommand(this.ShowSettings)); }
        }

        public ISettingsFactory SettingsFactory { get; set; }

        public DeviceManagerUI.ViewModels.FactoryInterfaces.IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        public MoreBarViewModel MoreBarView { get; }

        public DisplayViewModel(KCubeStrainGaugeModel cube, DisplayTypeEnum displayType)
            : base(new KCubeStrainGaugeSettingsFactory(), cube, displayType, cube.DeviceID)
        {
            _cube = cube;

            MoreBarView = new MoreBarViewModel();
            // The locking view model is given both the more-bar it lives in and the model's strain
            // gauge device, then added to that bar.
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, _cube.StrainGauge);

            MoreBarView.Add(_deviceLocking);
        }

        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // Builds the settings object from a configuration keyed by the view model's
            // SerialNumber property.
            return KCubeStrainGaugeSettings.GetSettings(new KCubeStrainGaugeConfiguration(SerialNumber));
        }

        /// <summary>
        /// The image caches are static, so all instances share one image of each size, built on the
        /// first request for that size.
        /// </summary>
        private static BitmapImage _getImageLarge;

        private static BitmapImage _getImageSmall;

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="large">Indicates large image required if true</param>
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                return _getImageSmall
                    ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.PiezoUI;component/Images/Cube.png")));
            }

            return _getImageLarge
                ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.PiezoUI;component/Images/CubeLarge.png")));
        }

        /// <summary>
        /// Gets an image of the device.
        /// </summary>
        public BitmapImage SmallDeviceImage
        {
            get
            {
                return GetImage(false);
            }
        }

        /// <summary>
        /// Gets an image of the device.
        /// </summary>
        public BitmapImage DeviceImage
        {
            get
            {
                return GetImage(true);
            }
        }

        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Blocks until the model reports its settings are initialized or the default load
            // timeout expires, so the reads below see loaded settings.
            _cube.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            var configuration = _cube.GetStrainGaugeConfiguration(SerialNumber, startupSettingsMode);
            var deviceSettings = _cube.StrainGaugeDeviceSettings;

            // If either read is missing, a warning is logged and the throw stops initialization
            // before the base setup and the event subscription.
            if (deviceSettings == null || configuration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }

            UpdateForceCalib(deviceSettings);

            // The "##" format rounds and drops leading zeros, so 19.6 gives "20µm" and 0 gives
            // just "µm".
            MaxTravel = $"{_cube.GetMaxTravel():##}µm";
            InitializeBase(configuration);
            // Subscribed only after base initialization; Uninitialize removes this handler before
            // its base call.
            _cube.Device.MaxTravelChanged += DeviceOnMaxTravelChanged;
            _deviceLocking.Refresh();
        }

        public override void Uninitialize()
        {
            _cube.Device.MaxTravelChanged -= DeviceOnMaxTravelChanged;
            base.Uninitialize();
        }

        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            // Only the MMI and force calibration sections are handled; updates to any other
            // section change nothing here.
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.KCubeMMI:
                    // MMI (front panel) section changes can alter lock state, so the locking view is
                    // refreshed.
                    _deviceLocking.Refresh();
                    break;
                case DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings:
                    // Force calibration text is refreshed only when the settings object is strain
                    // gauge settings; otherwise the update is skipped.
                    if (currentSettings is StrainGaugeDeviceSettings strainGaugeSettings)
                    {
                        UpdateForceCalib(strainGaugeSettings);
                    }
                    break;
            }
        }

        protected override void Disconnect()
        {
            base.Disconnect();
            // The null check lets Disconnect run more than once; clearing the field turns later
            // ShowDeviceInfo, CheckDeviceSettings and ShowSettings calls into no-ops.
            if (_cube != null)
            {
                _cube.Disconnect(true);
                _cube = null;
            }
        }

        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory == null || _cube == null || _cube.DeviceInfo == null)
            {
                return;
            }

            // A new large cube image is built for each call instead of the cached one from
            // GetImage.
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.PiezoUI;component/Images/CubeLarge.png");
            image.EndInit();
            var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData { Image = image };

            ShowDeviceInfoFactory.ShowDeviceInfo(_cube.DeviceInfo, deviceInfoData);
        }

        void DeviceOnMaxTravelChanged(object sender, MaxTravelEventArgs maxTravelEventArgs)
        {
            MaxTravel = $"{maxTravelEventArgs.MaxTravel:##}µm";
        }

        /// <summary>
        /// Re-reads settings from the current DeviceConfiguration and applies them, saving them
        /// only when persist is true. It then recomputes the force calibration text from the same
        /// settings.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            var settings = KCubeStrainGaugeSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);

            UpdateForceCalib(settings);
        }

        private void UpdateForceCalib(StrainGaugeDeviceSettings settings)
        {
            if (settings == null)
            {
                return;
            }
            // The "00" format pads to two digits and rounds, so 5 gives "05N" and 123.4 gives
            // "123N".
            ForceCalib = $"{settings.ForceCalibration.ForceCalib:00}N";
        }

        /// <summary>
        /// Ensures a "Default" settings entry exists under the "StrainGauge" key for this device
        /// type by cloning the current settings once, then returns that key.
        /// </summary>
        private string InitDeviceConfig()
        {
            var settings = KCubeStrainGaugeSettings.GetSettings(DeviceConfiguration);
            var defaultSettingsKey = "StrainGauge";
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(defaultSettingsKey, DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, defaultSettingsKey, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }
            return defaultSettingsKey;
        }

        /// <summary>
        /// Returns null when settings are already known, no factory is set, or auto-selection
        /// settled the actuator. Otherwise it returns an action the caller runs later with a parent
        /// window so the user can pick.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> postLoadSettings = null;

            if (_cube != null && !_cube.IsSettingsKnown && SettingsFactory != null)
            {
                var defaultSettingsKey = InitDeviceConfig();
                var selectActuatorViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, defaultSettingsKey,
                    DeviceTitle, DeviceReference.Device.Fullname);

                // A null selection view model means the actuator was chosen automatically, so the
                // configuration is refreshed and applied right away without saving.
                if (selectActuatorViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    // The closure keeps the selection view model, and settings are applied only if
                    // the user confirms in the dialog shown over the given parent.
                    postLoadSettings = (Window parent) =>
                    {
                        if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }

            return postLoadSettings;
        }

        /// <summary>
        /// Same checks as the deferred version, but SelectActuator handles the choice in one call
        /// and settings are applied only when it returns true.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (_cube != null && !_cube.IsSettingsKnown && SettingsFactory != null)
            {
                var defaultSettingsKey = InitDeviceConfig();
                if (SettingsFactory.SelectActuator(DeviceConfiguration, defaultSettingsKey, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        public void ShowSettings()
        {
            if (SettingsFactory != null && _cube != null)
            {
                var settings = _cube.StrainGaugeDeviceSettings;
                if (settings != null)
                {
                    // Copies the live display mode into the settings before the dialog opens.
                    settings.DisplayMode.DisplayMode = DeviceStatus.DisplayMode;
                }
                bool persist;
                // The dialog reports through persist whether changes should be saved; nothing is
                // applied if it returns false.
                if (SettingsFactory.ShowSettings(DeviceConfiguration, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }

        public string MaxTravel
        {
            get { return _maxTravel; }
            set
            {
                _maxTravel = value;
                // Raised after the field is set so bound views read the new text.
                RaisePropertyChanged(() => MaxTravel);
            }
        }

        public string ForceCalib
        {
            get { return _forceCalib; }
            set
            {
                _forceCalib = value;
                RaisePropertyChanged(() => ForceCalib);
            }
        }

        # region IDeviceViewModel

        /// <summary>
        /// The explicit IDeviceViewModel members below forward to the inherited base members of the
        /// same name.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value; }
        }

        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add { base.DeviceErrorUpdate += value; }
            remove { base.DeviceErrorUpdate -= value; }
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add { base.DeviceStopActivated += value; }
            remove { base.DeviceStopActivated -= value; }
        }

        DeviceInfo IDeviceViewModel.DeviceInfo => base.DeviceInfo;

        string IDeviceViewModel.DeviceTitle => base.DeviceTitle;

        bool IDeviceViewModel.IsSimulation => base.IsSimulation;

        string IDeviceViewModel.DeviceSettingsTitle => base.DeviceSettingsTitle;

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return base.DisplayType; }
            set { base.DisplayType = value; }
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

        # endregion
    }
}
