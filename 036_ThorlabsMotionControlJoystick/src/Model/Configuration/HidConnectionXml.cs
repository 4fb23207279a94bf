/*
 * XML element for a single connection that pairs a control key with an action key, both as
 * attributes. Each key defaults to "Disabled" when the XML omits it.
 */
namespace Thorlabs.MotionControl.Joystick.Model.Configuration
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType("Connection")]
    public class HidConnectionXml
    {
        public HidConnectionXml()
        {
            ControlKey = "Disabled";
            ActionKey = "Disabled";
        }

        [XmlAttribute]
        public string ControlKey { get; set; }

        [XmlAttribute]
        public string ActionKey { get; set; }
    }
}
