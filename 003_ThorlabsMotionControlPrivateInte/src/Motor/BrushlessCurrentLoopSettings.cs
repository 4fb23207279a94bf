/*
 * Holds the tunable values of one brushless current-loop phase and wraps them in device-settings
 * sections that read, write, log, reset and compare them. BrushlessCurrentLoopSettingsData is a
 * plain mutable holder for gains, integral limit, dead band, feed forward, phase and an array
 * index. BrushlessCurrentLoopSettingsBase keeps a _defaults object and a working _data object, and
 * it clones on construction, copy and reset so the two never share one instance. XML values live
 * under a child element named after the section. The public ReadSettingsFromParentElement and
 * WriteSettingsToParentElement pair can be called with any parent element, not only that child.
 * The two concrete sections differ only in section ID, element name and constructor visibility.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// The current loop settings of a brushless motor phase.
    /// </summary>
    public class BrushlessCurrentLoopSettingsData : IIndexed, IDefaultValueProvider<BrushlessCurrentLoopSettingsData>, ICloneable<BrushlessCurrentLoopSettingsData>
    {
        private MOT_CurrentLoopPhases _phase;                // 1
        private int _proportionalGain;      // 2
        private int _integralGain;          // 3
        private int _integralLimit;         // 4
        private int _deadErrorBand;         // 5
        private int _feedForward;           // 6
        /// <summary>
        /// Index goes through Clone, Equals, logging and XML like the other fields, so two settings
        /// that differ only in Index are not equal.
        /// </summary>
        private byte _index; // only used for brushless motor
        /// <summary>
        /// Gets or sets the phase.
        /// </summary>
        /// <value>The phase.</value>
        public MOT_CurrentLoopPhases Phase
        {
            get { return _phase; }
            set { _phase = value; }
        }

        /// <summary>
        /// Gets or sets the proportional gain.
        /// </summary>
        /// <value>The proportional gain, from 0 to 4095.</value>
        public int ProportionalGain
        {
            get { return _proportionalGain; }
            set { _proportionalGain = value; }
        }

        /// <summary>
        /// Gets or sets the integral gain.
        /// </summary>
        /// <value>The integral gain, from 0 to 4095.</value>
        public int IntegralGain
        {
            get { return _integralGain; }
            set { _integralGain = value; }
        }

        /// <summary>
        /// Gets or sets the integral limit.
        /// </summary>
        /// <value>The integral limit, from 0 to 2147483647.</value>
        public int IntegralLimit
        {
            get { return _integralLimit; }
            set { _integralLimit = value; }
        }

        /// <summary>
        /// Gets or sets the dead error band.
        /// </summary>
        /// <value>The dead error band, from -2147483647 to 2147483647.</value>
        public int DeadErrorBand
        {
            get { return _deadErrorBand; }
            set { _deadErrorBand = value; }
        }

        /// <summary>
        /// Gets or sets the feed forward.
        /// </summary>
        /// <value>The feed forward, from -2147483647 to 2147483647.</value>
        public int FeedForward
        {
            get { return _feedForward; }
            set { _feedForward = value; }
        }

        /// <summary>
        /// This field is not officially used! and not stored to the device.
        /// Only used for Brushless Motor, identify the element of the array<p/>
        /// Zero relative to firmware!
        /// </summary>
        /// <value>The index.</value>
        public byte Index
        {
            get { return _index; }
            set { _index = value; }
        }



        /// <summary>
        /// MemberwiseClone makes a shallow copy, and the int and byte fields are copied by value.
        /// This is what lets the base class keep _data and _defaults as separate objects.
        /// </summary>
        public BrushlessCurrentLoopSettingsData Clone()
        {
            return MemberwiseClone() as BrushlessCurrentLoopSettingsData;
        }

        /// <summary>
        /// The instance it is called on is ignored, and a new object is returned. The base
        /// constructor calls it on a throwaway instance. These values must match the ones the base
        /// copy constructor writes out inline, because that constructor builds its defaults
        /// separately.
        /// </summary>
        public BrushlessCurrentLoopSettingsData GetDefaultValues()
        {
            return new BrushlessCurrentLoopSettingsData
            {
                Phase = MOT_CurrentLoopPhases.MOT_PhaseAB,
                ProportionalGain = 35,
                IntegralGain = 80,
                IntegralLimit = 32767,
                DeadErrorBand = 50,
                FeedForward = 0,
                Index = 0
            };
        }

        /// <summary>
        /// All seven properties are compared, Index included. Compare reaches this typed overload
        /// rather than object.Equals because its argument is statically
        /// BrushlessCurrentLoopSettingsData. A null argument throws NullReferenceException on the
        /// first property access.
        /// </summary>
        public bool Equals(BrushlessCurrentLoopSettingsData that)
        {
            return (that.DeadErrorBand==DeadErrorBand) &&
                (that.FeedForward==FeedForward) && 
                (that.Index==Index) && 
                (that.IntegralGain==IntegralGain) &&
                (that.IntegralLimit==IntegralLimit) &&
                (that.Phase==Phase) &&
                (that.ProportionalGain==ProportionalGain);
        }
    }

    /// <summary>
    /// Shared base for the current-loop and settled-loop sections. It works on the _data and
    /// _defaults fields inherited from StdDeviceSettings, and through IArraySettingsItem it exposes
    /// its name as ElementName.
    /// </summary>
    public abstract class BrushlessCurrentLoopSettingsBase : StdDeviceSettings<BrushlessCurrentLoopSettingsData>, IArraySettingsItem<BrushlessCurrentLoopSettingsData>
    {
        /// <summary>
        /// Defaults come from GetDefaultValues, and _data starts as a separate clone of them. Edits
        /// to _data therefore never alter the defaults that ResetSettings, Compare and WriteValue
        /// rely on.
        /// </summary>
        protected internal BrushlessCurrentLoopSettingsBase(DeviceSettingsSectionIDs settingsID, string name)
            : base(
                settingsID,
                DeviceSettingsUseType.OnlyUseDeviceSettings, name,
                ReadWriteOptions.All)
        {
            _defaults = new BrushlessCurrentLoopSettingsData().GetDefaultValues();
            _data = _defaults.Clone();
        }

        /// <summary>
        /// Takes the ID and name from source and rebuilds the defaults inline. The source's data is
        /// cloned rather than shared, so editing the copy leaves the source unchanged.
        /// </summary>
        protected internal BrushlessCurrentLoopSettingsBase(BrushlessCurrentLoopSettingsBase source)
            : base(
                source.Id,
                DeviceSettingsUseType.OnlyUseDeviceSettings, source.Name, ReadWriteOptions.All)
        {
            _defaults = new BrushlessCurrentLoopSettingsData
            {
                Phase = MOT_CurrentLoopPhases.MOT_PhaseAB,
                ProportionalGain = 35,
                IntegralGain = 80,
                IntegralLimit = 32767,
                DeadErrorBand = 50,
                FeedForward = 0,
                Index = 0
            };
            _data = source._data.Clone();
        }

        /// <summary>
        /// Data is copied only when the source derives from this base, so a current-loop section
        /// and a settled-loop section can copy each other. Any other section type, or null, leaves
        /// _data untouched.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            BrushlessCurrentLoopSettingsBase bcls = (source as BrushlessCurrentLoopSettingsBase);
            if (bcls != null)
            {
                _data = bcls._data.Clone();
            }
        }

        /// <summary>
        /// Yields "BrushlessCurrentLoop" or "BrushlessSettledLoop", depending on which concrete
        /// section passed its name to the constructor.
        /// </summary>
        public string ElementName
        {
            get { return Name; }
        }

        /// <summary>
        /// Logs this instance of the BrushlessCurrentLoopSettings.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">HierarchyMode.HIERARCHY_OVERLOAD</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true. Otherwise each value is added or replaced
            // under its property name, so logging twice into one dictionary still leaves one entry
            // per key.
            if (overload == false)
            {
                logCollection.AddOrReplace("DeadErrorBand", _data.DeadErrorBand);
                logCollection.AddOrReplace("FeedForward", _data.FeedForward);
                logCollection.AddOrReplace("IntegralGain", _data.IntegralGain);
                logCollection.AddOrReplace("IntegralLimit", _data.IntegralLimit);
                logCollection.AddOrReplace("Phase", _data.Phase);
                logCollection.AddOrReplace("ProportionalGain", _data.ProportionalGain);
                logCollection.AddOrReplace("Index", _data.Index);
            }
        }

        /// <summary>
        /// When no child element with the section name exists, the method returns false and data
        /// keeps its incoming values. The overrideSettings flag is not consulted here or in
        /// WriteSettings.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref BrushlessCurrentLoopSettingsData data, BrushlessCurrentLoopSettingsData defaults, bool overrideSettings)
        {
            XmlElement BrushlessCurrentLoopSettings = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (BrushlessCurrentLoopSettings != null)
            {
                ReadSettingsFromParentElement(BrushlessCurrentLoopSettings, ref data, defaults);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, BrushlessCurrentLoopSettingsData data, BrushlessCurrentLoopSettingsData defaults, bool overrideSettings)
        {
            // Unlike ReadSettings, this passes true as the last argument to GetChildElement; the
            // values themselves are written by the shared helper below.
            XmlElement BrushlessCurrentLoopSettings = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (BrushlessCurrentLoopSettings != null)
            {
                WriteSettingsToParentElement(BrushlessCurrentLoopSettings, ref data, defaults);
            }
        }

        /// <summary>
        /// Each value is written together with its default. Index is paired with -1 instead, which
        /// a byte widened to int (range 0 to 255) can never equal. For example, Index 0 is written
        /// even though the default Index is also 0.
        /// </summary>
        public void WriteSettingsToParentElement(XmlElement parent, ref BrushlessCurrentLoopSettingsData data, BrushlessCurrentLoopSettingsData defaults)
        {
            WriteValue(parent, "DeadErrorBand", data.DeadErrorBand, defaults.DeadErrorBand);
            WriteValue(parent, "FeedForward", data.FeedForward, defaults.FeedForward);
            WriteValue(parent, "IntegralGain", data.IntegralGain, defaults.IntegralGain);
            WriteValue(parent, "IntegralLimit", data.IntegralLimit, defaults.IntegralLimit);
            WriteValue(parent, "Phase", data.Phase, defaults.Phase);
            WriteValue(parent, "ProportionalGain", data.ProportionalGain, defaults.ProportionalGain);
            // Leaving the -1 in place matters, because pairing Index with defaults.Index would
            // treat 0 like any other default value.
            WriteValue(parent, "Index", (int)data.Index, -1); //Index is unofficial, write always for convenience
        }
        
        /// <summary>
        /// _defaults is cloned rather than assigned, so later edits through _data or Data() cannot
        /// change the stored defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults.Clone();
        }

        /// <summary>
        /// Returns true only when every field of data, Index included, matches defaults, using the
        /// typed Equals above.
        /// </summary>
        protected internal override bool Compare(BrushlessCurrentLoopSettingsData data, BrushlessCurrentLoopSettingsData defaults)
        {
            return (data.Equals(defaults));
        }

        /// <summary>
        /// Returns the live _data object, not a copy, so changes made through the result change
        /// this section directly.
        /// </summary>
        public BrushlessCurrentLoopSettingsData Data() { return _data; }

        /// <summary>
        /// Each field falls back to its entry in defaults when ReadValue supplies nothing, in the
        /// same order as the write helper. On reading, Index falls back to defaults.Index, not the
        /// -1 used when writing.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref BrushlessCurrentLoopSettingsData data, BrushlessCurrentLoopSettingsData defaults)
        {
            data.DeadErrorBand = ReadValue(parent, "DeadErrorBand", defaults.DeadErrorBand);
            data.FeedForward = ReadValue(parent, "FeedForward", defaults.FeedForward);
            data.IntegralGain = ReadValue(parent, "IntegralGain", defaults.IntegralGain);
            data.IntegralLimit = ReadValue(parent, "IntegralLimit", defaults.IntegralLimit);
            data.Phase = ReadValue(parent, "Phase", defaults.Phase);
            data.ProportionalGain = ReadValue(parent, "ProportionalGain", defaults.ProportionalGain);
            data.Index = ReadValue(parent, "Index", defaults.Index);
        }
    }

    /// <summary>
    /// Current-loop section. Its constructor is public and uses the BrushlessCurrentLoopSettings ID
    /// with element name "BrushlessCurrentLoop".
    /// </summary>
    public class BrushlessCurrentLoopSettings : BrushlessCurrentLoopSettingsBase
    {
        public BrushlessCurrentLoopSettings()
            : base(DeviceSettingsSectionIDs.BrushlessCurrentLoopSettings, "BrushlessCurrentLoop")
        {
        }

        internal BrushlessCurrentLoopSettings(BrushlessCurrentLoopSettings source)
            : base(source)
        {
        }
        /// <summary>
        /// Goes through the copy constructor, so the clone owns its own data object.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new BrushlessCurrentLoopSettings(this);
        }
    }

    /// <summary>
    /// Same data and behavior as BrushlessCurrentLoopSettings, but stored under the
    /// BrushlessSettledLoopSettings ID and element "BrushlessSettledLoop". Its constructor is
    /// internal.
    /// </summary>
    public class BrushlessSettledLoopSettings : BrushlessCurrentLoopSettingsBase
    {
        internal BrushlessSettledLoopSettings()
            : base(DeviceSettingsSectionIDs.BrushlessSettledLoopSettings, "BrushlessSettledLoop")
        {
        }

        internal BrushlessSettledLoopSettings(BrushlessSettledLoopSettings source)
            : base(source)
        {
        }
        /// <summary>
        /// Like the current-loop Clone, this builds a new section around a cloned data object.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new BrushlessSettledLoopSettings(this);
        }
    }
}
