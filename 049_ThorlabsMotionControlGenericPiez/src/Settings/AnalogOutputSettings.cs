/*
 * Exposes the analogue output mode of a native piezo settings item as an enum, reading and writing
 * the native data in place. The constructor caches the data pointer. The property casts between
 * the enum and the stored short. PropertyList turns the current mode into a name-to-label map for
 * display.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    public unsafe partial class AnalogOutputSettings
    {
        public AnalogOutputSettings(GenericPiezo.CAnalogOutputSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            // The data pointer is read once here, and the wrapper keeps using this block for every
            // later read and write.
            _pData = _pSettings->pData;
        }

        public TSGHubAnalogueModes AnalogueOutput
        {
            get { return (TSGHubAnalogueModes) _pData->analougeOutput; }
            set { _pData->analougeOutput = (short) value; }
        }

        public enum TSGHubAnalogueModes
        {
            [StringValue("Channel 1")] HubChannel1 = 1,
            [StringValue("Channel 2")] HubChannel2 = 2
        }

        private readonly GenericPiezo.CAnalogOutputSettingsItem* _pSettings;
        private GenericPiezo.CAnalogOutputSettingsItem.CAnalogOutputSettings* _pData;

        public System.Collections.Generic.Dictionary<string, string> PropertyList()
        {
            var retVal = new System.Collections.Generic.Dictionary<string, string>();
            var analogueOutput = (TSGHubAnalogueModes)_pData->analougeOutput;
            // The label comes from the StringValue attribute, so a stored 2 is listed as "Channel
            // 2".
            retVal.Add("Analogue Output",analogueOutput.GetStringValue());
            
            return retVal;
        }
    }
}
