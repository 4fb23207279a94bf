using System;
using System.Collections.Generic;

using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;

using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    /// <summary>
    /// Settings section for the front-panel wheel, presets and display, stored as one value-type
    /// struct so that assigning _data copies every field at once.
    /// </summary>
    public class KCubePiezoStrainGaugeMMISettings : StdDeviceSettings<KCubePiezoStrainGaugeMMISettings.KCubePiezoStrainGaugeMMISettingsData>
    {
        /// <summary>
        /// Builds the section with factory defaults and starts the live data equal to them, so a
        /// fresh instance compares equal to its defaults.
        /// </summary>
        internal KCubePiezoStrainGaugeMMISettings()
            : base(DeviceSettingsSectionIDs.PiezoStrainGaugeMMI,
                    DeviceSettingsUseType.UseEitherSettings,
                    "KCubeMMI",
                    ReadWriteOptions.All)
        {
            // Default wheel mode is SetVoltage (3), medium adjust rate, a step of 100 for both
            // voltage and position, display at 60 with a 10 second timeout and dim level 2.
            _defaults = new KCubePiezoStrainGaugeMMISettingsData
            {
                WheelMode   = KPZ_WheelMode.KPZ_WM_SetVoltage,
                WheelAdjustRate = KPZ_WheelChangeRate.KPZ_WM_Medium,
                VoltageStep = 100,
                PositionStep = 100,
                WheelDirectionSense = KPZ_WheelDirectionSense.KPZ_WM_Positive,
                PresetVolt1 = 0,
                PresetVolt2 = 0,
                PresetPos1  = 0,
                PresetPos2  = 0,
                DisplayIntensity = 60,
                DisplayTimeout = 10,
                DisplayDimIntensity = 2
            };

            // Struct assignment copies the defaults, so later property setters change _data
            // without touching _defaults.
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor used by Clone; defaults are rebuilt rather than taken from source, so a
        /// clone always resets to the factory values above.
        /// </summary>
        internal KCubePiezoStrainGaugeMMISettings(KCubePiezoStrainGaugeMMISettings source)
            : base(DeviceSettingsSectionIDs.PiezoStrainGaugeMMI,
                    DeviceSettingsUseType.UseEitherSettings,
                    "KCubeMMI",
                    ReadWriteOptions.All)
        {
            _defaults = new KCubePiezoStrainGaugeMMISettingsData
            {
                WheelMode = KPZ_WheelMode.KPZ_WM_SetVoltage,
                WheelAdjustRate = KPZ_WheelChangeRate.KPZ_WM_Medium,
                VoltageStep = 100,
                PositionStep = 100,
                WheelDirectionSense = KPZ_WheelDirectionSense.KPZ_WM_Positive,
                PresetVolt1 = 0,
                PresetVolt2 = 0,
                PresetPos1 = 0,
                PresetPos2 = 0,
                DisplayIntensity = 60,
                DisplayTimeout = 10,
                DisplayDimIntensity = 2
            };

            // Only the live data is taken from source; being a struct, it is copied and the two
            // sections stay independent.
            _data = source._data;
        }


        /// <summary>
        /// Silently ignores a source of any other section type, leaving the current data unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            var s = source as KCubePiezoStrainGaugeMMISettings;

            if (s != null)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubePiezoStrainGaugeMMISettings(this);
        }



        //Joystick Mode [1]  Specifies the operating mode of the front-panel voltage/position wheel.
        // 1     Wheel moves the piezo to the voltage defined by the front-panel potentiometer.
        // 2     In this mode, wheel acts as a jog control. The amount of rotation of the wheel jogs the piezo to
        //          a new voltage in the positive or negative direction by the amount defined in the GUI panel.
        // 3     Wheel sets the output to the voltage defined by the front-panel potentiometer,
        //          overriding any piezo move in progress.
        // I.e. piezo voltages here refers to 'Drive Voltage' when in open loop and 'Displacement' when closed loop
        public KPZ_WheelMode WheelMode
        {
            get => _data.WheelMode; 
            set { _data.WheelMode = value; }
        }

        // Joystick Adjustment Rate [2]  Specifies the rate at which the output voltage changes when jogging with the voltage/position wheel.
        // 1    Voltage changes rapidly
        // 2    Voltage changes medium
        // 3    Voltage changes slowly 
        public KPZ_WheelChangeRate WheelAdjustRate
        {
            get => _data.WheelAdjustRate;
            set { _data.WheelAdjustRate = value; }
        }

        // Voltage Step [3]  Specifies the amount by which the output voltage changes when jogging with the voltage/position wheel.
        public int VoltageStep
        {
            get => _data.VoltageStep;
            set { _data.VoltageStep = value; }
        }

        // Position [4]  Specifies the amount by which the output position changes when jogging with the voltage/position wheel.
        public int PositionStep
        {
            get => _data.PositionStep;
            set { _data.PositionStep = value; }
        }

        // Direction Sense [5]  Specifies the jog direction of the front-panel voltage/position wheel.
        public KPZ_WheelDirectionSense WheelDirectionSense
        {
            get => _data.WheelDirectionSense;
            set { _data.WheelDirectionSense = value; }
        }

        // Preset Voltage 1 [6]  Preset voltage 1 is saved to the device & is equivalent to pressing V1 on the device.  In cl mode this is preset position.
        public int PresetVolt1
        {
            get => _data.PresetVolt1;
            set { _data.PresetVolt1 = value; }
        }

        // Preset  Voltage 2 [7]  Preset voltage 2 is saved to the device & is equivalent to pressing V2 on the device.  In cl mode this is preset position.
        public int PresetVolt2
        {
            get => _data.PresetVolt2;
            set { _data.PresetVolt2 = value; }
        }

        public int PresetPos1
        {
            get => _data.PresetPos1;
            set { _data.PresetPos1 = value; }
        }

        public int PresetPos2
        {
            get => _data.PresetPos2;
            set { _data.PresetPos2 = value; }
        }


        // Display Intensity [8]  Specifies the intensity at which the LCD screen is set.
        // Note The display brightness setting is not maintained between power-cycles.
        // Note Do not set to a high intensity for prolonged periods of time, as this may degrade the LCD display life.
        public short DisplayIntensity
        {
            get => _data.DisplayIntensity;
            set { _data.DisplayIntensity = value; }
        }

        // Display Timeout [9]  Specifies the time 
        //          in seconds after which the LCD goes to Dim mode by reducing the intensity to the nearest hardware intensity setting.
        public short DisplayTimeout
        {
            get => _data.DisplayTimeout;
            set { _data.DisplayTimeout = value; }
        }

        // Display Dim Intensity [10] Sets the  value of 
        //      intensity in Dim mode as a percentage of the maximum, with a resolution of 1%.
        // The LCD backlight is reduced to the nearest hardware intensity setting of max intensity, at which it is set.
        public short DisplayDimIntensity
        {
            get => _data.DisplayDimIntensity;
            set { _data.DisplayDimIntensity = value; }
        }

        /// <summary>
        /// Plain value type holding every setting; Compare relies on its field-by-field Equals, so
        /// any field added here takes part in the default check.
        /// </summary>
        public struct KCubePiezoStrainGaugeMMISettingsData
        {
            // Joystick Mode [1]  Specifies the operating mode of the front-panel voltage/position wheel.
            // 1     Wheel moves the piezo to the voltage defined by the front-panel potentiometer.
            // 2     In this mode, wheel acts as a jog control. The amount of rotation of the wheel jogs the piezo to
            //          a new voltage in the positive or negative direction by the amount defined in the GUI panel.
            // 3     Wheel sets the output to the voltage defined by the front-panel potentiometer,
            //          overriding any piezo move in progress.
            public KPZ_WheelMode WheelMode;

            // Joystick Adjustment Rate [2]  Specifies the rate at which the output voltage changes when jogging with the voltage/position wheel.
            // 1    Voltage changes rapidly
            // 2    Voltage changes medium
            // 3    Voltage changes slowly 
            public KPZ_WheelChangeRate WheelAdjustRate;

            // Voltage Step [3]  Specifies the amount by which the output voltage changes when jogging with the voltage/position wheel.
            public int VoltageStep;

            // Position [4]  Specifies the amount by which the output position changes when jogging with the voltage/position wheel.
            public int PositionStep;

            // Direction Sense [5]  Specifies the jog direction of the front-panel voltage/position wheel.
            public KPZ_WheelDirectionSense WheelDirectionSense;

            // Preset Voltage 1 [6]  Preset voltage 1 is saved to the device & is equivalent to pressing V1 on the device.  In cl mode this is preset position.
            public int PresetVolt1;

            // Preset  Voltage 2 [7]  Preset voltage 2 is saved to the device & is equivalent to pressing V2 on the device.  In cl mode this is preset position.
            public int PresetVolt2;

            public int PresetPos1;

            public int PresetPos2;

            // Display Intensity [8]  Specifies the intensity at which the LCD screen is set.
            // Note The display brightness setting is not maintained between power-cycles.
            // Note Do not set to a high intensity for prolonged periods of time, as this may degrade the LCD display life.
            public short DisplayIntensity;

            // Display Timeout [9]  Specifies the time 
            //          in seconds after which the LCD goes to Dim mode by reducing the intensity to the nearest hardware intensity setting.
            public short DisplayTimeout;

            // Display Dim Intensity [10] Sets the  value of 
            //      intensity in Dim mode as a percentage of the maximum, with a resolution of 1%.
            // The LCD backlight is reduced to the nearest hardware intensity setting of max intensity, at which it is set.
            public short DisplayDimIntensity;
        }

        /// <summary>
        /// Numeric values match the 1 to 3 codes listed on WheelAdjustRate, with High meaning the
        /// fastest change.
        /// </summary>
        public enum KPZ_WheelChangeRate : short
        {
            KPZ_WM_High = 1,
            KPZ_WM_Medium = 2,
            KPZ_WM_Low = 3,
        }

        public enum KPZ_WheelDirectionSense : short
        {
            KPZ_WM_Positive = 1,
            KPZ_WM_Negative = 2,
        }

        /// <summary>
        /// Numeric values match the 1 to 3 codes listed on WheelMode: 1 moves to the voltage, 2
        /// jogs, 3 sets the voltage overriding a move in progress.
        /// </summary>
        public enum KPZ_WheelMode : short
        {
            KPZ_WM_MoveAtVoltage = 1,
            KPZ_WM_JogVoltage = 2,
            KPZ_WM_SetVoltage = 3,
        }


        /// <summary>
        /// Logs nothing when overload is true. Keys must stay in step with the XML names, where
        /// DirectionSense and the preset keys differ from the property names.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace(nameof(WheelMode), _data.WheelMode);
                logCollection.AddOrReplace(nameof(WheelAdjustRate), _data.WheelAdjustRate);
                logCollection.AddOrReplace(nameof(VoltageStep), _data.VoltageStep);
                logCollection.AddOrReplace(nameof(PositionStep), _data.PositionStep);
                logCollection.AddOrReplace("DirectionSense", _data.WheelDirectionSense);
                logCollection.AddOrReplace("PresetVoltage1", _data.PresetVolt1);
                logCollection.AddOrReplace("PresetVoltage2", _data.PresetVolt2);
                logCollection.AddOrReplace("PresetPosition1", _data.PresetPos1);
                logCollection.AddOrReplace("PresetPosition2", _data.PresetPos2);
                logCollection.AddOrReplace(nameof(DisplayIntensity), _data.DisplayIntensity);
                // These two keys carry an MMI_Params prefix, unlike the other entries and unlike
                // their XML element names.
                logCollection.AddOrReplace("MMI_Params.DisplayTimeout", _data.DisplayTimeout);
                logCollection.AddOrReplace("MMI_Params.DisplayDimIntensity", _data.DisplayDimIntensity);
            }
        }


        /// <summary>
        /// Returns false and leaves data untouched when the section element is absent; otherwise
        /// every field is read, falling back to its default when missing.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubePiezoStrainGaugeMMISettingsData data, KCubePiezoStrainGaugeMMISettingsData defaults, bool overrideSettings)
        {
            XmlElement settingElement = xmlElement.GetChildElement(Name, false);
            if (settingElement != null)
            {


                // The second name lets files that use the older JoystickMode element still load.
                data.WheelMode = ReadValue(settingElement, nameof(WheelMode), defaults.WheelMode, "JoystickMode");
                // Also accepts the older JoystickAdjustRate element name.
                data.WheelAdjustRate = ReadValue(settingElement, nameof(WheelAdjustRate), defaults.WheelAdjustRate, "JoystickAdjustRate");
                data.VoltageStep = ReadValue(settingElement, nameof(VoltageStep), defaults.VoltageStep);
                data.PositionStep = ReadValue(settingElement, nameof(PositionStep), defaults.PositionStep);
                // The XML name differs from the property name; renaming the property must not
                // change this string or saved files stop matching.
                data.WheelDirectionSense = ReadValue(settingElement, "DirectionSense", defaults.WheelDirectionSense);
                // Stored as PresetVoltage1/2 and PresetPosition1/2; these strings form the file
                // format and are shared with WriteSettings and LogSettings.
                data.PresetVolt1 = ReadValue(settingElement, "PresetVoltage1", defaults.PresetVolt1);
                data.PresetVolt2 = ReadValue(settingElement, "PresetVoltage2", defaults.PresetVolt2);
                data.PresetPos1 = ReadValue(settingElement, "PresetPosition1", defaults.PresetPos1);
                data.PresetPos2 = ReadValue(settingElement, "PresetPosition2", defaults.PresetPos2);
                data.DisplayIntensity = ReadValue(settingElement, nameof(DisplayIntensity), defaults.DisplayIntensity);
                data.DisplayTimeout = ReadValue(settingElement, nameof(DisplayTimeout), defaults.DisplayTimeout);
                data.DisplayDimIntensity = ReadValue(settingElement, nameof(DisplayDimIntensity), defaults.DisplayDimIntensity);
                return true;
            }
            return false;

        }


        /// <summary>
        /// Creates the section element if needed, then writes each field with its default
        /// alongside, using the same element names ReadSettings expects.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubePiezoStrainGaugeMMISettingsData data, KCubePiezoStrainGaugeMMISettingsData defaults, bool overrideSettings)
        {
            XmlElement settingsElement = xmlElement.GetChildElement(Name, true);
            if (settingsElement != null)
            {
                WriteValue(settingsElement, nameof(WheelMode), data.WheelMode, defaults.WheelMode);
                WriteValue(settingsElement, nameof(WheelAdjustRate), data.WheelAdjustRate, defaults.WheelAdjustRate);
                WriteValue(settingsElement, nameof(VoltageStep), data.VoltageStep, defaults.VoltageStep);
                WriteValue(settingsElement, nameof(PositionStep), data.PositionStep, defaults.PositionStep);
                WriteValue(settingsElement, "DirectionSense", data.WheelDirectionSense, defaults.WheelDirectionSense);
                WriteValue(settingsElement, "PresetVoltage1", data.PresetVolt1, defaults.PresetVolt1);
                WriteValue(settingsElement, "PresetVoltage2", data.PresetVolt2, defaults.PresetVolt2);
                WriteValue(settingsElement, "PresetPosition1", data.PresetPos1, defaults.PresetPos1);
                WriteValue(settingsElement, "PresetPosition2", data.PresetPos2, defaults.PresetPos2);
                WriteValue(settingsElement, nameof(DisplayIntensity), data.DisplayIntensity, defaults.DisplayIntensity);
                WriteValue(settingsElement, nameof(DisplayTimeout), data.DisplayTimeout, defaults.DisplayTimeout);
                WriteValue(settingsElement, nameof(DisplayDimIntensity), data.DisplayDimIntensity, defaults.DisplayDimIntensity);
            }

        }


        /// <summary>
        /// Struct copy, so the live data can be edited afterwards without changing the defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// True only when every field equals the default, including the two position presets.
        /// </summary>
        protected internal override bool Compare(KCubePiezoStrainGaugeMMISettingsData data, KCubePiezoStrainGaugeMMISettingsData defaults)
        {
            return data.Equals(defaults);
        }


        /// <summary>
        /// Returns a copy of the struct; changing the result does not alter this section.
        /// </summary>
        internal KCubePiezoStrainGaugeMMISettingsData Data()
        {
            return _data;
        }
    }
}
