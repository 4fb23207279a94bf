/*
 * Wraps a native IO settings item and gives enum-typed access to two of its fields. Each
 * constructor caches the item pointer and two sub-blocks the item returns: the IO settings block
 * and the unit settings block. InputSource reads and writes signalInput in the first block.
 * PowerInputUnit reads and writes powerInputUnit in the second. Both casts between the enums and
 * UInt16 have no range check.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
using Thorlabs.MotionControl.GenericNanoTrak;
	
	public partial class IOSettingsSettings
	{
		unsafe CIOSettingsItem* _pSettings = null;
		unsafe CIOSettingsItem.CIOSettings* _pData = null;
		/// <summary>
		/// A separate unit block, so PowerInputUnit never touches _pData.
		/// </summary>
		unsafe CIOSettingsItem.CUnitSettings *_pUnit = null;

        #region Enumerations
        /// <summary>
        /// Per its labels, 1 selects the PIN (TIA) input and 2 to 5 select BNC inputs at 1, 2, 5
        /// and 10 volts.
        /// </summary>
        public enum FeedbackSources
        {
            [StringValue("Undefined")]
            Undefined = 0,
            [StringValue("PIN (TIA)")]
            TIA = 1,
            [StringValue("1v BNC")]
            BNC_1V = 2,
            [StringValue("2v BNC")]
            BNC_2V = 3,
            [StringValue("5v BNC")]
            BNC_5V = 4,
            [StringValue("10v BNC")]
            BNC_10V = 5,
        };

        public enum PowerInputUnits
        {
            [StringValue("Amps")]
            Amps = 0,
            [StringValue("Watts")]
            Watts = 1,
            [StringValue("dB")]
            Db = 2,
        };

        public enum SMAUnits
        {
            [StringValue("Voltage")]
            Voltage = 0,
            [StringValue("% Full Range")]
            FullRange = 1,
            [StringValue("User Defined")]
            UserDefined = 2,
        };
        #endregion

        /// <summary>
        /// Parameterised constructor for IOSettingsSettings.
        /// </summary>
        public unsafe IOSettingsSettings(CIOSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            _pData = pSettings->Settings();
            _pUnit = pSettings->UnitSettings();
        }

        /// <summary>
        /// Parameterised constructor for IOSettingsSettings.
        /// </summary>
        public unsafe IOSettingsSettings(IntPtr pSettings)
        {
            void* pSettings2 = pSettings.ToPointer();
            _pSettings = (CIOSettingsItem*)pSettings2;
            _pData = ((CIOSettingsItem*)(pSettings2))->Settings();
            _pUnit = _pSettings->UnitSettings();
        }

        public unsafe FeedbackSources InputSource
        {
            get
            {
                // A stored 3 reads as BNC_2V. A number outside 0–5 comes back as an unnamed
                // FeedbackSources value.
                return (FeedbackSources)(_pData->signalInput);
            }

            set
            {
                // Writes the enum number, for example 5 for BNC_10V and 0 for Undefined.
                _pData->signalInput = (UInt16)value;
            }
        }

        public unsafe PowerInputUnits PowerInputUnit
        {
            get
            {
                // Read from the unit block, so 2 comes back as Db.
                return (PowerInputUnits)(_pUnit->powerInputUnit);
            }

            set
            {
                _pUnit->powerInputUnit = (UInt16)value;
            }
        }  

    };
}
