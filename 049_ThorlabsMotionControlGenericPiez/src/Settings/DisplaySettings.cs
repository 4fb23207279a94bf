/*
 * Wraps a native display settings item so its display intensity can be read and written as an int,
 * and listed as a string for display. Reads and writes go straight to the data block cached at
 * construction.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    public unsafe class DisplaySettings
    {
        private readonly GenericPiezo.CDisplaySettingsItem* _pSettings;

        public DisplaySettings(GenericPiezo.CDisplaySettingsItem* pSettings)
        {
            _pSettings = pSettings;
            _pData = _pSettings->pData;
        }

        public int DisplayIntensity
        {
            get
            {
                return _pData->displayIntensity;
            }
            set
            {
                // The value is narrowed to short, so in an unchecked context 40000 is stored as
                // -25536.
                _pData->displayIntensity = (short)value;
            }
        }
        private GenericPiezo.CDisplaySettingsItem.CDisplaySettings* _pData;

        public System.Collections.Generic.Dictionary<string, string> PropertyList()
        {
            System.Collections.Generic.Dictionary<string, string> retVal = new System.Collections.Generic.Dictionary<string, string>();
            int displayIntensity = _pData->displayIntensity;
            retVal.Add("Display Intensity", displayIntensity.ToString());

            return retVal;
        }

    }
}
