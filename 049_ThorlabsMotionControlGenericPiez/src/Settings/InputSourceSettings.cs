using System.Collections.Generic;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// InputSourceSettings class
    /// </summary>
    public partial class InputSourceSettings
    {
        /// <summary>
        /// Piezo Input sources
        /// </summary>
        public enum PiezoInputSourceFlags
        {
            /// <summary>
            /// Software only
            /// </summary>
            [StringValue("Software only")]
            SoftwareOnly = 0,

            /// <summary>
            /// External software
            /// </summary>
            [StringValue("Software + External signal")]
            ExternalSignal = 1,

            /// <summary>
            /// Potentiometer
            /// </summary>
            [StringValue("Software + Potentiometer")]
            Potentiometer = 2
        }

        // dependents
        private unsafe CInputSourceSettingsItem* _pSettings;
        /// <summary>
        /// Owned by the native side; this wrapper only views it through the item's pData.
        /// </summary>
        private unsafe CInputSourceSettingsItem.CInputSourceSettings* _pData;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourceSettings"/> class.
        /// </summary>
        /// <param name="pSettings">The pSettings.</param>
        public unsafe InputSourceSettings(CInputSourceSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            _pData = (CInputSourceSettingsItem.CInputSourceSettings*) _pSettings->pData;
        }

        /// <summary>
        /// The getter casts the raw short without a range check, so values other than 0 to 2 come
        /// back as unnamed members.
        /// </summary>
        public unsafe PiezoInputSourceFlags InputSource
        {
            get { return (PiezoInputSourceFlags)_pData->source; }
            set { _pData->source = (short) value; }
        }

        /// <summary>
        /// Builds a Dictionary of all properties in a strong type sense.
        /// </summary>
        /// <returns></returns>
        public unsafe Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // Read fresh from native memory on each call, so the list reflects the current stored
            // source.
            PiezoInputSourceFlags m = (PiezoInputSourceFlags) _pData->source;
            d.Add("Input Source", EnumAttribute.GetStringValue(m));
            return d;
        }
    }
}
