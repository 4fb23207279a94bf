/*
 * Holds a list of brushless current-loop PID parameter sets, one entry per set, on the generic
 * settings-array base that owns _data and _defaults. An array is created either from a set count
 * or as a copy of another section. Clone and Copy refill items from another instance through
 * CopyItemsToData, and ResetSettings does the same from _defaults. LogSettings flattens every set
 * into indexed keys.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class BrushlessCurrentLoopSettingsArray : StdDeviceSettingsArray<BrushlessCurrentLoopSettings, BrushlessCurrentLoopSettingsData>
    {
        internal BrushlessCurrentLoopSettingsArray(UInt32 numOfPIDSets)
            : base(numOfPIDSets, DeviceSettingsSectionIDs.BrushlessCurrentLoopSettingsArray, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessCurrentLoopArray", true)
        { }

        internal BrushlessCurrentLoopSettingsArray(DeviceSettingsSectionBase source)
            : base(source)
        { }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new BrushlessCurrentLoopSettingsArray(this);
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            BrushlessCurrentLoopSettingsArray s = source as BrushlessCurrentLoopSettingsArray;
            // Only the items are taken from the source; this array's own section ID and name are
            // the ones its constructor gave it.
            CopyItemsToData(s._data);
        }

        protected internal override void ResetSettings()
        {
            CopyItemsToData(_defaults);
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true, nothing is added here.
            if (overload == false)
            {
                for (int i = 0; i < _data.Count; i++)
                {
                    // The suffix keeps sets apart in one flat dictionary: set 1 logs its gain as
                    // "IntegralGain(1)" next to "IntegralGain(0)" for set 0.
                    string index = "(" + i.ToString() + ")";
                    logCollection.AddOrReplace("DeadErrorBand" + index, _data[i].DeadErrorBand);
                    logCollection.AddOrReplace("FeedForward" + index, _data[i].FeedForward);
                    logCollection.AddOrReplace("IntegralGain" + index, _data[i].IntegralGain);
                    logCollection.AddOrReplace("IntegralLimit" + index, _data[i].IntegralLimit);
                    logCollection.AddOrReplace("Phase" + index, _data[i].Phase);
                    logCollection.AddOrReplace("ProportionalGain" + index, _data[i].ProportionalGain);
                    logCollection.AddOrReplace("Index" + index, _data[i].Index);
                }
            }
        }
    }
}
