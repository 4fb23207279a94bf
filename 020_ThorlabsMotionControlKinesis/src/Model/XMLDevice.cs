/*
 * Describes one device entry as the application stores it in XML: serial number, channel, whether
 * to load it and show it full size, its position, channel grouping and load flags. Both ways of
 * building an entry set the same defaults, and Copy transfers all eight properties.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.Kinesis.Model {
    /// <summary>
    /// XmlSerializer writes this type as a Device element with each property as an attribute; it
    /// needs the public parameterless constructor.
    /// </summary>
    [Serializable]
    [XmlType("Device")]
    public class XMLDevice {
        /// <summary>
        /// On deserialization these values stay for any attribute missing from the file, so they
        /// should agree with the DefaultValue attributes below, which make XmlSerializer omit an
        /// attribute whose value equals its default when writing.
        /// </summary>
        public XMLDevice() {
            Channel = 1;
            Load = true;
            DisplayFull = true;
            Index = Int32.MaxValue; // no preference for position
            GroupChannels = false;
            LoadError = false;
            FirstLoad = true;
        }

        public XMLDevice(XMLDevice source) {
            Copy(source);
        }

        /// <summary>
        /// Every serialized property is copied here, so a new property must be added here as well
        /// or copies will lose it.
        /// </summary>
        public void Copy(XMLDevice source) {
            SerialNo = source.SerialNo;
            Channel = source.Channel;
            Load = source.Load;
            DisplayFull = source.DisplayFull;
            Index = source.Index;
            GroupChannels = source.GroupChannels;
            LoadError = source.LoadError;
            FirstLoad = source.FirstLoad;
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor, with channel 1 unless a channel
        /// is given.
        /// </summary>
        public XMLDevice(String serialNo, short channel = 1) {
            SerialNo = serialNo;
            Channel = channel;
            Load = true;
            DisplayFull = true;
            Index = Int32.MaxValue; // no preference for position
            GroupChannels = false;
            LoadError = false;
            FirstLoad = true;
        }

        [XmlAttribute]
        public Int16 Channel { get; set; }

        [XmlAttribute]
        public String SerialNo { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public Boolean Load { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public Boolean LoadError { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public Boolean DisplayFull { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public Boolean GroupChannels { get; set; }

        /// <summary>
        /// Has no DefaultValue, so it is always written, including the Int32.MaxValue placeholder.
        /// </summary>
        [XmlAttribute]
        public Int32 Index { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public Boolean FirstLoad { get; set; }
    }
}
