/*
 * Maps the layout of the default settings XML file for XmlSerializer. The SettingsCollection root
 * holds a Devices list of DeviceType elements, each listing DeviceSettingsType entries, and a
 * DeviceSettingsList of DeviceSettingsDefinition elements. Those definitions carry their values in
 * named section elements. Entries and definitions sit in separate lists and are tied only by name
 * strings. IUnknownAttributeHandler is a callback contract for attributes that no property maps.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.GenericMotorUI.Models.Settings
{
    /// <summary>
    /// Told of the attributes of the settings file that no property takes.
    /// </summary>
    public interface IUnknownAttributeHandler
    {
        /// <summary>
        /// Receives the name and raw text value of each unmapped attribute.
        /// </summary>
        void OnUnknownAttributeFound(string name, string value);
    }

    /// <summary>
    /// The default settings file: the settings each device type offers, and the settings
    /// definitions they name.
    /// </summary>
    [XmlRoot("SettingsCollection")]
    public class XmlSettingsCollection
    {
        /// <summary>
        /// The lists start empty, so a file without Devices or DeviceSettingsList leaves an empty
        /// list rather than null.
        /// </summary>
        [XmlArray("Devices"), XmlArrayItem("DeviceType")]
        public List<XmlDeviceType> Devices { get; set; } = new List<XmlDeviceType>();

        [XmlArray("DeviceSettingsList"), XmlArrayItem("DeviceSettingsDefinition")]
        public List<XmlDeviceSettings> DeviceSettingsList { get; set; } = new List<XmlDeviceSettings>();
    }

    public class XmlDeviceType
    {
        /// <summary>
        /// ID and Name are attributes of DeviceType. A missing ID deserializes as 0.
        /// </summary>
        [XmlAttribute]
        public int ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The XML names come from these attributes, not from the property name: a DeviceSettings
        /// element holding DeviceSettingsType items.
        /// </summary>
        [XmlArray("DeviceSettings"), XmlArrayItem("DeviceSettingsType")]
        public List<XmlSettingsType> DeviceSettings { get; set; } = new List<XmlSettingsType>();
    }

    /// <summary>
    /// One settings entry of a device type; Settings names the definition when it differs from Name.
    /// </summary>
    public class XmlSettingsType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Settings { get; set; }

        /// <summary>
        /// StageIDs keeps the raw attribute text, and nothing here splits or parses it.
        /// </summary>
        [XmlAttribute]
        public string StageIDs { get; set; }
    }

    /// <summary>
    /// One settings definition; sections missing from the file are null.
    /// </summary>
    public class XmlDeviceSettings
    {
        /// <summary>
        /// The section classes carry no XML attributes, so each property is read from a child
        /// element of the same name. An element missing from a present section leaves its field at
        /// 0.
        /// </summary>
        public class HomeSection
        {
            public short HomeDir { get; set; }
            public short HomeLimitSwitch { get; set; }
            /// <summary>
            /// Text that does not parse as the property's numeric type makes deserialization fail.
            /// </summary>
            public decimal HomeVel { get; set; }
        }

        public class JogSection
        {
            public short JogMode { get; set; }
            public short JogStopMode { get; set; }
            public decimal JogStepSize { get; set; }
            public decimal JogMinVel { get; set; }
            public decimal JogMaxVel { get; set; }
            public decimal JogAccn { get; set; }
        }

        public class ControlSection
        {
            public decimal DefMinVel { get; set; }
            public decimal DefMaxVel { get; set; }
            public decimal DefAccn { get; set; }
        }

        public class LimitsSection
        {
            public short CWHardLimit { get; set; }
            public short CCWHardLimit { get; set; }
            public decimal CWSoftLimit { get; set; }
            public decimal CCWSoftLimit { get; set; }
            public short SoftLimitMode { get; set; }
        }

        public class MiscSection
        {
            public decimal BacklashDist { get; set; }
            public int MoveFactor { get; set; }
            public int RestFactor { get; set; }
        }

        public class PhysicalSection
        {
            public short DirSense { get; set; }
            public decimal MinPos { get; set; }
            public decimal MaxPos { get; set; }
            public decimal Pitch { get; set; }
            public decimal StepsPerRev { get; set; }
            public decimal GearboxRatio { get; set; }
        }

        public class PotentiometerSection
        {
            public int PotZeroWnd { get; set; }
            public int PotWnd1 { get; set; }
            public int PotWnd2 { get; set; }
            public int PotWnd3 { get; set; }
            public decimal PotVel1 { get; set; }
            public decimal PotVel2 { get; set; }
            public decimal PotVel3 { get; set; }
            public decimal PotVel4 { get; set; }
        }

        public class ButtonsSection
        {
            public short ButtonMode { get; set; }
            public decimal ButtonPos1 { get; set; }
            public decimal ButtonPos2 { get; set; }
        }

        /// <summary>
        /// The element names nest as DCServo inside DCServo, because the section and one of its
        /// fields share that name.
        /// </summary>
        public class DCServoSection
        {
            public int DCServo { get; set; }
            public int DCProp { get; set; }
            public int DCInt { get; set; }
            public int DCDiff { get; set; }
            public int DCIntLim { get; set; }
        }

        /// <summary>
        /// Name is an attribute. AxisID and the sections are child elements named after their
        /// properties.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// AxisID defaults to 0 when its element is absent, which reads the same as an explicit 0.
        /// </summary>
        public int AxisID { get; set; }
        public HomeSection Home { get; set; }
        public JogSection Jog { get; set; }
        public ControlSection Control { get; set; }
        public LimitsSection Limits { get; set; }
        public MiscSection Misc { get; set; }
        public PhysicalSection Physical { get; set; }
        public PotentiometerSection Potentiometer { get; set; }
        public ButtonsSection Buttons { get; set; }
        public DCServoSection DCServo { get; set; }
    }
}
