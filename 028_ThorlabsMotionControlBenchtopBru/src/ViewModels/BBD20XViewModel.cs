/*
 * Wraps one channel of a benchtop brushless motor as a device view model. It connects brushless
 * motor settings to the base class's settings lifecycle and exposes the channel through
 * IChannelDeviceViewModel. The overrides fetch BrushlessMotorSettings for the device
 * configuration, apply them, check them at initialization, and register default stage settings for
 * an unknown stage part number. Device images are loaded on first use from application resources
 * and kept in static fields shared by every instance. The interface members are implemented
 * explicitly, and each forwards to the class member of the same name, so callers using the
 * interface see the same events and state.
 */
using System;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    public class BBD20XViewModel : BenchtopBrushlessBaseViewModel, IChannelDeviceViewModel
    {
        /// <summary>
        /// Cached large image: null until the first GetImage(true) call, then reused by every
        /// instance.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;
        /// <summary>
        /// The settings factory passed to the base fixes the settings type to the brushless motor
        /// variant; the constructor adds no state of its own.
        /// </summary>
        public BBD20XViewModel(BenchtopBrushlessMotorModel benchtopBrushlessMotor, DisplayTypeEnum displayType, Int16 channel)
            : base(benchtopBrushlessMotor, displayType, channel, new BrushlessMotorSettingsFactory())
        {

        }

        /// <summary>
        /// Creates the current device settings.
        /// </summary>
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // Settings are built from a configuration made from Identity; the serialNo argument is
            // not read here.
            return BrushlessMotorSettings.GetSettings(new BenchtopBrushlessMotorConfiguration(Identity));
        }

        /// <summary>
        /// Implements the settings to the currentDevice
        /// </summary>
        protected override void ImplementSettings(bool persist)
        {
            // Settings are re-read for the move settings' device configuration and then passed to
            // ApplySettings together with the persist flag.
            var deviceSettings = BrushlessMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
            ApplySettings(deviceSettings, persist);
        }


        /// <summary>
        /// Sets and initializes the settings and preset names MoveSettings view.
        /// </summary>
        protected override void InitializeConfigSettings()
        {
            // This is only a type check: if the model's settings are missing or are not
            // BrushlessMotorSettings, a warning is logged under the serial number and
            // initialization stops by throwing.
            if (_benchtopBrushlessMotor.MotorDeviceSettings as BrushlessMotorSettings == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
        }

        /// <summary>
        /// Creates the stage settings.
        /// </summary>
        protected override void CreateStageSettings()
        {
            var moveConfig = MotorMoveSettings.DeviceConfiguration;

            var brushlessSettings = BrushlessMotorSettings.GetSettings(moveConfig);
            // Stage settings are keyed by the stage axis part number and the device type ID. When
            // that pair is unknown, the current settings are cloned under the name "Default" for
            // this serial number; a known pair is left untouched.
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(brushlessSettings.StageAxis.PartNumber, moveConfig.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(brushlessSettings, brushlessSettings.StageAxis.PartNumber, SerialNumber, moveConfig.DeviceTypeID, "Default");
            }
        }

        public static BitmapImage GetImage(bool large)
        {
            if (large)
            {
                // The ?? with assignment creates the image only while the cache field is null, so
                // repeated calls return the same object; the large and small images are cached
                // separately.
                return _getImageLarge ??
                       (_getImageLarge =
                        new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BrushlessMotorLarge.png")));
            }
            return _getImageSmall ??
                    (_getImageSmall =
                        new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BrushlessMotor.png")));
        }
        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }
        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }
        public override void ShowDeviceInfo()
        {
            // Nothing happens unless the factory, the model and its channel info are all present.
            if (ShowDeviceInfoFactory != null && _benchtopBrushlessMotor != null && _benchtopBrushlessMotor.ChannelInfo != null)
            {
                // A new image is built on each call rather than taken from the static cache;
                // UriSource is set between BeginInit and EndInit.
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BrushlessMotorLarge.png");
                bitmapImage.EndInit();
                // An opacity of 0.35 and the actuator product ID are passed to the info display
                // along with the image.
                var deviceData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = bitmapImage,
                    Opacity = (decimal)0.35,
                    ActuatorName = ActuatorProductID
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_benchtopBrushlessMotor.DeviceInfo, _benchtopBrushlessMotor.ChannelInfo, deviceData);
            }

        }
        #region IDeviceViewModel explicit implementation

        /// <summary>
        /// Occurs when settings are updated.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            // Handlers added through the interface are attached to the class's own SettingsUpdated
            // event, so adding or removing by either path changes the same handler list.
            add
            {
                SettingsUpdated += value;
            }
            remove
            {
                SettingsUpdated -= value;
            }
        }

        /// <summary>
        /// Occurs when a device reports a device error event.
        /// </summary>
        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add
            {
                DeviceErrorUpdate += value;
            }
            remove
            {
                DeviceErrorUpdate -= value;
            }
        }

        /// <summary>
        /// Occurs when the device is stopped.
        /// </summary>
        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add
            {
                DeviceStopActivated += value;
            }
            remove
            {
                DeviceStopActivated -= value;
            }
        }

        /// <summary>
        /// Gets the current device information.
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo
        {
            get { return DeviceInfo; }
        }

        string IDeviceViewModel.DeviceTitle
        {
            get { return DeviceTitle; }
        }

        bool IDeviceViewModel.IsSimulation
        {
            get { return IsSimulation; }
        }

        /// <summary>
        /// The title used when displaying PropertySettings
        /// </summary>
        string IDeviceViewModel.DeviceSettingsTitle
        {
            get { return DeviceSettingsTitle; }
        }
        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return DisplayType; }
            // The setter writes the class's DisplayType, so a change through the interface is the
            // same as a direct assignment.
            set { DisplayType = value; }
        }

        /// <summary>
        /// Gets the device reference.
        /// </summary>
        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return DeviceReference; }
        }

        /// <summary>
        /// Populates Device Hid Inputs
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            PopulateHidInputs();
        }

        /// <summary>
        /// Removes Device Hid Inputs
        /// </summary>
        void IDeviceViewModel.RemoveHidInputs()
        {
            RemoveHidInputs();
        }
        #endregion
    }
}
