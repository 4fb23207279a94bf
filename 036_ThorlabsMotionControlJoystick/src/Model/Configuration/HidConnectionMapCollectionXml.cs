/*
 * Serializable XML root that holds a list of connection maps. The constructor creates an empty
 * list, so Maps is not null before or after deserialization.
 */
namespace Thorlabs.MotionControl.Joystick.Model.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType("ConnectionMapCollection")]
    public class HidConnectionMapCollectionXml
    {
        public HidConnectionMapCollectionXml()
        {
            Maps = new List<HidConnectionMapXml>();
        }

        public List<HidConnectionMapXml> Maps { get; set; }
    }
}
