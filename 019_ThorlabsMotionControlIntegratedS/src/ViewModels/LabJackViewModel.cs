/*
 * Presents a LabJack device in the device manager UI: its images, its information panel and the
 * choice of actuator settings. The selection methods share one rule. They work out a stage ID and
 * a preferred actuator name from the LabJackModel, then list the actuator names stored for that
 * device type and stage. They re-select an actuator only on reset, when no actuator is defined, or
 * when the current actuator is not in that list. Default settings are cloned for the chosen name
 * if none exist yet. The check methods either select at once or return a deferred action.
 * RecheckDeviceSettings and ShowSettings apply settings only when the factory call reports
 * success.
 */
namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
    using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;

    public class LabJackViewModel : DisplayViewModel
    {
        /// <summary>
        /// Static lazy caches shared by all instances, filled on first request for each size.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        public LabJackViewModel(IntegratedStepperModel integratedStepperModel, DisplayTypeEnum displayType)
            : base(new ThorlabsLabJackSettingsFactory(), integratedStepperModel, displayType)
        {
            this.DeviceSettingsFactory = new ThorlabsLabJackSettingsFactory();
        }

        /// <summary>
        /// The null-coalescing assignment loads each pack-URI image once. Later calls return the
        /// same BitmapImage object.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LJ.png")));
            }
            else
            {
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LJLarge.png")));
            }
        }

        public override BitmapImage SmallDeviceImage
        {
            get
            {
                return GetImage(false);
            }
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                return GetImage(true);
            }
        }

        /// <summary>
        /// Shows the device information panel
        /// </summary>
        public override void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && IntegratedStepperModel != null && IntegratedStepperModel.DeviceInfo != null)
            {
                // Built fresh on each call rather than reused from the large-image cache, with
                // explicit BeginInit/EndInit so the UriSource is applied before use.
                var image = new BitmapImage();

                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LJLarge.png");
                image.EndInit();

                var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData()
                                     {
                                         Image = image,
                                         DeviceName = this.ActuatorProductID
                                     };

                ShowDeviceInfoFactory.ShowDeviceInfo(IntegratedStepperModel.DeviceInfo, deviceInfoData);
            }
        }

        public override string CubeImage
        {
            get { return "/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LJ.png"; }
        }

        /// <summary>
        /// Checks and defers device settings.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        /// <returns></returns>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            // Stays null when no re-selection is needed or no settings are available, so callers
            // must allow for a null action.
            Action<Window> deferAction = null;

            // default to general Labjack stagekey
            int stageID = 50;
            string actuatorName = string.Empty;
            // current model is more specific
            var model = this.IntegratedStepperModel as LabJackModel;
            // When the display model is not a LabJackModel, the default stage ID is kept and the
            // preferred actuator name stays empty.
            if (model != null)
            {
                stageID = model.GetStageID();
                actuatorName = model.FindActuatorFromDeviceInfo();
            }

            // Only the actuator names are kept. The list may be empty if nothing is registered for
            // this device type and stage.
            var availableSettings = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(this.MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, stageID).Select(item => item.ActuatorName).ToList();

            // Example: the list is ["A","B"], reset is false, an actuator is defined and the
            // current name is "B". Nothing changes and null is returned. If the current name were
            // "C", re-selection would follow.
            if (reset || !this.IntegratedStepperModel.IsActuatorDefined || !availableSettings.Contains(this.MotorMoveSettings.ActuatorName))
            {
                if (availableSettings.Any())
                {
                    // The model's preferred name is used only if it is stored. Otherwise the first
                    // listed name is chosen, e.g. a preferred name of "C" with list ["A","B"]
                    // picks "A".
                    var actuatorToSelect = availableSettings.Contains(actuatorName) ? actuatorName : availableSettings.First();

                    if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(actuatorToSelect, this.MotorMoveSettings.DeviceConfiguration.DeviceTypeID))
                    {
                        // no settings have been saved for this actuator
                        var deviceSettings = ThorlabsIntegratedStepperMotorSettings.GetSettings(this.MotorMoveSettings.DeviceConfiguration);
                        // Seeds the chosen actuator with the device configuration's current
                        // settings under the "Default" label, so the selection below has stored
                        // settings to use.
                        DeviceSettingsManager.Instance.CloneSettings(deviceSettings, actuatorToSelect, this.SerialNumber, this.MotorMoveSettings.DeviceConfiguration.DeviceTypeID, "Default");
                    }
                    // The selection is packaged as an action on a Window, for the caller to run
                    // later.
                    deferAction = this.SelectAndDeferActuator(actuatorToSelect);
                }
            }
            return deferAction;
        }

        /// <summary>
        /// Checks for device Settings.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        public override void CheckDeviceSettings(bool reset)
        {
            // default to general Labjack stagekey
            int stageID = 50;
            string actuatorName = string.Empty;
            // current model is more specific
            var model = this.IntegratedStepperModel as LabJackModel;
            if (model != null)
            {
                stageID = model.GetStageID();
                actuatorName = model.FindActuatorFromDeviceInfo();
            }

            var availableSettings = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(this.MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, stageID).Select(item => item.ActuatorName).ToList();

            if (reset || !this.IntegratedStepperModel.IsActuatorDefined || !availableSettings.Contains(this.MotorMoveSettings.ActuatorName))
            {
                if (availableSettings.Any())
                {
                    var actuatorToSelect = availableSettings.Contains(actuatorName) ? actuatorName : availableSettings.First();

                    if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(actuatorToSelect, this.MotorMoveSettings.DeviceConfiguration.DeviceTypeID))
                    {
                        // no settings have been saved for this actuator
                        var deviceSettings = ThorlabsIntegratedStepperMotorSettings.GetSettings(this.MotorMoveSettings.DeviceConfiguration);
                        DeviceSettingsManager.Instance.CloneSettings(deviceSettings, actuatorToSelect, this.SerialNumber, this.MotorMoveSettings.DeviceConfiguration.DeviceTypeID, "Default");
                    }
                    // Unlike CheckAndDeferDeviceSettings, the chosen actuator is applied
                    // immediately and nothing is returned.
                    this.SelectActuator(actuatorToSelect);
                }
            }
        }

        /// <summary>
        /// Rechecks the device settings.
        /// </summary>
        public override void RecheckDeviceSettings()
        {
            // Does nothing unless both a settings factory and a LabJackModel are present.
            var model = this.IntegratedStepperModel as LabJackModel;
            if (this.SettingsFactory != null && model != null)
            {
                var stageID = model.GetStageID();
                var actuatorName = model.FindActuatorFromDeviceInfo();
                // The factory decides whether a new actuator was chosen. The configuration is
                // refreshed and settings are applied, without persisting, only when it returns
                // true.
                if (this.SettingsFactory.SelectActuator(this.MotorMoveSettings.DeviceConfiguration, stageID, actuatorName, this.DeviceTitle, this.DeviceReference.Device.Fullname, false))
                {
                    // The configuration is updated before ImplementSettings, so the settings
                    // applied come from the new selection.
                    this.MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    this.ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Shows the LabJack specific settings.
        /// </summary>
        public override void ShowSettings()
        {
            // Requires both a settings factory and a LabJackModel, like RecheckDeviceSettings.
            // Otherwise the dialog is never shown.
            var model = this.IntegratedStepperModel as LabJackModel;
            if (this.SettingsFactory != null && model != null)
            {
                int stageID = model.GetStageID();
                string actuatorName = model.FindActuatorFromDeviceInfo();

                bool persist;
                // The dialog reports separately whether the settings should be persisted.
                // Implementation runs only if the dialog returns true, and it passes that flag
                // along.
                if (this.SettingsFactory.ShowMLJSettings(this.MotorMoveSettings, stageID, actuatorName, out persist))
                {
                    this.ImplementSettings(persist);
                }
            }
        }
    }
}
