/*
 * Drives the display of one cage rotator device and supplies its product images, device info
 * dialog and settings handling. GetImage keeps one large and one small bitmap in static fields, so
 * every instance shares them, and the image properties read through it. When the model has no
 * actuator defined, the two CheckDeviceSettings variants pick the first compatible stored settings
 * name. They copy the current device configuration under that name if the store does not know it
 * yet, then select it either at once or through a deferred action. ShowSettings opens the cage
 * rotator dialog through the settings factory and applies the result.
 */
using System;
using System.Linq;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    using System.Windows;

    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using static Thorlabs.MotionControl.DeviceManagerUI.ViewModels.DeviceInfoViewModel;
    using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
    using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;

    using System.Windows.Media.Imaging;

    public class CageRotatorViewModel : DisplayViewModel
    {
        #region Constructor

        /// <summary>
        /// The base constructor gets one new settings factory and DeviceSettingsFactory is then set
        /// to a second, separate instance of the same type.
        /// </summary>
        public CageRotatorViewModel(IntegratedStepperModel integratedStepperModel, DisplayTypeEnum displayType) :
            base(new CageRotatorMotorSettingsFactory(), integratedStepperModel, displayType)
        {
            DeviceSettingsFactory = new CageRotatorMotorSettingsFactory();
        }

        #endregion // Constructor

        #region Images

        /// <summary>
        /// The first call for each size loads the image from its pack URI and stores it, and later
        /// calls from any instance return that same object.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (large)
            {
                // The null-coalescing assignment builds the bitmap only while the cache is null
                // and returns the stored bitmap in both cases.
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/K10CR1Large.png")));
            }
            return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/K10CR1.png")));
        }

        private static BitmapImage _getImageLarge;

        private static BitmapImage _getImageSmall;

        #endregion // Images

        public override BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        public override BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        public override void ShowDeviceInfo()
        {
            // If the info factory, the model or its DeviceInfo is null, the method returns without
            // showing anything.
            if (ShowDeviceInfoFactory != null && IntegratedStepperModel != null && IntegratedStepperModel.DeviceInfo != null)
            {
                // A fresh bitmap is built on each call instead of reusing the static cache.
                // UriSource can only be set between BeginInit and EndInit.
                BitmapImage imageSource = new BitmapImage();
                imageSource.BeginInit();
                imageSource.UriSource = new Uri(@"pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/K10CR1Large.png");
                imageSource.EndInit();

                DeviceInfoData infoData = new DeviceInfoData
                {
                    Image = imageSource,
                    DeviceName = ActuatorProductID
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(IntegratedStepperModel.DeviceInfo, infoData);
            }
        }

        public override string CubeImage
        {
            get { return @"/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/K10CR1.png"; }
        }

        /// <summary>
        /// Returns null when an actuator is already defined, when there is no settings factory, or
        /// when no compatible settings name exists. Otherwise it returns the action built by
        /// SelectAndDeferActuator, which the caller runs later with a window.
        /// </summary>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> deferFunction = null;
            if (IntegratedStepperModel != null && !IntegratedStepperModel.IsActuatorDefined && SettingsFactory != null)
            {
                // Names are filtered to those compatible with this device type and hardware
                // version, and the first name returned becomes the default.
                var knownSettings = DeviceSettingsManagerExt.DeviceSettingsNamesCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID,
                    DeviceSettingsManagerExt.CustomFilterOptions.CompatibleOnly, null, HardwareVersion);
                if (knownSettings.Any())
                {
                    string defaultSettings = knownSettings.First();
                    // copy to cube if not known. 
                    if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(defaultSettings, MotorMoveSettings.DeviceConfiguration.DeviceTypeID))
                    {
                        // The settings are cloned under the chosen name for this serial number
                        // only when the store does not already know that name.
                        var deviceSettings = CageRotatorMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                        DeviceSettingsManager.Instance.CloneSettings(deviceSettings, defaultSettings, SerialNumber, MotorMoveSettings.DeviceConfiguration.DeviceTypeID, "Default");
                    }
                    deferFunction = SelectAndDeferActuator(defaultSettings);
                }
            }
            return deferFunction;
        }

        /// <summary>
        /// Follows the same steps as CheckAndDeferDeviceSettings, but selects the settings at once
        /// instead of returning a deferred action.
        /// </summary>
        public override void CheckDeviceSettings(bool reset)
        {
            if (IntegratedStepperModel != null && !IntegratedStepperModel.IsActuatorDefined && SettingsFactory != null)
            {
                var knownSettings = DeviceSettingsManagerExt.DeviceSettingsNamesCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID,
                    DeviceSettingsManagerExt.CustomFilterOptions.CompatibleOnly, null, HardwareVersion);
                if (knownSettings.Any())
                {
                    string defaultSettings = knownSettings.First();
                    // copy to cube if not known. 
                    if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(defaultSettings, MotorMoveSettings.DeviceConfiguration.DeviceTypeID))
                    {
                        var deviceSettings = CageRotatorMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                        DeviceSettingsManager.Instance.CloneSettings(deviceSettings, defaultSettings, SerialNumber, MotorMoveSettings.DeviceConfiguration.DeviceTypeID, "Default");
                    }
                    SelectActuator(defaultSettings);
                }
            }
        }

        public override void ShowSettings()
        {
            // The "as" cast yields null for any model that is not a CageRotatorModel, and then no
            // dialog is shown.
            var cageRotatorModel = IntegratedStepperModel as CageRotatorModel;
            if (SettingsFactory != null && cageRotatorModel != null)
            {
                bool persist;
                // Settings are applied only when the dialog returns true, and persist decides
                // whether ImplementSettings keeps them.
                if (SettingsFactory.ShowCageRotatorSettings(MotorMoveSettings, cageRotatorModel, out persist))
                    ImplementSettings(persist);
            }
        }
    }
}
