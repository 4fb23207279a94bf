/*
 * Wraps a native front-panel settings item and exposes its wheel mode, adjust rate, direction,
 * voltage step, preset voltages and display settings as typed properties. Unlike the other
 * settings wrappers it caches no data pointer: each property access goes through
 * _pSettings->pData, so it follows whatever block the item currently points at. Enum properties
 * cast to and from the stored shorts, and the voltage fields are stored as full ints. The display
 * fields are narrowed to short. IsActiveSettings tells callers whether these values apply under a
 * given settings option.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    public unsafe class KCubeMMISettings
    {
        private GenericPiezo.CKCubeMMISettingsItem* _pSettings;

        public enum KCubeWheelMode
        {
            /// <summary>
            /// The labels differ from the member names: Position shows as "Adjust Voltage", Step as
            /// "Jog Voltage" and Set as "Set Voltage".
            /// </summary>
            [StringValue("Adjust Voltage")]
            Position = 1,
            [StringValue("Jog Voltage")]
            Step = 2,
            [StringValue("Set Voltage")]
            Set = 3,
        }

        public enum VoltageChangeRates
        {
            [StringValue("High")]
            High = 1,
            [StringValue("Medium")]
            Medium = 2,
            [StringValue("Low")]
            Low = 3,
        }

        public enum DirectionTypes
        {
            [StringValue("Forward")]
            Forward = 1,
            [StringValue("Reverse")]
            Reverse = 2,
        }

        public KCubeMMISettings(GenericPiezo.CKCubeMMISettingsItem* pSettings)
        {
            _pSettings = pSettings;
        }

        public KCubeMMISettings(System.IntPtr pSettings)
        {
            // Accepts an untyped handle and reinterprets it as the settings item. The caller must
            // pass a pointer to that item type, since no check is made.
            _pSettings = (GenericPiezo.CKCubeMMISettingsItem*)pSettings.ToPointer();
        }

        public KCubeWheelMode WheelMode
        {
            get 
            { 
                return (KCubeWheelMode)(_pSettings->pData->joystickMode); 
            }

            set
            {
                _pSettings->pData->joystickMode= (short)value;
            }
        }

        public string JoystickModeStr
        {
            get
            {
                KCubeWheelMode mode = (KCubeWheelMode)(_pSettings->pData->joystickMode);
                // Returns the same value as WheelMode, but as its label, so a stored 2 gives "Jog
                // Voltage".
                return mode.GetStringValue();
            }
        }

        public VoltageChangeRates WheelAdjustRate
        {
            get { return (VoltageChangeRates)_pSettings->pData->wheelAdjustRate; }
            set { _pSettings->pData->wheelAdjustRate = (short)value; }
        }

        public DirectionTypes DirectionSense
        {
            get { return (DirectionTypes)_pSettings->pData->directionSense; }
            set { _pSettings->pData->directionSense = (short)value; }
        }

        public int VoltageStep
        {
            get { return _pSettings->pData->voltageStep; }
            // The voltage fields are stored without narrowing, unlike the display fields below.
            set { _pSettings->pData->voltageStep = value; }
        }

        public int PresetVoltage1
        {
            get { return _pSettings->pData->presetVoltage1; }
            set { _pSettings->pData->presetVoltage1 = value; }
        }

        public int PresetVoltage2
        {
            get { return _pSettings->pData->presetVoltage2; }
            set { _pSettings->pData->presetVoltage2 = value; }
        }

        public int DisplayIntensity
        {
            get { return _pSettings->pData->displayIntensity; }
            set { _pSettings->pData->displayIntensity = (short)value; }
        }

        public int DisplayTimeout
        {
            get { return _pSettings->pData->displayTimeout; }
            // The display fields take an int but keep only its low 16 bits, as with intensity.
            set { _pSettings->pData->displayTimeout = (short)value; }
        }

        public int DisplayDimIntensity
        {
            get { return _pSettings->pData->displayDimIntensity; }
            set { _pSettings->pData->displayDimIntensity = (short)value; }
        }

        /// <summary>The front panel settings may come from the device or the file.</summary>
        public bool IsActiveSettings(DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Returns true only for UseFileSettings, and every other option returns false.
            return settingsLoadOption == DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }

    }
}
