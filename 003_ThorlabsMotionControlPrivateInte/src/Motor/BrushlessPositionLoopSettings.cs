/*
 * Keeps one section of position-loop values (gains, limits, feed-forward terms and an Index) in a
 * BrushlessPositionLoopSettingsData object, with a separate defaults object. The constructors,
 * Copy and ResetSettings give _data a Clone, so _data is never assigned another section's object
 * or the defaults object itself. Reading and writing each happen in two steps. ReadSettings and
 * WriteSettings find the child element named by Name, then hand it to the public
 * ReadSettingsFromParentElement or WriteSettingsToParentElement, which work on any element the
 * caller already has. ElementName exposes Name for such callers. LogSettings records all ten
 * values.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Defines the type of the Brushless Motor Control Algorithm ("BNC33","BPC33","BSC030-C","BSC030-DC").
    /// </summary>
    public class BrushlessPositionLoopSettings : StdDeviceSettings<BrushlessPositionLoopSettingsData>, IArraySettingsItem<BrushlessPositionLoopSettingsData>
    {

        /// <summary>
        /// Defaults come from the data type's own GetDefaultValues member, called on a new
        /// instance, not from the static method of the same name below. _data takes a Clone, so the
        /// two fields are not assigned the same object.
        /// </summary>
        public BrushlessPositionLoopSettings() :
            base(DeviceSettingsSectionIDs.BrushlessPositionLoopSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessPositionLoop",
            ReadWriteOptions.MainSettingsOnly)
        {
            _defaults = new BrushlessPositionLoopSettingsData().GetDefaultValues();
            _data = _defaults.Clone();
        }

        /// <summary>
        /// The defaults are built fresh, just as in the parameterless constructor. Only the current
        /// values come from source, and they are cloned rather than shared with it.
        /// </summary>
        public BrushlessPositionLoopSettings(BrushlessPositionLoopSettings source) :
            base(DeviceSettingsSectionIDs.BrushlessPositionLoopSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessPositionLoop",
                ReadWriteOptions.MainSettingsOnly)
        {
            _defaults = new BrushlessPositionLoopSettingsData().GetDefaultValues();
            _data = source._data.Clone();
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is BrushlessPositionLoopSettings brushlessMotionControlAlgoSource)
            {
                // Takes a Clone, so this section and source do not end up holding one object. A
                // source of any other type leaves _data unchanged.
                _data = brushlessMotionControlAlgoSource._data.Clone();
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new BrushlessPositionLoopSettings(this);
        }

        #region xml settings access properties
        /// <summary>
        /// Gets the name of the element (used for serialisation).
        /// </summary>
        public string ElementName => Name;

        #endregion

        #region Abstract and Virtuals
        /// <summary>
        /// Adds the settings to the logCollection dictionary.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if set to <c>true</c> an overload situation is indicated. </param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // do nothing on overload

            if (!overload)
            {
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.AccelerationFeedForward), _data.AccelerationFeedForward);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.DerivativeRecalculationTime), _data.DerivativeRecalculationTime);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.DerivativeGain), _data.DerivativeGain);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.FactorForOutput), _data.FactorForOutput);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.IntegralGain), _data.IntegralGain);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.IntegralLimit), _data.IntegralLimit);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.PositionErrorLimit), _data.PositionErrorLimit);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.ProportionalGain), _data.ProportionalGain);
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.VelocityFeedForward), _data.VelocityFeedForward);
                // Index is the only logged value that the static GetDefaultValues below does not
                // set.
                logCollection.AddOrReplace(nameof(BrushlessPositionLoopSettingsData.Index), _data.Index);
            }
        }
       
        protected internal override bool ReadSettings(XmlElement xmlElement, ref BrushlessPositionLoopSettingsData data,
            BrushlessPositionLoopSettingsData defaults, bool overrideSettings)
        {
            // Looks up the element without creating it. A missing element returns false and leaves
            // data as the caller passed it. Otherwise every field is read by
            // ReadSettingsFromParentElement, and the method returns true.
            XmlElement parent = xmlElement.GetChildElement(Name, false);
            if (parent != null)
            {
                ReadSettingsFromParentElement(parent, ref data, defaults);
                return true;
            }

            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, BrushlessPositionLoopSettingsData data,
            BrushlessPositionLoopSettingsData defaults, bool overrideSettings)
        {
            // True is passed here, unlike in ReadSettings. The null check still skips writing if
            // no element comes back.
            XmlElement parent = xmlElement.GetChildElement(Name, true);
            if (parent != null)
            {
                // The ref refers to this method's own by-value parameter, so the callee cannot
                // replace the variable held by WriteSettings' caller.
                WriteSettingsToParentElement(parent, ref data, defaults);
            }
        }

        /// <summary>
        /// Writes each of the ten values into an element the caller has already found, so nothing
        /// is looked up or created here. Nine of the values are paired with their field in
        /// defaults.
        /// </summary>
        public void WriteSettingsToParentElement(XmlElement parent, ref BrushlessPositionLoopSettingsData data,
            BrushlessPositionLoopSettingsData defaults)
        {
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.AccelerationFeedForward), data.AccelerationFeedForward, defaults.AccelerationFeedForward);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.DerivativeRecalculationTime), data.DerivativeRecalculationTime, defaults.DerivativeRecalculationTime);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.DerivativeGain), data.DerivativeGain, defaults.DerivativeGain);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.FactorForOutput), data.FactorForOutput, defaults.FactorForOutput);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.IntegralGain), data.IntegralGain, defaults.IntegralGain);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.IntegralLimit), data.IntegralLimit, defaults.IntegralLimit);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.PositionErrorLimit), data.PositionErrorLimit, defaults.PositionErrorLimit);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.ProportionalGain), data.ProportionalGain, defaults.ProportionalGain);
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.VelocityFeedForward), data.VelocityFeedForward, defaults.VelocityFeedForward);
            // Index is cast to int and paired with the fixed value -1 instead of defaults.Index.
            // It is the only field whose second value does not come from defaults.
            WriteValue(parent, nameof(BrushlessPositionLoopSettingsData.Index), (int)data.Index, -1);
        }

        protected internal override void ResetSettings()
        {
            // Assigns a Clone, so edits made after a reset are not made on the _defaults object
            // itself.
            _data = _defaults.Clone();
        }

        protected internal override bool Compare(BrushlessPositionLoopSettingsData data,
            BrushlessPositionLoopSettingsData defaults)
        {
            // Whether this compares field values or object identity depends on how the data type
            // defines Equals.
            return data.Equals(defaults);
        }

        #endregion
        #region internal Access
        /// <summary>
        /// Returns _data itself, not a Clone. If the data type is a class, changes made through the
        /// result reach this section.
        /// </summary>
        public BrushlessPositionLoopSettingsData Data()
        {
            return _data;
        }
        #endregion

        #region DataContract structure

        /// <summary>
        /// Sets nine fields to fixed numbers. Index is left unset, so it keeps the default value of
        /// its type.
        /// </summary>
        internal static BrushlessPositionLoopSettingsData GetDefaultValues()
        {
            var defaults = new BrushlessPositionLoopSettingsData
            {
                ProportionalGain = 65,
                IntegralGain = 175,
                IntegralLimit = 80000,
                DerivativeGain = 600,
                DerivativeRecalculationTime = 5,
                FactorForOutput = 3277,
                VelocityFeedForward = 0,
                AccelerationFeedForward = 1000,
                PositionErrorLimit = 65535
            };
            return defaults; 
        }
        /// <summary>
        /// Overwrites all ten fields from an element the caller has already found, passing each
        /// field's value from defaults alongside its name.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref BrushlessPositionLoopSettingsData data, BrushlessPositionLoopSettingsData defaults)
        {
            data.AccelerationFeedForward = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.AccelerationFeedForward), defaults.AccelerationFeedForward);
            data.DerivativeRecalculationTime = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.DerivativeRecalculationTime), defaults.DerivativeRecalculationTime);
            // Only this field passes a further name, "DifferentialGain", to ReadValue in addition
            // to its own field name.
            data.DerivativeGain = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.DerivativeGain), defaults.DerivativeGain, "DifferentialGain");
            data.FactorForOutput = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.FactorForOutput), defaults.FactorForOutput);
            data.IntegralGain = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.IntegralGain), defaults.IntegralGain);
            data.IntegralLimit = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.IntegralLimit), defaults.IntegralLimit);
            data.PositionErrorLimit = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.PositionErrorLimit), defaults.PositionErrorLimit);
            data.ProportionalGain = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.ProportionalGain), defaults.ProportionalGain);
            data.VelocityFeedForward = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.VelocityFeedForward), defaults.VelocityFeedForward);
            data.Index = ReadValue(parent, nameof(BrushlessPositionLoopSettingsData.Index), defaults.Index);
        }

        #endregion

    } // end class BrushlessPositionLoopSettings
} // end namespace
