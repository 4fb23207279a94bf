/*
 * Exposes the display mode of a native piezo settings item as an enum backed directly by the
 * native data. The data pointer is cached at construction, and the property casts between the enum
 * and the stored short. PropertyList reports the mode's label under the key "Display Mode".
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    public unsafe partial class DisplayModeSettings
    {

        public DisplayModeSettings(GenericPiezo.CDisplayModeSettingItem* pSettings)
        {
            _pSettings = pSettings;
            _pData = _pSettings->pData;
        }

        public TSGDisplayModes DisplayMode
        {
            get { return (TSGDisplayModes)_pData->displayMode; }
            // The enum value is written as its number, so Voltage stores 2.
            set { _pData->displayMode = (short)value; }
        }
        public enum TSGDisplayModes
        {
            [StringValue("Position")]
            Position = 1,
            [StringValue("Voltage")]
            Voltage = 2,
            [StringValue("Force")]
            Force = 3
        }

        private readonly GenericPiezo.CDisplayModeSettingItem* _pSettings;
        private GenericPiezo.CDisplayModeSettingItem.CDisplayModeSetting* _pData;

        public System.Collections.Generic.Dictionary<string, string> PropertyList()
        {
            var retVal = new System.Collections.Generic.Dictionary<string, string>();
            var displayMode = (TSGDisplayModes)_pData->displayMode;
            // A stored 3 yields the label "Force" from the StringValue attribute.
            retVal.Add("Display Mode", displayMode.GetStringValue());

            return retVal;
        }
    }
}
