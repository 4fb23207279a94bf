/*
 * Shows one brushless motor channel type that has a position trigger, on top of the shared
 * benchtop brushless view model. The constructor passes a tuned-motor settings factory and marks
 * the trigger feature present. Initialize runs the base start-up first, then reads the channel's
 * trigger state and subscribes to trigger updates, so the toggle follows the device from then on.
 * Writing IsPositionTriggerEnabled sends the matching state to the channel. Each settings step
 * converts the current configuration to BrushlessTunedMotorSettings before applying, checking or
 * cloning it.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.GenericMotorCLI;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    public class BBD30XViewModel : BenchtopBrushlessBaseViewModel, IChannelDeviceViewModel, IDeviceViewModel
    {
        public BBD30XViewModel(BenchtopBrushlessMotorModel benchtopBrushlessMotor, DisplayTypeEnum displayType, short channel, MotherboardModel motherboard) :
            base(benchtopBrushlessMotor, displayType, channel, new BrushlessTunedMotorSettingsFactory(), motherboard)
        {
            // Set after the base constructor so HasPositionTriggerEnableFeature reports true for
            // this channel type.
            _hasPositionTriggerEnableFeature = true;
        }

        public Brushless30XMotorChannel BBD30Channel
        {
            // The as-cast yields null when the model's channel is not a Brushless30XMotorChannel.
            get { return _benchtopBrushlessMotor.Channel as Brushless30XMotorChannel; }
        }

        public override void Initialize(DeviceSettingsUseOptionType startupSettingsMode)
        {
            base.Initialize(startupSettingsMode);
            // Runs after base.Initialize, once the channel and its settings are loaded. Any state
            // other than TriggerInput counts as disabled. Going through the property means a read
            // of TriggerInput, which differs from the default false, writes TriggerInput back to
            // the channel.
            IsPositionTriggerEnabled = (TriggerState.TriggerInput == BBD30Channel.GetPositionTriggerState());
            // Subscribed after the first read, so later device-side changes also reach the
            // property and raise PropertyChanged.
            BBD30Channel.TriggerStateUpdate += OnTriggerStateChanged;
        }

        private void OnTriggerStateChanged(object sender, TriggerStateEventArgs e)
        {
            Console.WriteLine("Trigger State is {0}", e.State);
            // A reported change that differs from the current value also passes through
            // SetChannelTrigger, so the channel is sent the state it just reported.
            IsPositionTriggerEnabled = (e.State == TriggerState.TriggerInput);
        }

        private void SetChannelTrigger()
        {
            // Only two states are ever written: true becomes TriggerInput and false becomes
            // NotUsed.
            TriggerState triggerState = (IsPositionTriggerEnabled) ? TriggerState.TriggerInput : TriggerState.NotUsed;
            BBD30Channel.SetPositionTriggerState(triggerState);
        }

        public override bool IsPositionTriggerEnabled
        {
            get
            {
                return _isPositionTriggerEnabled;
            }
            set
            {
                // The equality guard skips the device write and the notification when nothing
                // changed. It also ends the round trip between a device update and the write it
                // triggers.
                if (_isPositionTriggerEnabled != value)
                {
                    _isPositionTriggerEnabled = value;

                    // The channel is updated before PropertyChanged is raised, so bound views see
                    // the value after it has been sent.
                    SetChannelTrigger();

                    RaisePropertyChanged(() => IsPositionTriggerEnabled);
                }
            }
        }
        
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // The configuration is keyed by Identity, which carries a "-channel" suffix on
            // multi-device channels. The serial-number argument does not affect the lookup.
            return BrushlessTunedMotorSettings.GetSettings(
                new BenchtopBrushlessMotorConfiguration(Identity)
            );
        }

        protected override void ImplementSettings(bool persist)
        {
            // Convert
            var bMotorSettings = BrushlessTunedMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
            // The caller's persist flag is passed through unchanged.
            ApplySettings(bMotorSettings, persist);
        }

        protected override void InitializeConfigSettings()
        {
            var bMotorSettings = _benchtopBrushlessMotor.MotorDeviceSettings as BrushlessTunedMotorSettings;
            // A null result means the model holds no settings or holds a non-tuned type. The base
            // Initialize calls this after the motherboard step and before InitializeBase, so the
            // throw stops initialization there.
            if (bMotorSettings == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
        }

        protected override void CreateStageSettings()
        {
            var config = MotorMoveSettings.DeviceConfiguration;
            var settings = BrushlessTunedMotorSettings.GetSettings(config);
            // Load Default for stage
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(settings.StageAxis.PartNumber, config.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, settings.StageAxis.PartNumber, SerialNumber, config.DeviceTypeID, "Default");
            }
        }

        /// <summary>
        /// Static caches shared by every instance of this class. They are separate from the base
        /// class's fields of the same names.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                // Each image is built on the first request and reused afterwards.
                return _getImageSmall ??
                       (_getImageSmall =
                        new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BBD30X_Small.png")));
            }
            return _getImageLarge ??
                   (_getImageLarge =
                    new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BBD30X_Large.png")));
        }

        /// <summary>
        /// Declared with new, so it hides the base property. Only code holding a BBD30XViewModel
        /// reference gets this image; a base-typed reference still gets the generic brushless
        /// image.
        /// </summary>
        public new BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        public new BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        public override void RecheckDeviceSettings()
        {
            if (SettingsFactory != null && _benchtopBrushlessMotor != null)
            {
                // Reads the stage part number through the tuned settings type rather than the
                // base's BrushlessMotorSettings.
                var settings = BrushlessTunedMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, settings.StageAxis.PartNumber, DeviceTitle, DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        public override void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _benchtopBrushlessMotor != null && _benchtopBrushlessMotor.ChannelInfo != null)
            {
                // Built fresh on each call, not taken from the static cache.
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BBD30X_Large.png");
                image.EndInit();
                var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image,
                    Opacity = (decimal)0.35,
                    ActuatorName = ActuatorProductID
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_benchtopBrushlessMotor.DeviceInfo, _benchtopBrushlessMotor.ChannelInfo,
                                                     deviceInfoData);
            }
        }

        #region Interface IDeviceViewModel
        #region Events
        /// <summary>
        /// This class re-declares IDeviceViewModel, so its explicit members are given again here.
        /// Each one forwards straight to the inherited member.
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
        #endregion

        // Properties.
        DeviceInfo IDeviceViewModel.DeviceInfo { get { return base.DeviceInfo; } }

        string IDeviceViewModel.DeviceTitle { get { return base.DeviceTitle; } }

        bool IDeviceViewModel.IsSimulation { get { return base.IsSimulation; } }

        string IDeviceViewModel.DeviceSettingsTitle { get { return base.DeviceSettingsTitle; } }

        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return base.DisplayType; } set { base.DisplayType = value; } }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference { get { return base.DeviceReference; } }

        // Methods.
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
