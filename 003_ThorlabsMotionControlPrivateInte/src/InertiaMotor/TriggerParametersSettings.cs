/*
 * Keeps trigger pulse and move parameters for four channels, keyed by Channels, and moves them
 * between that dictionary and an XML section named "TrigParamsSettings". KIM_TrigParamsParameters
 * is a mutable class, so _data and _defaults each hold their own objects, and the constructors,
 * Copy and ResetSettings put in new copies rather than shared references; editing one channel's
 * data can then change neither the defaults nor another settings instance. Reading, writing,
 * logging and resetting walk Channel1 to Channel4 and build per-channel element or log names with
 * InertiaMotor.MakeChannelName. Compare tests whether every stored channel still equals its
 * default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using System.Diagnostics.CodeAnalysis;
using Channels = Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "<Pending>")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "<Pending>")]
    public class TriggerParametersSettings : StdDeviceSettings<Dictionary<Channels, TriggerParametersSettings.KIM_TrigParamsParameters>>
    {
        #region Constructor

        /// <summary>
        /// Builds four default entries, then makes the working data a separate copy of them.
        /// </summary>
        internal TriggerParametersSettings()
            : base(DeviceSettingsSectionIDs.InertialMotorTriggerParamsSettings, DeviceSettingsUseType.UseEitherSettings, "TrigParamsSettings",
                ReadWriteOptions.All)
        {
            // Each entry takes the values from the parameterless KIM_TrigParamsParameters
            // constructor.
            _defaults = new Dictionary<Channels, KIM_TrigParamsParameters>()
            {
                {Channels.Channel1, new KIM_TrigParamsParameters() },
                {Channels.Channel2, new KIM_TrigParamsParameters() },
                {Channels.Channel3, new KIM_TrigParamsParameters() },
                {Channels.Channel4, new KIM_TrigParamsParameters() }
            };
            // A new object per key is needed because ReadSettings assigns fields on data[ch] in
            // place; sharing the default objects would let a read or an edit overwrite the
            // defaults too.
            _data = _defaults.ToDictionary(item => item.Key, item => new KIM_TrigParamsParameters(item.Value));
        }

        /// <summary>
        /// Used by Clone: the defaults are rebuilt fresh, not taken from the source, and only the
        /// working data is copied.
        /// </summary>
        internal TriggerParametersSettings(TriggerParametersSettings source)
            : base(DeviceSettingsSectionIDs.InertialMotorTriggerParamsSettings, DeviceSettingsUseType.UseEitherSettings, "TrigParamsSettings",
                ReadWriteOptions.All)
        {
            _defaults = new Dictionary<Channels, KIM_TrigParamsParameters>()
            {
                {Channels.Channel1, new KIM_TrigParamsParameters() },
                {Channels.Channel2, new KIM_TrigParamsParameters() },
                {Channels.Channel3, new KIM_TrigParamsParameters() },
                {Channels.Channel4, new KIM_TrigParamsParameters() }
            };
            // Copies whatever keys the source holds, each value through the copy constructor, so
            // the clone and the source never share parameter objects.
            _data = source._data.ToDictionary(item => item.Key, item => new KIM_TrigParamsParameters(item.Value));
        }

        #endregion

        #region ISettingsData Members

        /// <summary>
        /// Copies the data from the source object.
        /// </summary>
        /// <param name="source">The source data must be of type TriggerParametersSettings.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A null source or one of another settings type leaves this instance unchanged.
            TriggerParametersSettings src = source as TriggerParametersSettings;
            if (src != null)
            {
                // The loop steps the enum value by one, so it visits exactly Channel1 to Channel4
                // only if those values are consecutive; a value in between that is not a key would
                // make the dictionary indexer throw KeyNotFoundException. The same loop appears in
                // LogSettings, ReadSettings, WriteSettings and ResetSettings.
                for (Channels ch = Channels.Channel1; ch <= Channels.Channel4; ch++)
                {
                    // Stores a new copy instead of src._data[ch] so that later edits through
                    // either instance stay separate; a channel missing from src throws
                    // KeyNotFoundException.
                    _data[ch] = new KIM_TrigParamsParameters(src._data[ch]);
                }
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Returns a cloned copy of the data.</returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new TriggerParametersSettings(this);
        }

        /// <summary>
        /// Returns the stored object itself, not a copy, so setting its fields changes these
        /// settings directly.
        /// </summary>
        public KIM_TrigParamsParameters GetData(Channels channel)
        {
            if (_data.ContainsKey(channel))
                return _data[channel];
            // An unknown channel is reported as IndexOutOfRangeException, not the
            // KeyNotFoundException the indexer would give.
            throw new IndexOutOfRangeException();
        }
        /// <summary>
        /// Logs the settings.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if true, only write the healthiness information if there is an
        ///             overload condition</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // There is no healthiness to report, this only applies to system level device settings.
            if (!overload)
            {
                // Logs every channel in turn through the per-channel overload below.
                for (Channels ch = Channels.Channel1; ch <= Channels.Channel4; ch++)
                {
                    LogSettings(logCollection, ch);
                }
            }
        }

        /// <summary>
        /// Writes ten entries for one channel under names built by MakeChannelName; a channel not
        /// present in _data throws KeyNotFoundException at the first lookup.
        /// </summary>
        public void LogSettings(Dictionary<string, object> logCollection, Channels channel)
        {
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "StartPositionForward"), _data[channel].StartPosFwd);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "IntervalForward"), _data[channel].IntervalFwd);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "NumberOfPulsesForward"), _data[channel].NumberOfPulsesFwd);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "StartPositionReverse"), _data[channel].StartPosRev);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "IntervalReverse"), _data[channel].IntervalRev);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "NumberOfPulsesReverse"), _data[channel].NumberOfPulsesRev);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "NumberOfCycles"), _data[channel].NumberOfCycles);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "PulseWidth"), _data[channel].PulseWidth);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "MoveAbsolutePosition"), _data[channel].MoveAbsolutePosition);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "MoveRelativeStep"), _data[channel].MoveRelativeStep);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Looks up the child element without asking for it to be created; if it is absent, the
        /// method returns false and data is left as it was. Otherwise each field is read per
        /// channel, with the matching default passed in as the fallback. Values are assigned into
        /// the existing objects in data, so data must already hold an entry for each of the four
        /// channels.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Dictionary<Channels, KIM_TrigParamsParameters> data, Dictionary<Channels, KIM_TrigParamsParameters> defaults, bool overrideSettings)
        {
            XmlElement tmpElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (tmpElement != null)
            {
                for (Channels ch = Channels.Channel1; ch <= Channels.Channel4; ch++)
                {
                    data[ch].StartPosFwd = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "StartPositionForward"), defaults[ch].StartPosFwd);
                    data[ch].IntervalFwd = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "IntervalForward"), defaults[ch].IntervalFwd);
                    data[ch].NumberOfPulsesFwd = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "NumberOfPulsesForward"), defaults[ch].NumberOfPulsesFwd);
                    data[ch].StartPosRev = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "StartPositionReverse"), defaults[ch].StartPosRev);
                    data[ch].IntervalRev = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "IntervalReverse"), _defaults[ch].IntervalRev);
                    data[ch].NumberOfPulsesRev = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "NumberOfPulsesReverse"), defaults[ch].NumberOfPulsesRev);
                    data[ch].PulseWidth = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "PulseWidth"), defaults[ch].PulseWidth);
                    data[ch].NumberOfCycles = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "NumberOfCycles"), defaults[ch].NumberOfCycles);
                    data[ch].MoveRelativeStep = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "MoveRelativeStep"), defaults[ch].MoveRelativeStep);
                    data[ch].MoveAbsolutePosition = ReadValue<int>(tmpElement, InertiaMotor.MakeChannelName(ch, "MoveAbsolutePosition"), defaults[ch].MoveAbsolutePosition);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The child element is requested with true as the third argument, and the body runs only
        /// if an element comes back. Element names must stay identical to the ones ReadSettings
        /// uses, or saved values will not be found again.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, Dictionary<Channels, KIM_TrigParamsParameters> data, Dictionary<Channels, KIM_TrigParamsParameters> defaults, bool overrideSettings)
        {
            XmlElement tmpElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (tmpElement != null)
            {
                for (Channels ch = Channels.Channel1; ch <= Channels.Channel4; ch++)
                {
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "StartPositionForward"), data[ch].StartPosFwd, defaults[ch].StartPosFwd, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "IntervalForward"), data[ch].IntervalFwd, defaults[ch].IntervalFwd, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "NumberOfPulsesForward"), data[ch].NumberOfPulsesFwd, defaults[ch].NumberOfPulsesFwd, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "StartPositionReverse"), data[ch].StartPosRev, defaults[ch].StartPosRev, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "IntervalReverse"), data[ch].IntervalRev, defaults[ch].IntervalRev, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "NumberOfPulsesReverse"), data[ch].NumberOfPulsesRev, defaults[ch].NumberOfPulsesRev, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "PulseWidth"), data[ch].PulseWidth, defaults[ch].PulseWidth, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "NumberOfCycles"), data[ch].NumberOfCycles, defaults[ch].NumberOfCycles, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "MoveRelativeStep"), data[ch].MoveRelativeStep, defaults[ch].MoveRelativeStep, 4);
                    WriteValue(tmpElement, InertiaMotor.MakeChannelName(ch, "MoveAbsolutePosition"), data[ch].MoveAbsolutePosition, defaults[ch].MoveAbsolutePosition, 4);
                }
            }
        }

        /// <summary>
        /// Puts a fresh copy of each default in place rather than the default object itself, so
        /// later edits cannot reach _defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            for (Channels ch = Channels.Channel1; ch <= Channels.Channel4; ch++)
            {
                _data[ch] = new KIM_TrigParamsParameters(_defaults[ch]);
            }
        }

        protected internal override bool Compare(Dictionary<Channels, KIM_TrigParamsParameters> data, Dictionary<Channels, KIM_TrigParamsParameters> defaults)
        {
            // The cast is required because Equals is implemented explicitly; calling Equals
            // without it would use Object.Equals, which compares references and is false for the
            // separate copies this class keeps. Only keys in data are checked, so an empty
            // dictionary gives true, and a key missing from defaults throws KeyNotFoundException.
            return data.All(item => ((IEquatable<KIM_TrigParamsParameters>)item.Value).Equals(defaults[item.Key]));
        }
        #endregion

        #region KIM_TrigParamsParameters

       /// <summary>
       /// Structure to handle settings for Inertia Motors Trigger
       /// </summary>

        public class KIM_TrigParamsParameters : IEquatable<KIM_TrigParamsParameters>
        {
            #region Fields
            /// <summary>
            /// The start position of the forward move
            /// </summary>
            public int StartPosFwd;
            /// <summary>
            /// The interval of the forward pulses
            /// </summary>
            public int IntervalFwd;

            /// <summary>
            /// The number of pulses in the forward direction
            /// </summary>
            public int NumberOfPulsesFwd;
            /// <summary>
            /// The start position of the reverse pulses
            /// </summary>
            public int StartPosRev;
            /// <summary>
            /// The interval of the reverse pulses
            /// </summary>
            public int IntervalRev;

            /// <summary>
            /// The number of pulses in the reverse direction
            /// </summary>
            public int NumberOfPulsesRev;
            /// <summary>
            /// Tthe width of the pulses
            /// </summary>
            public int PulseWidth;
            /// <summary>
            /// The number of cycles
            /// </summary>
            public int NumberOfCycles;
            /// <summary>
            /// The move relative step
            /// </summary>
            public int MoveRelativeStep;

            /// <summary>
            /// The move absolute position
            /// </summary>
            public int MoveAbsolutePosition;
            #endregion
            /// <summary>
            /// Initializes a new instance of the <see cref="KIM_TrigParamsParameters" /> class.
            /// </summary>
            public KIM_TrigParamsParameters()
            {
                // Defaults: intervals of 1000, pulse width 100, one cycle, absolute move position
                // 1000; pulse counts, start positions and relative step are zero.
                StartPosFwd = 0;
                IntervalFwd = 1000;
                NumberOfPulsesFwd = 0;
                StartPosRev = 0;
                IntervalRev = 1000;
                NumberOfPulsesRev = 0;
                PulseWidth = 100;
                NumberOfCycles = 1;
                MoveRelativeStep = 0;
                MoveAbsolutePosition = 1000;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KIM_TrigParamsParameters" /> class.
            /// </summary>
            /// <param name="source">The source.</param>
            public KIM_TrigParamsParameters(KIM_TrigParamsParameters source)
            {
                // Copies every field one by one; a field added to the class must also be added
                // here, in Equals, in ReadSettings, WriteSettings and LogSettings. A null source
                // throws NullReferenceException.
                StartPosFwd = source.StartPosFwd;
                IntervalFwd = source.IntervalFwd;
                NumberOfPulsesFwd = source.NumberOfPulsesFwd;
                StartPosRev = source.StartPosRev;
                IntervalRev = source.IntervalRev;
                NumberOfPulsesRev = source.NumberOfPulsesRev;
                PulseWidth = source.PulseWidth;
                NumberOfCycles = source.NumberOfCycles;
                MoveRelativeStep = source.MoveRelativeStep;
                MoveAbsolutePosition = source.MoveAbsolutePosition;
            }

            /// <summary>
            /// Determines whether the specified <see cref="TriggerParametersSettings.KIM_TrigParamsParameters" /> is equal to this instance.
            /// </summary>
            /// <param name="other">The other KIM_TrigParams_Parameters to compare to.</param>
            /// <returns><c>true</c> if the specified <see cref="TriggerParametersSettings.KIM_TrigParamsParameters" /> is equal to
            /// this instance; otherwise, <c>false</c>.</returns>
            bool IEquatable<KIM_TrigParamsParameters>.Equals(KIM_TrigParamsParameters other)
            {
                // A null argument compares unequal rather than throwing.
                if (other == null)
                    return false;
                // Two instances are equal only when all ten fields match; no GetHashCode or
                // Object.Equals override is shown, so hashing and default equality still go by
                // reference.
                return (other.StartPosFwd == StartPosFwd
                   && other.IntervalFwd == IntervalFwd
                   && other.NumberOfPulsesFwd == NumberOfPulsesFwd
                   && other.StartPosRev == StartPosRev
                   && other.IntervalRev == IntervalRev
                   && other.NumberOfPulsesRev == NumberOfPulsesRev
                   && other.PulseWidth == PulseWidth
                   && other.NumberOfCycles == NumberOfCycles
                   && other.MoveRelativeStep == MoveRelativeStep
                   && other.MoveAbsolutePosition == MoveAbsolutePosition);
            }
        }
        #endregion
    }
}
