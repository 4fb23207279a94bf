using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// Hub Input Source Settings
    /// </summary>
    public partial class HubInputSourceSettings
    {
        /// <summary>
        /// Hub Analogue Modes
        /// </summary>
        public enum HubAnalogueModes
        {
            /// <summary>
            /// Analogue ch1
            /// </summary>
            [StringValue("Analogue Channel 1")]
            AnalogueCh1 = 1,

            /// <summary>
            /// Analogue ch2
            /// </summary>
            [StringValue("Analogue Channel 2")]
            AnalogueCh2 = 2,

            /// <summary>
            /// External signal SMA
            /// </summary>
            [StringValue("External SMA signal")]
            ExtSignalSMA = 3,
        }

        /// <summary>
        /// Pointer reference to the input sources
        /// </summary>
        private unsafe CHubInputSourceSettingsItem* _pSettings;
        /// <summary>
        /// Points into native memory owned elsewhere; this class never frees it and must not
        /// outlive the item.
        /// </summary>
        private unsafe CHubInputSourceSettingsItem.CHubInputSourceSettings* _pData;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubInputSourceSettings"/> class.
        /// </summary>
        /// <param name="pSettings">The pSettings.</param>
        public unsafe HubInputSourceSettings(CHubInputSourceSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            _pData = (CHubInputSourceSettingsItem.CHubInputSourceSettings*) _pSettings->pData;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="HubInputSourceSettings"/> class.
        /// </summary>
        /// <param name="pSettings">The pSettings.</param>
        public unsafe HubInputSourceSettings(IntPtr pSettings)
        {
            void* pVoid = pSettings.ToPointer();
            _pSettings = (CHubInputSourceSettingsItem*)pVoid;
            // Same as the typed constructor but from an IntPtr, so a zero pointer fails on the
            // pData dereference here.
            _pData = (CHubInputSourceSettingsItem.CHubInputSourceSettings*)(((CHubInputSourceSettingsItem*)pVoid)->pData);
        }

        /// <summary>
        /// The cast does not validate: a stored value outside 1 to 3, including 0, yields an
        /// undefined HubAnalogueModes member.
        /// </summary>
        public unsafe HubAnalogueModes HubMode
        {    get { return (HubAnalogueModes)_pData->hubInputModes; }
            // Narrowed to short before storing in the native field.
            set { _pData->hubInputModes = (short)value; }
        }

        /// <summary>
        /// Builds a Dictionary of all properties in a strong type sense.
        /// </summary>
        /// <returns></returns>
        public unsafe Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // An unnamed stored value still reaches GetStringValue here, so the display text
            // depends on how that helper handles undefined members.
            HubAnalogueModes m = (HubAnalogueModes)_pData->hubInputModes;
            d.Add("Hub Input Mode", EnumAttribute.GetStringValue(m));
            return d;
        }
    }
}
