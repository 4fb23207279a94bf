/*
 * Wraps a native GUI settings item. The constructor caches the item pointer and the settings block
 * it returns. DisplayLabels reads and writes the labels flag directly in that block, with no local
 * copy. GetDisplayUnits turns a display-unit choice into a short or long unit label.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    using Thorlabs.MotionControl.GenericNanoTrak;

    public partial class GUISettings
    {
        #region Enumerations
        public enum DisplayUnits
        {
            [StringValue("NT Units")]
            NTUnits = 1,
            [StringValue("Microns")]
            Microns = 2,
            [StringValue("Volts")]
            Volt = 3,
        };
        #endregion

        unsafe CGUISettingsItem* _pSettings = null;
        unsafe CGUISettingsItem.CGUISettings* _pData = null;

        /// <summary>
        /// Parameterised constructor for GUISettings.
        /// </summary>
        public unsafe GUISettings(CGUISettingsItem* pSettings)
        {
            _pSettings = pSettings;
            // _pData is fetched once here, and DisplayLabels always works on this cached block.
            _pData = pSettings->Settings();
        }

        public static string GetDisplayUnits(DisplayUnits displayUnits, bool longUnits)
        {
            // Every value other than NTUnits and Volt, including undefined ones, yields "µm".
            if (displayUnits == DisplayUnits.Volt) return "V";
            // For NTUnits, longUnits chooses "NT Units" over "NTUs". Microns gives "µm" whatever
            // longUnits is.
            return displayUnits == DisplayUnits.NTUnits ? (longUnits ? "NT Units" : "NTUs") : "µm";
        } 


        public unsafe bool DisplayLabels
        {
            get
            {
                return _pData->labels;
            }

            set
            {
                _pData->labels = value;
            }
        }
    }
}
