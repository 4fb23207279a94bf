/*
 * Exposes three jog step sizes of a native control settings block as decimal properties whose
 * getters and setters act directly on the native fields. It also flattens them into a name-to-text
 * dictionary for display. The constructor takes the block's data pointer once, so every later read
 * and write goes to that same native memory.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// Wraps the native jog step sizes of the voltage, percentage and position control modes; reads
    /// and writes go straight to the native data.
    /// </summary>
    public unsafe partial class ControlSettings
    {
        public enum PiezoJogDirection
        {
            Forward = 1,
            Backward = 2,
        }

        public class JogStepStruct
        {
            public decimal VoltageStepSize;
            public decimal PercentageStepSize;
            public decimal PositionStepSize;
        }

        /// <summary>
        /// Points into native memory held by the settings item, so that item must stay allocated
        /// for as long as this wrapper is used.
        /// </summary>
        private readonly GenericPiezo.CControlSettingsItem.CControlSettings* _pData;

        public ControlSettings(GenericPiezo.CControlSettingsItem* pSettings)
        {
            _pData = pSettings->pData;
        }

        public decimal VoltageStepSize
        {
            get { return _pData->voltageStepSize; }
            set { _pData->voltageStepSize = value; }
        }

        public decimal PercentageStepSize
        {
            get { return _pData->percentageStepSize; }
            set { _pData->percentageStepSize = value; }
        }

        public decimal PositionStepSize
        {
            get { return _pData->positionStepSize; }
            set { _pData->positionStepSize = value; }
        }

        public Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // decimal.ToString() uses the current culture, so 0.5 may show as "0,5" on some
            // systems.
            d.Add("Voltage Step Size", _pData->voltageStepSize.ToString());
            d.Add("Percentage Step Size", _pData->percentageStepSize.ToString());
            d.Add("Position Step Size", _pData->positionStepSize.ToString());
            return d;
        }
    }
}
