/*
 * Holds the XML form of a device event, which is a named group of per-device action sequences. The
 * parameterless constructor lets XmlSerializer build it. The second constructor converts a runtime
 * event, and CreateSequenceEvent turns it back into one. MergeEvent folds a second event into this
 * one and asks a caller-supplied callback how to settle devices that appear in both.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    [Serializable]
    [XmlType("Event")]
    public class SequenceEventXML : SequenceEventBaseXML
    {
        public SequenceEventXML()
        {
            this.DeviceSequences = new List<DeviceSequenceXML>();
        }

        /// <summary>
        /// Each device sequence is taken from the entry's Value and saved with the alias that
        /// DeviceDefinition.GetAlias finds for its DeviceReference in deviceDefinitions.
        /// </summary>
        public SequenceEventXML(SequenceEvent sequenceEvent, List<DeviceDefinition> deviceDefinitions)
        {
            this.Name = sequenceEvent.Name;
            this.Description = sequenceEvent.Description;
            this.DeviceSequences = sequenceEvent.DeviceSequences.Select(item => new DeviceSequenceXML(item.Value, DeviceDefinition.GetAlias(deviceDefinitions, item.Value.DeviceReference))).ToList();
        }

        public List<DeviceSequenceXML> DeviceSequences { get; set; }

        public override SequenceEventBase CreateSequenceEvent(Dictionary<DeviceReference, GenericDevice> deviceCollection, List<DeviceDefinition> devices)
        {
            return new SequenceEvent(this, deviceCollection, devices);
        }

        public void MergeEvent(Func<DeviceSequenceXML, DeviceSequenceXML, MergeConfictResult> handleMergeIssues, SequenceEventXML otherEvent)
        {
            // check for common events & devices
            var deviceList = this.DeviceSequences.AsEnumerable().Select(item=>item.DeviceName).ToList();

            // Devices are matched only by DeviceName. The name list is built before anything is
            // added, so devices taken from otherEvent never count as common.
            var commonDevices = otherEvent.DeviceSequences.Where(item => deviceList.Contains(item.DeviceName)).ToList();

            if (commonDevices.Count > 0)
            {
                // we have some device conflicts
                this.DeviceSequences.AddRange(otherEvent.DeviceSequences.Where(item => !deviceList.Contains(item.DeviceName)).ToList());

                foreach (var duplicate in commonDevices)
                {
                    // Find returns the first sequence with that name, and the action lists of that
                    // sequence are changed in place.
                    var original = this.DeviceSequences.Find(item => item.DeviceName == duplicate.DeviceName);

                    var mergeResult = handleMergeIssues(original, duplicate);

                    // UseFirst and any value not listed keep this event's actions unchanged. For
                    // example, with this event's actions [A, B] and the other's [C],
                    // UseFirstBeforeSecond gives [A, B, C] and UseSecondBeforeFirst gives [C, A,
                    // B].
                    switch (mergeResult)
                    {
                        case MergeConfictResult.UseSecond:
                            original.DeviceActions = duplicate.DeviceActions;
                            break;
                        case MergeConfictResult.UseFirstBeforeSecond:
                            original.DeviceActions.AddRange(duplicate.DeviceActions);
                            break;
                        case MergeConfictResult.UseSecondBeforeFirst:
                            original.DeviceActions.InsertRange(0, duplicate.DeviceActions);
                            break;
                        default: break;
                        
                    }
                }
            }
            else
            {
                this.DeviceSequences.AddRange(otherEvent.DeviceSequences);
            }

            // Names are joined only when they differ, so merging "Home" with "Scan" gives "Home +
            // Scan", while "Home" with "Home" stays "Home".
            if (otherEvent.Name != this.Name)
            {
                this.Name += " + " + otherEvent.Name;
            }

            if (otherEvent.Description != this.Description)
            {
                this.Description = "Merged Events";
            }
        }
    }

    /// <summary>
    /// The answer MergeEvent takes from its callback for a device found in both events; UseFirst
    /// has no case of its own there and leaves the first event's actions unchanged.
    /// </summary>
    public enum MergeConfictResult
    {
        UseFirst,
        UseSecond,
        UseFirstBeforeSecond,
        UseSecondBeforeFirst
    }
}
