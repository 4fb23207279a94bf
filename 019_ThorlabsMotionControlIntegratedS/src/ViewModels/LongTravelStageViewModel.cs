/*
 * Provides the display view model for a long travel stage: cached device images, a device info
 * dialog, and automatic selection of a named settings set while no actuator is defined.
 * CheckAndDeferDeviceSettings and CheckDeviceSettings choose the name the same way. The first
 * returns the selection as a deferred action, while the second selects at once. ShowSettings opens
 * the settings dialog and applies the result only when the dialog reports acceptance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.OptionalParameters;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    public class LongTravelStageViewModel : DisplayViewModel
    {
        public LongTravelStageViewModel(IntegratedStepperModel integratedStepperModel, DisplayTypeEnum displayType)
            : base(new ThorlabsLongTravelStageSettingsFactory(), integratedStepperModel, displayType)
        {
            // The base constructor and DeviceSettingsFactory each receive their own factory
            // instance.
            DeviceSettingsFactory = new ThorlabsLongTravelStageSettingsFactory();
        }

        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        public static BitmapImage GetImage(bool large)
        {
            // Each size of image is created on its first request and then reused from a static
            // field that all instances share.
            return large ? (_getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LTSLarge.png")))) : _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LTS.png")));
        }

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
            // Nothing is shown unless the factory, the model and the model's device info are all
            // present.
            if (ShowDeviceInfoFactory != null && IntegratedStepperModel != null && IntegratedStepperModel.DeviceInfo != null)
            {
                // Unlike GetImage, this builds a fresh large image on every call. BeginInit and
                // EndInit bracket the UriSource assignment, as BitmapImage initialization
                // requires.
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LTSLarge.png");
                image.EndInit();

                var dataView = new DeviceInfoViewModel.DeviceInfoData { Image = image, DeviceName = ActuatorProductID };
                ShowDeviceInfoFactory.ShowDeviceInfo(IntegratedStepperModel.DeviceInfo, dataView);
            }
        }

        public override string CubeImage
        {
            get { return "/Thorlabs.MotionControl.IntegratedStepperMotorsUI;component/Images/Cube_LTS.png"; }
        }

        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> onCompleteAction = null;

            // Automatic selection applies only while the model has no actuator defined. Otherwise,
            // or when there is no settings factory, the result stays null.
            if (IntegratedStepperModel != null && !IntegratedStepperModel.IsActuatorDefined)
            {
                if (SettingsFactory != null)
                {
                    List<string> names = MotorMoveSettings.DeviceConfiguration.DeviceTypeID.DeviceSettingsNamesCollection(DeviceSettingsManagerExt.CustomFilterOptions.Default ,filterHardwareVersions: HardwareVersion);
                    var info = IntegratedStepperModel.GetDeviceInfo();
                    // The device name decides the filter. A name containing "150" keeps only
                    // settings names containing "150", and every other device name falls back to
                    // "300".
                    string range = info.Name.Contains("150") ? "150" : "300";
                    names = names.Where(name => name.Contains(range)).ToList();
                    if(names.Any())
                    {
                        // When several names match, the first in the filtered list is taken. With
                        // no match, nothing is selected and null is returned.
                        var name = names.First();
                        if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(name, MotorMoveSettings.DeviceConfiguration.DeviceTypeID))
                        {
                            // A name not yet known for this device type is first registered by
                            // cloning the device's current settings under it, so the selection
                            // that follows has settings behind it.
                            var settings = ThorlabsIntegratedStepperMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                            DeviceSettingsManager.Instance.CloneSettings(settings, name, SerialNumber, MotorMoveSettings.DeviceConfiguration.DeviceTypeID);
                        }
                        // The selection is returned as an action on a Window rather than carried
                        // out here, leaving the caller to invoke it.
                        onCompleteAction = SelectAndDeferActuator(name);
                    }
                }
            }

            return onCompleteAction;
        }

        public override void CheckDeviceSettings(bool reset)
        {
            if (IntegratedStepperModel != null && !IntegratedStepperModel.IsActuatorDefined)
            {
                if (SettingsFactory != null)
                {
                    List<string> names = MotorMoveSettings.DeviceConfiguration.DeviceTypeID.DeviceSettingsNamesCollection(DeviceSettingsManagerExt.CustomFilterOptions.Default, filterHardwareVersions: HardwareVersion);
                    DeviceInfo info = IntegratedStepperModel.GetDeviceInfo();
                    string range = info.Name.Contains("150") ? "150" : "300";
                    names = names.Where(name => name.Contains(range)).ToList();
                    if (names.Any())
                    {
                        string name = names.First();
                        if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(name, MotorMoveSettings.DeviceConfiguration.DeviceTypeID))
                        {
                            var settings = ThorlabsIntegratedStepperMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                            DeviceSettingsManager.Instance.CloneSettings(settings, name, SerialNumber, MotorMoveSettings.DeviceConfiguration.DeviceTypeID);
                        }
                        // Same choice as in CheckAndDeferDeviceSettings, but applied immediately
                        // instead of deferred.
                        SelectActuator(name);
                    }
                }
            }
        }

        public override void ShowSettings()
        {
            // Only ShowISCSettings assigns this. When an earlier condition short-circuits, the
            // branch is skipped and persist goes unused.
            bool persist;
            // ImplementSettings runs only when the dialog reports acceptance; persist comes
            // from the dialog and is passed straight through.
            if (SettingsFactory != null && IntegratedStepperModel != null && SettingsFactory.ShowISCSettings(MotorMoveSettings, HardwareVersion, true, true, out persist))
            {
                ImplementSettings(persist);
            }
        }
    }
}
