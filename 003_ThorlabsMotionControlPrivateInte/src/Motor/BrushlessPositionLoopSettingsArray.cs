/*
 * Holds brushless position-loop PID parameter sets, one BrushlessPositionLoopSettingsData per set,
 * on the same generic array base as the current-loop settings, but with public constructors. Clone
 * builds a new array from this one. Copy and ResetSettings refill the items through
 * CopyItemsToData, from another array's _data or from _defaults. LogSettings writes ten indexed
 * keys per set.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class BrushlessPositionLoopSettingsArray : StdDeviceSettingsArray<BrushlessPositionLoopSettings, BrushlessPositionLoopSettingsData>
    {
        public BrushlessPositionLoopSettingsArray(UInt32 numOfPIDSets)
            : base(numOfPIDSets, DeviceSettingsSectionIDs.BrushlessPositionLoopSettingsArray, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessPositionLoopArray", true)
        { }

        public BrushlessPositionLoopSettingsArray(DeviceSettingsSectionBase source)
            : base(source)
        { }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new BrushlessPositionLoopSettingsArray(this);
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            BrushlessPositionLoopSettingsArray s = source as BrushlessPositionLoopSettingsArray;
            // Copy keeps this array's own section details and only refills its items from the
            // source's _data.
            CopyItemsToData(s._data);
        }

        protected internal override void ResetSettings()
        {
            CopyItemsToData(_defaults);
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // With overload true, this method adds nothing.
            if (overload == false)
            {
                // Every set contributes ten keys, each suffixed with its position, so two sets
                // give twenty entries, for example "DerivativeGain(0)" and "DerivativeGain(1)".
                for (int i = 0; i < _data.Count; i++)
                {
                    string index = "(" + i.ToString() + ")";
                    logCollection.AddOrReplace("AccelerationFeedForward" + index, _data[i].AccelerationFeedForward);
                    logCollection.AddOrReplace("DerivativeGain" + index, _data[i].DerivativeGain);
                    logCollection.AddOrReplace("DerivativeRecalculationTime" + index, _data[i].DerivativeRecalculationTime);
                    logCollection.AddOrReplace("FactorForOutput" + index, _data[i].FactorForOutput);
                    logCollection.AddOrReplace("Index" + index, _data[i].Index);
                    logCollection.AddOrReplace("IntegralGain" + index, _data[i].IntegralGain);
                    logCollection.AddOrReplace("IntegralLimit" + index, _data[i].IntegralLimit);
                    logCollection.AddOrReplace("PositionErrorLimit" + index, _data[i].PositionErrorLimit);
                    logCollection.AddOrReplace("ProportionalGain" + index, _data[i].ProportionalGain);
                    logCollection.AddOrReplace("VelocityFeedForward" + index, _data[i].VelocityFeedForward);
                }
            }
        }
    }
}
