/*
 * Holds the root object of a saved sequence file: the device definitions, the ordered event list,
 * the repeat options and the logging options. XmlSerializer uses the parameterless constructor, so
 * its values remain for any element or attribute a file leaves out. The Sequence constructor
 * copies a live sequence for saving. Every DefaultValue matches the value the constructor sets, so
 * a value equal to its default is left out when writing and comes back unchanged when reading.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using System.ComponentModel;

    /// <summary>
    /// This is the sequence that is saved to file.
    /// </summary>
    [Serializable]
    [XmlType("Sequence")]
    public class SequenceXML
    {
        public SequenceXML()
        {
            this.SequenceEventCollection = new List<SequenceEventBaseXML>();
            this.RepeatCount = 1;
            this.RepeatRun = false;
            this.RepeatContinuously = false;
            this.ResetTotalCycleCount = true;

            // A file with no Version attribute keeps this 1 and is therefore read as version 1.
            // Sequences saved through the other constructor are written as version 4.
            this.Version = 1;

            #region LogParameters
            // This path is used whenever the file has no SequenceLogPath element. The DefaultValue
            // of null means any non-null path is always written.
            this.SequenceLogPath = Path.Combine(App.UserPath, "Sequence Logs");

            this.DateAttribute = true;
            this.IncrementAttribute = false;
            this.LogInfoToMainLog = true;
            this.EnableSequenceLog = true;
            this.AppendSequenceLog = false;
            this.LogSequenceEvents = true;
            this.LogDeviceEvents = true;
            this.LogComments = true;
            this.LogHeader = true;
            #endregion LogParameters
        }

        public SequenceXML(Sequence sequence)
        {
            this.Version = 4;
            // Devices must be set before the events are converted, because each event's
            // GetXMLSequenceEvent receives this.Devices to resolve device aliases.
            this.Devices = sequence.Devices.CloneDeviceDefinition;
            this.RepeatCount = sequence.DefaultRunOptions.RepeatOptions.RepeatCount;
            this.RepeatRun = sequence.DefaultRunOptions.RepeatOptions.RepeatRun;
            this.RepeatContinuously = sequence.DefaultRunOptions.RepeatOptions.RepeatContinuously;
            this.ResetTotalCycleCount = sequence.DefaultRunOptions.RepeatOptions.ResetTotalCycleCount;
            this.SequenceEventCollection = sequence.SequenceEventCollection.AsEnumerable().Select(item => item.GetXMLSequenceEvent(this.Devices)).ToList();

            #region LogParameters
            this.SequenceLogPath = sequence.LogParameters.SequenceLogPath;
            this.DateAttribute = sequence.LogParameters.DateAttribute;
            this.IncrementAttribute = sequence.LogParameters.IncrementAttribute;
            this.LogInfoToMainLog = sequence.LogParameters.LogInfoToMainLog;
            this.EnableSequenceLog = sequence.LogParameters.EnableSequenceLog;
            this.AppendSequenceLog = sequence.LogParameters.AppendSequenceLog;
            this.LogSequenceEvents = sequence.LogParameters.LogSequenceEvents;
            this.LogDeviceEvents = sequence.LogParameters.LogDeviceEvents;
            this.LogComments = sequence.LogParameters.LogComments;
            this.LogHeader = sequence.LogParameters.LogHeader;
            #endregion LogParameters
        }

        public List<DeviceDefinition> Devices { get; set; }
        
        public List<SequenceEventBaseXML> SequenceEventCollection { get; set; }
        
        [XmlIgnore]
        public List<SequenceEventXML> SequenceDeviceEvents
        {
            get
            {
                // Filters out every event that is not a device event, such as wait, pause, repeat
                // and name-tag events, and keeps their order. A new list is returned on each call,
                // so adding to it does not change SequenceEventCollection.
                return this.SequenceEventCollection.Select(item => item as SequenceEventXML).Where(item => item != null).ToList();
            }
        }

        [XmlAttribute]
        [DefaultValue(1)]
        public int Version { get; set; }

        /// <summary>
        /// RepeatCount, RepeatContinuously and RepeatRun have no DefaultValue, so they are always
        /// written.
        /// </summary>
        public int RepeatCount { get; set; }

        public bool RepeatContinuously { get; set; }

        public bool RepeatRun { get; set; }

        [DefaultValue(true)]
        public bool ResetTotalCycleCount { get; set; }

        #region LogParameters

        [DefaultValue((string)null)]
        public string SequenceLogPath { get; set; }
        
        [DefaultValue(true)]
        public bool DateAttribute { get; set; }

        [DefaultValue(false)]
        public bool IncrementAttribute { get; set; }

        [DefaultValue(true)]
        public bool LogInfoToMainLog { get; set; }

        [DefaultValue(true)]
        public bool EnableSequenceLog { get; set; }

        [DefaultValue(false)]
        public bool AppendSequenceLog { get; set; }

        [DefaultValue(true)]
        public bool LogSequenceEvents { get; set; }

        [DefaultValue(true)]
        public bool LogDeviceEvents { get; set; }

        [DefaultValue(true)]
        public bool LogComments { get; set; }

        [DefaultValue(true)]
        public bool LogHeader { get; set; }
        #endregion LogParameters
    }          
}
