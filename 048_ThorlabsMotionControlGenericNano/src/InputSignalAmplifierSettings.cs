/*
 * Wraps a native input signal amplifier settings item. LowPassFilter exposes its frequency field
 * as a LowPassFilters.LowPassFrequency by casting to and from UInt16. It reads and writes the
 * block that the constructor cached, with no range check.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    using Thorlabs.MotionControl.GenericNanoTrak;
	
	public partial class InputSignalAmplifierSettings
	{
		unsafe CInputSignalAmplifierSettingsItem* _pSettings = null;
		unsafe CInputSignalAmplifierSettingsItem.CInputSignalAmplifierSettings* _pData = null;

		/// <summary>
		/// Parameterised constructor for InputAmplifier.
		/// </summary>
		public unsafe InputSignalAmplifierSettings(CInputSignalAmplifierSettingsItem* pSettings)
		{
			_pSettings = pSettings;
			// Cached once, and LowPassFilter always uses this block.
			_pData = pSettings->Settings();
		}

		/// <summary>
		/// The low pass frequency of the Input Amplifier.
		/// </summary>
		public unsafe LowPassFilters.LowPassFrequency LowPassFilter
		{
			get
			{
				return (LowPassFilters.LowPassFrequency)(_pData->frequency);
			}

			set
			{
				_pData->frequency = (UInt16)value;
			}
		}
	};
}
