/*
 * Defines the position-loop and current-loop parameter sets of a brushless motor, and array
 * wrappers that move them to and from the internal per-index settings data, which is numbered from
 * 1. Each set class is a mutable holder of integer parameters plus a byte index, with a copy
 * constructor, Clone and a comparison that ignores the index. Each array wrapper sizes a list of
 * placeholder sets from the internal count at construction. GetData refills that list from the
 * internal data on every call, and SetData writes one set back using the set's own index.
 * PropertyList flattens every index into a string-keyed dictionary with a bracketed index suffix
 * for display.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using DeviceSettingsSectionBase = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;
using Thorlabs.MotionControl.Tools.Common;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class BrushlessPositionLoopSet
    {
        // These fields are exposed directly and not through properties so that they may be passed as pointers in the API	
        public int _proportionalGain; 
        public int _integralGain;
        public int _integralLimit;
        public int _derivativeGain;
        public int _derivativeRecalculationTime;
        public int _factorForOutput;
        public int _velocityFeedForward;
        public int _accelerationFeedForward;
        public int _positionErrorLimit;
        /// <summary>
        /// The one-byte index of the internal entry this set belongs to; HasEqualParameters leaves
        /// it out.
        /// </summary>
        public byte _index;

        /// <summary>
        /// Copies all ten fields, index included. All are value types, so later changes to the
        /// source do not show in the copy. A null argument throws NullReferenceException.
        /// </summary>
        public BrushlessPositionLoopSet(BrushlessPositionLoopSet brushlessPositionLoopSet)
        {
            _proportionalGain = brushlessPositionLoopSet._proportionalGain;
            _integralGain = brushlessPositionLoopSet._integralGain;
            _derivativeGain = brushlessPositionLoopSet._derivativeGain;
            _derivativeRecalculationTime = brushlessPositionLoopSet._derivativeRecalculationTime;
            _factorForOutput = brushlessPositionLoopSet._factorForOutput;
            _velocityFeedForward = brushlessPositionLoopSet._velocityFeedForward;
            _accelerationFeedForward = brushlessPositionLoopSet._accelerationFeedForward;
            _positionErrorLimit = brushlessPositionLoopSet._positionErrorLimit;
            _index = brushlessPositionLoopSet._index;
            _integralLimit = brushlessPositionLoopSet._integralLimit;
        }

        /// <summary>
        /// The index arrives as int and is narrowed to byte. In an unchecked context only the low 8
        /// bits survive, so 257 becomes 1.
        /// </summary>
        public BrushlessPositionLoopSet(int proportionalGain, int integralGain, int integralLimit, int derivativeGain, 
            int derivativeRecalculationTime, int factorForOutput, int velocityFeedForward, int accelerationFeedForward, int positionErrorLimit, int index)
        {
            _proportionalGain = proportionalGain;
            _integralGain = integralGain;
            _derivativeGain = derivativeGain;
            _derivativeRecalculationTime = derivativeRecalculationTime;
            _factorForOutput = factorForOutput;
            _velocityFeedForward = velocityFeedForward;
            _accelerationFeedForward = accelerationFeedForward;
            _positionErrorLimit = positionErrorLimit;
            _index = (byte)index;
            _integralLimit = integralLimit;
        }

        /// <summary>
        /// Leaves every field at zero, index included; the array wrappers use such sets as
        /// placeholders until GetData fills them.
        /// </summary>
        public BrushlessPositionLoopSet()
        {
            
        }

        public byte Index
        {
            get { return _index; }
            set {_index = value; }
        }

        public int ProportionalGain
        {
            get { return _proportionalGain; }
            set { _proportionalGain = value; }
        }

        public int IntegralGain
        {
            get { return _integralGain; }
            set { _integralGain = value; }
        }

        public int IntegralLimit
        {
            get { return _integralLimit; }
            set { _integralLimit = value; }
        }

        public int DerivativeGain
        {
            get { return _derivativeGain; }
            set { _derivativeGain = value; }
        }

        public int DerivativeRecalculationTime
        {
            get { return _derivativeRecalculationTime; }
            set { _derivativeRecalculationTime = value; }
        }

        public int FactorForOutput
        {
            get { return _factorForOutput; }
            set { _factorForOutput = value; }
        }

        public int VelocityFeedForward
        {
            get { return _velocityFeedForward; }
            set { _velocityFeedForward = value; }
        }
        public int AccelerationFeedForward
        {
            get { return _accelerationFeedForward; }
            set { _accelerationFeedForward = value; }
        }
        public int PositionErrorLimit
        {
            get { return _positionErrorLimit; }
            set { _positionErrorLimit = value; }
        }
	
        /// <summary>
        /// Returns an independent field-by-field copy made through the copy constructor.
        /// </summary>
        public BrushlessPositionLoopSet Clone()
        {
            return new BrushlessPositionLoopSet(this);
        }

        /// <summary>
        /// The attribute marshals the result as a single byte for native callers. The method
        /// compares the nine gain and limit fields and ignores the index, so sets at different
        /// indices with the same parameters count as equal. A null comparee throws
        /// NullReferenceException.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasEqualParameters(BrushlessPositionLoopSet comparee)
        {
            if (comparee._accelerationFeedForward == _accelerationFeedForward &&
                comparee._derivativeGain == _derivativeGain &&
                comparee._derivativeRecalculationTime == _derivativeRecalculationTime &&
                comparee._factorForOutput == _factorForOutput &&
                comparee._integralGain == _integralGain &&
                comparee._integralLimit == _integralLimit &&
                comparee._positionErrorLimit == _positionErrorLimit &&
                comparee._proportionalGain == _proportionalGain &&
                comparee._velocityFeedForward == _velocityFeedForward)
                return true;

            return false;
        }
    }

    public class BrushlessPositionLoopSettingsArray : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Holds one entry per internal index. The list is created at construction, and GetData
        /// replaces its items without resizing it.
        /// </summary>
        private IList<BrushlessPositionLoopSet> _publicData;

        private Thorlabs.MotionControl.PrivateInternal.Motor.BrushlessPositionLoopSettingsArray _internal;

        /// <summary>
        /// The public list starts with one zero-filled set per internal entry, so a count of 2
        /// gives two placeholders until GetData runs.
        /// </summary>
        public BrushlessPositionLoopSettingsArray(Thorlabs.MotionControl.PrivateInternal.Motor.BrushlessPositionLoopSettingsArray settings)
            : base(SettingsUseType.OnlyUseDeviceSettings)
        {
            _internal = settings;

            _publicData = new List<BrushlessPositionLoopSet>();
            for (int i = 0; i < _internal.Count; ++i)
            {
                _publicData.Add(new BrushlessPositionLoopSet());
            }
        }

        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();

            for (int i = 0; i < _internal.Count; ++i)
            {
                // Internal entries are numbered from 1, so position 0 reads index 1 and its keys
                // end in "[1]". The suffix keeps keys unique across indices, which matters because
                // Dictionary.Add throws on a duplicate key.
                byte index = (byte)(i + 1);
                string postfix = string.Format("[{0}]", index);

                BrushlessPositionLoopSettingsData data = _internal.GetData(index);
                ret.Add("Acceleration Feed Forward "  + postfix, data.AccelerationFeedForward);
                ret.Add("Derivative Gain " + postfix, data.DerivativeGain);
                ret.Add("Derivative Recalculation Time " + postfix, data.DerivativeRecalculationTime);
                ret.Add("Factor For Output " + postfix, data.FactorForOutput);
                ret.Add("Index " + postfix, data.Index);
                ret.Add("Integral Gain " + postfix, data.IntegralGain);
                ret.Add("Integral Limit " + postfix, data.IntegralLimit);
                ret.Add("Position Error Limit " + postfix, data.PositionErrorLimit);
                ret.Add("Proportional Gain " + postfix, data.ProportionalGain);
                ret.Add("Velocity Feed Forward " + postfix, data.VelocityFeedForward);
            }

            return ret;
        }

        // Data interface - Public type <BrushlessPositionLoopSet> - Internal type <BrushlessPositionLoopSettingsData>
        private BrushlessPositionLoopSet GetDataItem(int internalIndex)
        {
            // Turns the zero-based list position into the 1-based internal index, so position 2
            // reads entry 3. The returned set takes its index from the value stored in the data.
            BrushlessPositionLoopSettingsData extData = _internal.GetData((byte)(internalIndex + 1));

            return new BrushlessPositionLoopSet(extData.ProportionalGain, extData.IntegralGain, extData.IntegralLimit, 
                extData.DerivativeGain, extData.DerivativeRecalculationTime, extData.FactorForOutput, 
                extData.VelocityFeedForward, extData.AccelerationFeedForward, extData.PositionErrorLimit, extData.Index);
        }

        /// <summary>
        /// Rewrites every slot from the internal data and returns the same list object each time,
        /// so a list obtained earlier also shows later refreshes. Edits to the returned sets stay
        /// local until a set is passed to SetData.
        /// </summary>
        public IList<BrushlessPositionLoopSet> GetData()
        {
            for (int i = 0; i < _publicData.Count; ++i)
            {
                _publicData[i] = GetDataItem(i);
            }

            return _publicData;
        }

        public void SetData(BrushlessPositionLoopSet pidSet)
        {
            // The set's own index picks the internal entry with no conversion, so it is expected
            // to hold the 1-based index that GetData supplies. A zero-filled default set addresses
            // index 0, which GetData never reads.
            int idx = pidSet._index;

            BrushlessPositionLoopSettingsData pidData = _internal.GetData(idx);

            // Every parameter, index included, is written onto the data object returned for that
            // index.
            pidData.AccelerationFeedForward = pidSet._accelerationFeedForward;
            pidData.DerivativeGain = pidSet._derivativeGain;
            pidData.DerivativeRecalculationTime = pidSet._derivativeRecalculationTime;
            pidData.FactorForOutput = pidSet._factorForOutput;
            pidData.Index = pidSet._index;
            pidData.IntegralGain = pidSet._integralGain;
            pidData.IntegralLimit = pidSet._integralLimit;
            pidData.PositionErrorLimit = pidSet._positionErrorLimit;
            pidData.ProportionalGain = pidSet._proportionalGain;
            pidData.VelocityFeedForward = pidSet._velocityFeedForward;
        }
    }

    public class BrushlessCurrentLoopSet
    {
        // These fields are exposed directly and not through properties so that they may be passed as pointers in the API

        public int _deadErrorBand;
        public int _feedForward;
        public int _integralGain;
        public int _proportionalGain;
        public int _integralLimit;
        public byte _index;
        /// <summary>
        /// Stored as the public phase enumeration; GetDataItem and SetData convert it to and from
        /// the internal phase enumeration by numeric value.
        /// </summary>
        public BrushlessCurrentLoopSettings.PhaseTypes _phase;


        public BrushlessCurrentLoopSet(BrushlessCurrentLoopSet brushlessCurrentLoopSet)
        {
            _deadErrorBand = brushlessCurrentLoopSet._deadErrorBand;
            _feedForward = brushlessCurrentLoopSet._feedForward;
            _proportionalGain = brushlessCurrentLoopSet._proportionalGain;
            _integralGain = brushlessCurrentLoopSet._integralGain;
            _integralLimit = brushlessCurrentLoopSet._integralLimit;
            _index = brushlessCurrentLoopSet._index;
            _phase = brushlessCurrentLoopSet._phase;
        }

        /// <summary>
        /// Parameter order differs from field order: the index comes second and the proportional
        /// gain last, so positional callers must follow this signature. The index is narrowed to
        /// byte, as in the position-loop set.
        /// </summary>
        public BrushlessCurrentLoopSet
            (int deadErrorBand, int index, int integralGain, int integralLimit, int feedForward, 
            BrushlessCurrentLoopSettings.PhaseTypes phase, int proportionalGain)
        {
            _deadErrorBand = deadErrorBand;
            _feedForward = feedForward;
            _proportionalGain = proportionalGain;
            _integralGain = integralGain;
            _integralLimit = integralLimit;
            _index = (byte)index;
            _phase = phase;
        }

        public BrushlessCurrentLoopSet()
        {
            
        }


        public int DeadErrorBand
        {
            get { return _deadErrorBand; }
            set { _deadErrorBand = value; }
        }

        public int FeedForward
        {
            get { return _feedForward; }
            set { _feedForward = value; }
        }

        public int IntegralGain
        {
            get { return _integralGain; }
            set { _integralGain = value; }
        }
        public int ProportionalGain
        {
            get { return _proportionalGain; }
            set { _proportionalGain = value; }
        }
        public int IntegralLimit
        {
            get { return _integralLimit; }
            set { _integralLimit = value; }
        }
        public string PhaseStr
        {
            // Gives the string value attached to the current phase member through EnumAttribute,
            // for display rather than comparison.
            get { return EnumAttribute.GetStringValue(_phase); }
        }
        public BrushlessCurrentLoopSettings.PhaseTypes Phase
        {
            get { return _phase; }
            set { _phase = value; }
        }
        public byte Index
        {
            get { return _index; }
            set { _index = value; }
        }


        public BrushlessCurrentLoopSet Clone()
        {
            return new BrushlessCurrentLoopSet(this);
        }

        /// <summary>
        /// Marshalled as one byte for native callers. Compares the six parameter fields, phase
        /// included, and leaves out the index, so matching sets at different indices compare equal.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasEqualParameters(BrushlessCurrentLoopSet comparee)
        {
            if (comparee._deadErrorBand == _deadErrorBand &&
                comparee._feedForward == _feedForward &&
                comparee._integralGain == _integralGain &&
                comparee._integralLimit == _integralLimit &&
                comparee._phase == _phase &&
                comparee._proportionalGain == _proportionalGain)
                return true;

            return false;
        }
    }

    public class BrushlessCurrentLoopSettingsArray : DeviceSettingsSectionBase
    {
        private IList<BrushlessCurrentLoopSet> _publicData;

        private Thorlabs.MotionControl.PrivateInternal.Motor.BrushlessCurrentLoopSettingsArray _internal;

        public BrushlessCurrentLoopSettingsArray(Thorlabs.MotionControl.PrivateInternal.Motor.BrushlessCurrentLoopSettingsArray settings)
            : base(SettingsUseType.OnlyUseDeviceSettings)
        {
            // The public list is sized to the internal count with zero-filled sets, one per
            // 1-based internal entry.
            _internal = settings;

            _publicData = new List<BrushlessCurrentLoopSet>();

            for (int i = 0; i < _internal.Count; ++i)
            {
                _publicData.Add(new BrushlessCurrentLoopSet());
            }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Create a dictionary that contains all the settings in a device neutral 
            // string based dictionary.
            Dictionary<string, object> ret = new Dictionary<string, object>();

            // Entry i+1 contributes seven keys, for example "Phase [1]" for the first. The phase
            // value comes from the internal data itself, not from the PhaseStr text.
            for (int i = 0; i < _internal.Count; ++i)
            {
                byte index = (byte)(i + 1);
                string postfix = string.Format("[{0}]", index);

                BrushlessCurrentLoopSettingsData data = _internal.GetData(index);

                ret.Add("Dead Error Band " + postfix, data.DeadErrorBand);
                ret.Add("Feed Forward " + postfix, data.FeedForward);
                ret.Add("Index " + postfix, data.Index);
                ret.Add("Integral Gain " + postfix, data.IntegralGain);
                ret.Add("Integral Limit " + postfix, data.IntegralLimit);
                ret.Add("Phase " + postfix, data.Phase);
                ret.Add("Proportional Gain " + postfix, data.ProportionalGain);
            }

            return ret;
        }

        // Data interface - Public type <BrushlessCurrentLoopSet> - Internal type <BrushlessCurrentLoopSettingsData>
        private BrushlessCurrentLoopSet GetDataItem(int internalIndex)
        {
            // Position 0 reads internal entry 1. The internal phase is cast straight to
            // PhaseTypes, which relies on the two enumerations sharing numeric values.
            BrushlessCurrentLoopSettingsData extData = _internal.GetData((byte)(internalIndex + 1));

            return new BrushlessCurrentLoopSet(extData.DeadErrorBand, extData.Index, extData.IntegralGain,
                                            extData.IntegralLimit, extData.FeedForward,
                                            (BrushlessCurrentLoopSettings.PhaseTypes)extData.Phase,
                                            extData.ProportionalGain);
        }

        /// <summary>
        /// Same refresh as the position-loop array: every slot is replaced, and the same list
        /// object is returned.
        /// </summary>
        public IList<BrushlessCurrentLoopSet> GetData()
        {
            for (int i = 0; i < _publicData.Count; ++i)
            {
                _publicData[i] = GetDataItem(i);
            }

            return _publicData;
        }

        public void SetData(BrushlessCurrentLoopSet pidSet)
        {

            // Uses the set's index unchanged as the internal key, so it should carry the 1-based
            // value that GetData produced.
            int idx = pidSet._index;

            BrushlessCurrentLoopSettingsData pidData = _internal.GetData(idx);

            pidData.DeadErrorBand = pidSet._deadErrorBand;
            pidData.FeedForward = pidSet._feedForward;
            pidData.Index = pidSet._index;
            pidData.IntegralGain = pidSet._integralGain;
            pidData.IntegralLimit = pidSet._integralLimit;
            // The phase passes through Int16 into the internal enumeration, the reverse of the
            // cast in GetDataItem, so a PhaseTypes member maps to the internal member with the
            // same number.
            pidData.Phase = (MOT_CurrentLoopPhases)((Int16)pidSet._phase);
            pidData.ProportionalGain = pidSet._proportionalGain;

        }
    }
}
