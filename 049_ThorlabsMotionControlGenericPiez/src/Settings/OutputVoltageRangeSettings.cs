/*
 * Gives the native maximum output voltage as a decimal property that reads and writes straight
 * through a data pointer taken at construction, and lists it under one display key.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// Wraps the native maximum output voltage setting.
    /// </summary>
    public unsafe partial class OutputVoltageRangeSettings
    {
        /// <summary>
        /// Native memory held by the settings item, which must outlive this wrapper.
        /// </summary>
        private readonly GenericPiezo.COutputVoltageRangeSettingsItem.COutputVoltageRangeSettings* _pData;

        public OutputVoltageRangeSettings(GenericPiezo.COutputVoltageRangeSettingsItem* pSettings)
        {
            _pData = pSettings->pData;
        }

        public decimal MaxOutputVoltage
        {
            get { return _pData->maxOutputVoltage; }
            set { _pData->maxOutputVoltage = value; }
        }

        public Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // The dictionary always holds exactly this one entry.
            d.Add("Max Output Voltage", _pData->maxOutputVoltage.ToString());
            return d;
        }
    }
}
