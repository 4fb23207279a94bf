using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericNanoTrak;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    public class DisplayIntensitySettings
    {
        /// <summary>
        /// Both pointers refer into native memory this class does not allocate or free, so the
        /// native item must outlive this wrapper.
        /// </summary>
        unsafe CDisplaySettingsItem* _pSettings = null;
        unsafe CDisplaySettingsItem.CDisplaySettings* _pData = null;

        /// <summary>
        /// Parameterised constructor for Managed Class DisplayIntensitySettings.
        /// </summary>
        public unsafe DisplayIntensitySettings(CDisplaySettingsItem* pSettings)
        {
            _pSettings = pSettings;
            // The settings block is taken once here, so the getters and setters read and write the
            // native data in place and a change is seen by whoever else holds the item.
            _pData = pSettings->Settings();
        }

        /// <summary>
        /// Parameterised constructor for Managed Class DisplayIntensitySettings.
        /// </summary>
        public unsafe DisplayIntensitySettings(IntPtr pSettings)
        {
            // The IntPtr must point at a CDisplaySettingsItem; no type check is possible, so any
            // other pointer gives wrong reads and writes.
            void* pSettings2 = pSettings.ToPointer();
            _pSettings = (CDisplaySettingsItem*)pSettings2;
            _pData = ((CDisplaySettingsItem*)(pSettings2))->Settings();
        }

        /// <summary>
        /// 0 - 100%
        /// </summary>
        public unsafe int DisplayIntensity
        {
            get
            {
                return (_pData->brightness);
            }

            set
            {
                // The value is narrowed to short without range checking, so 70000 wraps instead of
                // clamping to 0-100.
                _pData->brightness = (short)value;
            }
        }

        /// <summary>
        /// Produce a Dictionary of the announceable, read only properties that may be of interest.
        /// </summary>
        /// <returns>A Dictionary comprising of a string name for the setting and the string value of the property type.</returns>
        public unsafe Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> _propertyDictionary = new Dictionary<string, string>();
            int localInt;
            // The dictionary is rebuilt on each call and is a snapshot, so later changes to
            // brightness do not update it.
            localInt = _pData->brightness;
            _propertyDictionary.Add("Display Intensity", localInt.ToString());
            return _propertyDictionary;
        }
    }
}
