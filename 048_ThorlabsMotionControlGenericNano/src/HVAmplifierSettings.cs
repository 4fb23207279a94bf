/*
 * Gives enum-typed access to the current limits of two channels in a native HV amplifier settings
 * item. Both constructors cache pointers to two settings blocks, fetched from the item with
 * indices 0 and 1. CurrentLimit1 and CurrentLimit2 read and write the currentLimit field of the
 * first and second block. The values are not held locally.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    using Thorlabs.MotionControl.GenericNanoTrak;

    public partial class HVAmplifierSettings
    {
        unsafe CHVAmplifierSettingsItem* _pSettings = null;
        unsafe CHVAmplifierSettingsItem.CHVAmplifierSettings* _pData1 = null;
        unsafe CHVAmplifierSettingsItem.CHVAmplifierSettings* _pData2 = null;

        /// <summary>
        /// Parameterised constructor for HVAmplifierSettings.
        /// </summary>
        public unsafe HVAmplifierSettings(CHVAmplifierSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            // Index 0 backs CurrentLimit1 and index 1 backs CurrentLimit2.
            _pData1 = pSettings->Settings(0);
            _pData2 = pSettings->Settings(1);
        }

        /// <summary>
        /// Parameterised constructor for HVAmplifierSettings.
        /// </summary>
        public unsafe HVAmplifierSettings(IntPtr pSettings)
        {
            void* pSettings2 = pSettings.ToPointer();
            _pSettings = (CHVAmplifierSettingsItem*)pSettings2;
            _pData1 = ((CHVAmplifierSettingsItem*)(pSettings2))->Settings(0);
            // Fetched through the _pSettings pointer assigned two lines above, which points at the
            // same item as the cast used for _pData1.
            _pData2 = _pSettings->Settings(1);
        }

        /// <summary>
        /// Current Limit 1
        /// </summary>
        public unsafe HVAmplifier.CurrentLimits CurrentLimit1
        {
            get 
            {
                // The raw UInt16 is cast with no range check, so a stored 7 comes back as an
                // unnamed CurrentLimits value.
                return (HVAmplifier.CurrentLimits)(_pData1->currentLimit);
            }

            set 
            {
                // Stores the enum number, for example 1 for CurrentLimit_250mA.
                _pData1->currentLimit = (UInt16)value;
            }
        }

        /// <summary>
        /// Current Limit 2
        /// </summary>
        public unsafe HVAmplifier.CurrentLimits CurrentLimit2
        {
            get 
            {
                return (HVAmplifier.CurrentLimits)(_pData2->currentLimit);
            }

            set 
            {
                _pData2->currentLimit = (UInt16)value;
            }
        }
    };
}
