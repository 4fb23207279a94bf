/*
 * Defines the XML-serialisable forms of device actions, per-device action lists, per-sequence
 * usage counters and the base of step records. DeviceActionXML rebuilds a live action from a
 * stored function name and parameters through a function collection. SequenceDataXML keeps one
 * counter record per sequence path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    [Serializable]
    [XmlType("Action")]
    public class DeviceActionXML
    {
        /// <summary>
        /// Maps function names the collection may not recognise to the names to try in their place.
        /// </summary>
        private Dictionary<string, string> _replaceNames = new Dictionary<string, string>
        {
            {"JogBy", "MoveRelative"},
            {"JogStep", "Jog"}
        };

        public DeviceActionXML()
        {
        }

        public DeviceActionXML(IDeviceAction deviceAction)
        {
            FunctionName = deviceAction.FunctionName;
            Parameters = deviceAction.BuildParameterList();
        }

        [XmlAttribute]
        public string FunctionName { get; set; }

        public List<NameValuePair<object>> Parameters { get; set; }

        public IDeviceAction BuildObject(DeviceManagerCLI.FunctionActors.FunctionActorCollection functionCollector)
        {
            // If the stored name is unknown, a listed replacement is tried and written back to
            // FunctionName, so this object keeps the new name after the call.
            var functionParameters = functionCollector.GetFunctionParameters(FunctionName);
            if (functionParameters == null && _replaceNames.ContainsKey(FunctionName))
            {
                FunctionName = _replaceNames[FunctionName];
                functionParameters = functionCollector.GetFunctionParameters(FunctionName);
            }
            // Parameter names must be unique, because ToDictionary throws on a duplicate.
            var parameters = Parameters.ToDictionary(item => item.Name, item => item.Value);
            functionParameters.PopulateFromCollection(parameters);
            return DeviceAction.BuildDeviceAction(FunctionName, functionCollector.GetFunctionDisplayName(FunctionName), functionParameters);
        }

        /// <summary>
        /// Builds a placeholder action without consulting a function collection, using the stored
        /// name as both the name and the display name, along with the raw parameters.
        /// </summary>
        public IDeviceAction BuildSimulation()
        {
            return new AbsentDeviceAction(FunctionName,FunctionName ,Parameters);
        }
    }

    [Serializable]
    [XmlType("Device")]
    public class DeviceSequenceXML
    {
        public DeviceSequenceXML()
        {
            DeviceActions = new List<DeviceActionXML>();
        }

        public DeviceSequenceXML(string deviceName)
        {
            DeviceName = deviceName;
            DeviceActions = new List<DeviceActionXML>();
        }

        /// <summary>
        /// The saved device name is the alias passed in, not a name taken from the sequence.
        /// </summary>
        public DeviceSequenceXML(DeviceSequence deviceSequence, string deviceAlias)
        {
            DeviceName = deviceAlias;
            DeviceActions = deviceSequence.DeviceActions.AsEnumerable().Select(item=>new DeviceActionXML(item)).ToList();
        }

        public List<DeviceActionXML> DeviceActions { get; set; }

        [XmlAttribute]
        public string DeviceName { get; set; }
    }

    [Serializable]
    [XmlType("SequenceData")]
    public class SequenceDataXML
    {
        public SequenceDataXML()
        {
            Sequences = new List<SequenceDataItem>();
            Version = 1;
        }

        public SequenceDataXML(int version)
        {
            Sequences = new List<SequenceDataItem>();
            Version = version;
        }

        public List<SequenceDataItem> Sequences { get; set; }

        /// <summary>
        /// XmlSerializer omits the attribute when Version is 1. On reading, a missing attribute
        /// leaves the value of 1 set by the parameterless constructor.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(1)]
        public int Version { get; set; }

        public SequenceDataItem FindSequenceData(string path)
        {
            // Paths match by exact, case-sensitive comparison, so two spellings of one path get
            // separate records.
            return Sequences.FirstOrDefault(item => item.SequencePath == path);
        }

        /// <summary>
        /// Creates the record on first use. Appending adds to the stored count and otherwise
        /// replaces it: a stored 5 plus 3 gives 8 when appending and 3 when not.
        /// </summary>
        public void UpdateCycleCount(string path, int cycleCount, bool append = true)
        {
            var item = FindSequenceData(path);
            if (item == null)
            {
                item = new SequenceDataItem(path);
                Sequences.Add(item);
            }
            if (append)
            {
                item.CycleCounter += cycleCount;
            }
            else
            {
                item.CycleCounter = cycleCount;
            }
        }

        /// <summary>
        /// Applies the same creation and append rule as UpdateCycleCount, but to RunCounter.
        /// </summary>
        public void UpdateRunCount(string path, int runCount, bool append = true)
        {
            var item = FindSequenceData(path);
            if (item == null)
            {
                item = new SequenceDataItem(path);
                Sequences.Add(item);
            }
            if (append)
            {
                item.RunCounter += runCount;
            }
            else
            {
                item.RunCounter = runCount;
            }
        }
    }

    [Serializable]
    public class SequenceDataItem
    {
        public SequenceDataItem()
        {
            SequenceName = null;
            SequencePath = null;
            CycleCounter = 0;
            RunCounter = 0;
        }

        public SequenceDataItem(string path)
        {
            SequencePath = path;
            // The name drops the folder and extension; for example, "sequences/run1.xml" gives
            // "run1".
            SequenceName = Path.GetFileNameWithoutExtension(path);
            RunCounter = 0;
            CycleCounter = 0;
        }
        [XmlAttribute]
        public string SequencePath { get; set; }

        public string SequenceName { get; set; }

        [DefaultValue(0)]
        public int RunCounter { get; set; }

        [DefaultValue(0)]
        public int CycleCounter { get; set; }
    }

    /// <summary>
    /// Each derived step type must be listed in an XmlInclude here, or XmlSerializer cannot write
    /// or read it through the base type.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SequenceEventXML))]
    [XmlInclude(typeof(SequenceRepeatEventXML))]
    [XmlInclude(typeof(SequenceWaitEventXML))]
    [XmlInclude(typeof(SequenceNameTagEventXML))]
    [XmlInclude(typeof(SequencePauseEventXML))]
    [XmlType("SequenceElements")]
    public abstract class SequenceEventBaseXML
    {
        public abstract SequenceEventBase CreateSequenceEvent(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, List<DeviceDefinition> devices);

        [XmlAttribute]
        public string Name { get; set; }
        public string Description { get; set; }

        protected SequenceEventBaseXML()
        {
        }
    }
}
