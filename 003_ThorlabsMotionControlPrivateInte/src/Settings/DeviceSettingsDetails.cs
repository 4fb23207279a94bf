/*
 * Holds the descriptive record for one set of device settings: naming strings such as the
 * actuator, settings name, base settings, part number, hardware revisions, stage IDs and image,
 * plus five yes/no flags. Both constructors apply the same starting values and differ only in the
 * actuator name. Copy overwrites this instance field by field from another record.
 */
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    public class DeviceSettingsDetails
    {
        /// <summary>
        /// Starts with the actuator name "Default" and hardware revisions "Any". The other strings
        /// are set to empty and every flag to false. ImageName is not assigned, so it stays null.
        /// </summary>
        public DeviceSettingsDetails()
        {
            this.ActuatorName = "Default";
            this.BasedOn = "";
            this.PartNumber = "";
            this.HardwareRevisions = "Any";
            this.StageIDs = "";
            this.SettingsName = "";
            this.Custom = false;
            this.Default = false;
            this.Legacy = false;
            this.UpLoaded = false;
            this.Valid = false;
        }

        /// <summary>
        /// Uses the same starting values as the parameterless constructor, but takes the actuator
        /// name from the caller as given; a null name is stored unchanged.
        /// </summary>
        public DeviceSettingsDetails(string name)
        {
            this.ActuatorName = name;
            this.BasedOn = "";
            this.PartNumber = "";
            this.HardwareRevisions = "Any";
            this.StageIDs = "";
            this.SettingsName = "";
            this.Custom = false;
            this.Default = false;
            this.Legacy = false;
            this.UpLoaded = false;
            this.Valid = false;
        }

        /// <summary>
        /// Source must be non-null, or the first read throws NullReferenceException. ImageName is
        /// not among the copied members, so this instance keeps its own ImageName.
        /// </summary>
        public void Copy(DeviceSettingsDetails source)
        {
            this.ActuatorName = source.ActuatorName;
            this.BasedOn = source.BasedOn;
            this.PartNumber = source.PartNumber;
            this.HardwareRevisions = source.HardwareRevisions;
            this.StageIDs = source.StageIDs;
            this.SettingsName = source.SettingsName;
            this.Custom = source.Custom;
            this.Default = source.Default;
            this.Legacy = source.Legacy;
            this.UpLoaded = source.UpLoaded;
            this.Valid = source.Valid;
        }

        public bool UpLoaded { get; set; }
        public bool Valid { get; set; }
        public bool Custom { get; set; }
        public bool Default { get; set; }
        public bool Legacy { get; set; }
        public string BasedOn { get; set; }
        public string ImageName { get; set; }
        public string HardwareRevisions { get; set; }
        public string ActuatorName { get; set; }
        public string SettingsName { get; set; }
        public string PartNumber { get; set; }
        public string StageIDs { get; set; }
    }
}
