/*
 * XML element for one connection map. Product and Name are written as attributes and the
 * connections as child elements, and the list starts empty rather than null.
 */
namespace Thorlabs.MotionControl.Joystick.Model.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType("ConnectionMap")]
    public class HidConnectionMapXml
    {
        public HidConnectionMapXml()
        {
            Connections = new List<HidConnectionXml>(); 
        }

        [XmlAttribute]
        public string Product { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public List<HidConnectionXml> Connections { get; set; }
    }
}
