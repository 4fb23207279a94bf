namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    using System;
    using System.Collections.Generic;
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Analog Monitor Configuration settings array.
    /// </summary>
    public class AnalogMonitorConfigSettingsArray : StdDeviceSettingsArray<AnalogMonitorConfigSettings, AnalogMonitorConfigSettingsData>
    {
        #region Construction

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="numOfMonitors">The maximum number of Monitors.</param>
		public AnalogMonitorConfigSettingsArray(UInt32 numOfMonitors)
            : base(numOfMonitors, DeviceSettingsSectionIDs.AnalogMonitorConfigSettingsArray, DeviceSettingsUseType.UseEitherSettings, "AnalogMonitorConfigArray", false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogMonitorConfigSettingsArray"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
		public AnalogMonitorConfigSettingsArray(DeviceSettingsSectionBase source)
            : base(source)
        {
        }
        #endregion

        #region Cloning

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            // Uses the base copy constructor, which takes the source section.
            return new AnalogMonitorConfigSettingsArray(this);
        }

        /// <summary>
        /// Copy the settings section.
        /// </summary>
        /// <param name="source">The source.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // The as cast yields null for a source of another type. s._data is then dereferenced
            // without a null check.
            AnalogMonitorConfigSettingsArray s = (source as AnalogMonitorConfigSettingsArray);
            this.CopyItemsToData(s._data);
        }
        #endregion

        /// <summary>
        /// Resets these settings to default.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Reset copies the defaults into the data items.
            this.CopyItemsToData(_defaults);
        }

        /// <summary>
        /// Writes the Device settings to the event log.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">true to overload the settings</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // Logs one set of keys per monitor, with the list index as a suffix. For example,
                // index 2 gives "MonitorNo(2)".
                for (int i = 0; i < _data.Count; i++)
                {
                    string suffix = "(" + i.ToString() + ")";
                    logCollection.AddOrReplace("MonitorVariable" + suffix, _data[i].MonitorVariable);
                    logCollection.AddOrReplace("MonitorNo" + suffix, _data[i].MonitorNo);
                    logCollection.AddOrReplace("MotorChannelNo" + suffix, _data[i].MotorChannelNo);
                    logCollection.AddOrReplace("Offset" + suffix, _data[i].Offset);
                    logCollection.AddOrReplace("Scale" + suffix, _data[i].Scale);
                    // Index reads the same field as MonitorNo, so both keys log the same value.
                    logCollection.AddOrReplace("Index" + suffix, _data[i].Index);

                }
            }
        }
    }
}
