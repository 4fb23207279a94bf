/*
 * Exposes the NanoTrak's settings block as typed properties that read and write native memory in
 * place. The device-settings class looks the block up through NativeNanoTrak.Settings on every
 * access and hands each section class a pointer to its own part of the block. A section object
 * therefore holds no copy, and every getter or setter goes straight to the native fields. The
 * sections cast the block's 16-bit fields to and from managed enums, and each one reports through
 * IsActiveSettings whether it applies under a given load option. Three of them also list a few
 * values by label through PropertyList.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrak;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    public abstract partial class NanoTrakDeviceSettings
    {
        /// <summary>
        /// Reads the native handle as a 64-bit value and asks NativeNanoTrak.Settings for the
        /// block. Because this runs on every property access, a section always points at whatever
        /// block that call returns at the time it is built.
        /// </summary>
        private unsafe CNanoTrakSettings* Block()
        {
            return NativeNanoTrak.Settings(*(long*)NativePtr());
        }

        /// <summary>
        /// Backing store for InternalVersion. It lives in this managed object and not in the native
        /// block, so a newly built wrapper starts at zero.
        /// </summary>
        private int _internalVersion;

        /// <summary>The device's own settings block: neither a user-made nor an uploaded profile but the default; its edit count is kept here.</summary>
        public override bool IsCustomSettings
        {
            get { return false; }
        }

        public override bool IsUploadedSettings
        {
            get { return false; }
        }

        public override bool IsDefaultSettings
        {
            get { return true; }
        }

        public override int InternalVersion
        {
            get { return _internalVersion; }
            set { _internalVersion = value; }
        }

        /// <summary>
        /// Each read builds a new wrapper over the GUI part of the block. Every wrapper shares the
        /// same native memory, so a change made through one is seen through all of them.
        /// </summary>
        public virtual unsafe GUISettings GUI
        {
            get { return new GUISettings(&Block()->GUI); }
        }

        public virtual unsafe InputSignalAmplifierSettings InputAmplifier
        {
            get { return new InputSignalAmplifierSettings(&Block()->InputAmplifier); }
        }

        public virtual unsafe TrackingSettings Tracking
        {
            get { return new TrackingSettings(&Block()->Tracking); }
        }
    }

    public partial class GUISettings
    {
        public unsafe double RelativeCircleHorizontalIncrements
        {
            get { return _pData->horzIncrements; }
            set { _pData->horzIncrements = value; }
        }

        public unsafe double RelativeCircleVerticalIncrements
        {
            get { return _pData->vertIncrements; }
            set { _pData->vertIncrements = value; }
        }

        public unsafe double RelativeCircleCalibration
        {
            get { return _pData->calibration; }
            set { _pData->calibration = value; }
        }

        /// <summary>
        /// The short field is cast to DisplayUnits without a range check. A stored number that no
        /// member names comes back as an undefined enum value, and RelativeCircleCalibrationByMode
        /// then falls to its default factor of 1.
        /// </summary>
        public unsafe DisplayUnits RelativeCircleDisplayUnits
        {
            get { return (DisplayUnits)_pData->displayUnits; }
            set { _pData->displayUnits = (short)value; }
        }

        /// <summary>The name of the units the relative circle is shown in.</summary>
        public string GetDisplayUnits(bool longUnits)
        {
            return GetDisplayUnits(RelativeCircleDisplayUnits, longUnits);
        }

        /// <summary>The factor from NanoTrak units to the display units: 10 for volts, the calibration for microns, else 1.</summary>
        public double RelativeCircleCalibrationByMode
        {
            get
            {
                // For example, Microns with a calibration of 0.5 gives 0.5, while Volt gives 10
                // whatever the calibration holds.
                switch (RelativeCircleDisplayUnits)
                {
                    case DisplayUnits.Volt:
                        return 10.0;
                    case DisplayUnits.Microns:
                        return RelativeCircleCalibration;
                    default:
                        return 1.0;
                }
            }
        }

        /// <summary>The display section is only ever taken from the file, so it is always active.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return true;
        }

        public unsafe Dictionary<string, string> PropertyList()
        {
            // The list has a single entry. Dictionary.Add would throw on a duplicate key, but each
            // key here is added only once.
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("Display Labels", _pData->labels.ToString());
            return d;
        }
    }

    public partial class InputSignalAmplifierSettings
    {
        /// <summary>
        /// The short field is cast straight to TIAOddOrEven, whose members are numbered 1 to 3. Any
        /// other stored number reads back as an undefined value.
        /// </summary>
        public unsafe TIAOddOrEven ChangeRangeMode
        {
            get { return (TIAOddOrEven)_pData->changeRangeMode; }
            set { _pData->changeRangeMode = (short)value; }
        }

        public unsafe int SettleSamples
        {
            get { return _pData->settleSamples; }
            set { _pData->settleSamples = value; }
        }

        public unsafe double LowerRangeChangeLimit
        {
            get { return _pData->lowerRangeChangeLimit; }
            set { _pData->lowerRangeChangeLimit = value; }
        }

        public unsafe double UpperRangeChangeLimit
        {
            get { return _pData->upperRangeChangeLimit; }
            set { _pData->upperRangeChangeLimit = value; }
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }

        public unsafe Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // The filter is shown by the text of its StringValue attribute rather than by its enum
            // name.
            d.Add("Low Pass Filter", Tools.Common.EnumAttribute.GetStringValue(LowPassFilter));
            return d;
        }
    }

    public partial class TrackingSettings
    {
        public unsafe double CircleOscFrequency
        {
            get { return _pCircleData->circleOscFrequency; }
            set { _pCircleData->circleOscFrequency = value; }
        }

        public unsafe CircleParameters.CircleDiameterModes DiameterMode
        {
            get { return (CircleParameters.CircleDiameterModes)_pCircleData->diameterMode; }
            set { _pCircleData->diameterMode = (short)value; }
        }

        public unsafe double HorizontalPhaseCompensation
        {
            get { return _pMiscData->horzPhaseCompensation; }
            set { _pMiscData->horzPhaseCompensation = value; }
        }

        public unsafe double VerticalPhaseCompensation
        {
            get { return _pMiscData->vertPhaseCompensation; }
            set { _pMiscData->vertPhaseCompensation = value; }
        }

        public unsafe double TrackThreshold
        {
            get { return _pMiscData->trackThreshold; }
            set { _pMiscData->trackThreshold = value; }
        }

        /// <summary>
        /// The circle diameter of each TIA range set, held in the range's slot ((int)range - 1) with
        /// one bit a range marking the slots set, and the table's first range.
        /// </summary>
        public unsafe CircleDiameterLUT LUTDiameters
        {
            get
            {
                var table = new Dictionary<TIARangeParameters.TIARange, double>();
                // Ranges 1 to 16 are tested. Range r is present when bit r (1 << r) is set, and
                // its diameter sits in slot r - 1. For example, lutRanges = 0x60 sets bits 5 and
                // 6, which gives ranges 5 and 6 with their diameters in slots 4 and 5; bit 0 is
                // never read.
                for (int range = 1; range <= 16; range++)
                {
                    if ((_pMiscData->lutRanges & (1 << range)) != 0)
                    {
                        table.Add((TIARangeParameters.TIARange)range, _pMiscData->lutDiameters[range - 1]);
                    }
                }
                // The first range is taken as stored, whether or not its bit is set in the mask.
                return new CircleDiameterLUT(table, (TIARangeParameters.TIARange)_pMiscData->lutFirstRange);
            }
            set
            {
                // Clearing the mask first drops every range that is not in the new table. The old
                // diameters stay in their slots but are no longer marked, so the getter skips
                // them.
                _pMiscData->lutRanges = 0;
                foreach (KeyValuePair<TIARangeParameters.TIARange, double> item in value.LookUpTable())
                {
                    // Uses the same bit and slot layout as the getter, so a table that is read and
                    // written back keeps the same ranges and diameters.
                    _pMiscData->lutRanges |= 1 << (int)item.Key;
                    _pMiscData->lutDiameters[(int)item.Key - 1] = item.Value;
                }
                _pMiscData->lutFirstRange = (short)value.FirstElement();
            }
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }

        public Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // Both values are formatted by ToString with the current culture.
            d.Add("User Diameter", UserDiameter.ToString());
            d.Add("Loop Gain", LoopGain.ToString());
            return d;
        }
    }

    public partial class IOSettingsSettings
    {
        public unsafe double OutputCalibration
        {
            get { return _pData->outputCalibration; }
            set { _pData->outputCalibration = value; }
        }

        public unsafe double VoltageCalibration
        {
            get { return _pData->voltageCalibration; }
            set { _pData->voltageCalibration = value; }
        }

        /// <summary>
        /// The enum is kept in a 16-bit unsigned field and is cast back on read without a range
        /// check, as are the other enum properties of this section.
        /// </summary>
        public unsafe IOSettings.VoltageRanges OutputRange
        {
            get { return (IOSettings.VoltageRanges)_pData->outputRange; }
            set { _pData->outputRange = (ushort)value; }
        }

        public unsafe IOSettings.OutputRoutings OutputRouting
        {
            get { return (IOSettings.OutputRoutings)_pData->outputRouting; }
            set { _pData->outputRouting = (ushort)value; }
        }

        public unsafe SMAUnits SMAUnit
        {
            get { return (SMAUnits)_pData->smaUnit; }
            set { _pData->smaUnit = (ushort)value; }
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class HVAmplifierSettings
    {
        /// <summary>
        /// Channel 1's settings come from _pData1 and channel 2's from _pData2. The six properties
        /// are the same three fields read from two separate blocks.
        /// </summary>
        public unsafe HVAmplifier.OutputLowPassFilters LowPassFilter1
        {
            get { return (HVAmplifier.OutputLowPassFilters)_pData1->lowPassFilter; }
            set { _pData1->lowPassFilter = (ushort)value; }
        }

        public unsafe HVAmplifier.FeedbackSignalSelections FeedbackSignal1
        {
            get { return (HVAmplifier.FeedbackSignalSelections)_pData1->feedbackSignal; }
            set { _pData1->feedbackSignal = (ushort)value; }
        }

        public unsafe HVAmplifier.BNCTriggerModes TriggerMode1
        {
            get { return (HVAmplifier.BNCTriggerModes)_pData1->triggerMode; }
            set { _pData1->triggerMode = (ushort)value; }
        }

        public unsafe HVAmplifier.OutputLowPassFilters LowPassFilter2
        {
            get { return (HVAmplifier.OutputLowPassFilters)_pData2->lowPassFilter; }
            set { _pData2->lowPassFilter = (ushort)value; }
        }

        public unsafe HVAmplifier.FeedbackSignalSelections FeedbackSignal2
        {
            get { return (HVAmplifier.FeedbackSignalSelections)_pData2->feedbackSignal; }
            set { _pData2->feedbackSignal = (ushort)value; }
        }

        public unsafe HVAmplifier.BNCTriggerModes TriggerMode2
        {
            get { return (HVAmplifier.BNCTriggerModes)_pData2->triggerMode; }
            set { _pData2->triggerMode = (ushort)value; }
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class ControlModeSettings
    {
        public unsafe NanoTrakControlModeTypes ControlMode
        {
            get { return (NanoTrakControlModeTypes)_pData->controlMode; }
            set { _pData->controlMode = (short)value; }
        }

        public unsafe bool Chan2Enable
        {
            get { return _pData->chan2Enable; }
            set { _pData->chan2Enable = value; }
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }
}
