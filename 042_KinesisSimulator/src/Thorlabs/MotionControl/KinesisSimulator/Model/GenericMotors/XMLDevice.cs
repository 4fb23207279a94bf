/*
 * Describes one device entry for XML serialization as a Device element, with its settings written
 * as attributes. The two value constructors set the defaults (channel 1, load and full display on,
 * index int.MaxValue), while the copy constructor takes all five values from the source.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    [Serializable]
    [XmlType("Device")]
    public class XMLDevice
    {
        public XMLDevice()
        {
            Channel = 1;
            Load = true;
            DisplayFull = true;
            Index = int.MaxValue;
        }

        public XMLDevice(XMLDevice source)
        {
            Copy(source);
        }

        /// <summary>
        /// Overwrites all five properties from the source; a null source throws
        /// NullReferenceException when its first property is read.
        /// </summary>
        public void Copy(XMLDevice source)
        {
            SerialNo = source.SerialNo;
            Channel = source.Channel;
            Load = source.Load;
            DisplayFull = source.DisplayFull;
            Index = source.Index;
        }

        public XMLDevice(string serialNo, short channel = 1)
        {
            SerialNo = serialNo;
            Channel = channel;
            Load = true;
            DisplayFull = true;
            Index = int.MaxValue;
        }


        [XmlAttribute]
        public short Channel { get; set; }

        [XmlAttribute]
        public string SerialNo { get; set; }


        /// <summary>
        /// With DefaultValue(true), XmlSerializer leaves the attribute out when it is true; reading
        /// back uses the constructor's true when the attribute is absent.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Load { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool DisplayFull { get; set; }
        
        [XmlAttribute]
        public Int32 Index { get; set; }
    }
}
