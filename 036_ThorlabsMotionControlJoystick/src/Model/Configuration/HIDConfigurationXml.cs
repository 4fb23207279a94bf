/*
 * Defines the XML shape of the HID controller settings. The Configuration root holds the selected
 * product name and a list of Device entries, and each entry holds that device's buttons, analog
 * axes and hats keyed by Usage. HidConfigManager reads and writes this tree with XmlSerializer and
 * copies it to and from live device objects. Members marked XmlAttribute are written as attributes
 * of their element, and the rest become child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Joystick.Model.Configuration
{
    [Serializable]
    [XmlType("Configuration")]
    public class HidConfigurationXml
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. Lists start empty rather than
        /// null, so code can add to them at once.
        /// </summary>
        public HidConfigurationXml()
        {
            SelectedDevice = null;

            Devices = new List<HidDeviceXml>();
        }

        /// <summary>
        /// Product name of the chosen device. HidConfigManager matches it against
        /// HidDeviceXml.Product.
        /// </summary>
        public String SelectedDevice { get; set; }

        public List<HidDeviceXml> Devices { get; set; }
    }

    [Serializable]
    [XmlType("Device")]
    public class HidDeviceXml
    {
        public HidDeviceXml()
        {
            DeviceUsage = 0;
            Product = null;
            Buttons = new List<HidButtonXml>();
            AnalogCtrls = new List<HidAnalogCtrlXml>();
            HatCtrls = new List<HidHatCtrlXml>();
            SelectedMap = null;
        }

        [XmlAttribute]
        public short DeviceUsage { get; set; }

        [XmlAttribute]
        public String Product { get; set; }

        /// <summary>
        /// Name of the chosen connection map for this device. HidConnectionManager stores maps by
        /// product and name.
        /// </summary>
        public String SelectedMap { get; set; }

        public List<HidButtonXml> Buttons { get; set; }

        public List<HidAnalogCtrlXml> AnalogCtrls { get; set; }

        public List<HidHatCtrlXml> HatCtrls { get; set; }
    }

    [Serializable]
    [XmlType("Button")]
    public class HidButtonXml
    {
        public HidButtonXml()
        {
            Usage = 0;
            Name = null;
        }

        [XmlAttribute]
        public short Usage { get; set; }

        [XmlAttribute]
        public String Name { get; set; }
    }

    [Serializable]
    [XmlType("Analog")]
    public class HidAnalogCtrlXml
    {
        public HidAnalogCtrlXml()
        {
            Usage = 0;
            Name = null;
            NegativePosition = 0;
            CenterPosition = 0;
            PositivePosition = 0;
            Calibrated = false;
            InvertSense = false;
            Damping = 0;
        }

        [XmlAttribute]
        public short Usage { get; set; }

        [XmlAttribute]
        public String Name { get; set; }

        public Boolean Calibrated { get; set; }

        public Boolean InvertSense { get; set; }

        /// <summary>
        /// DeadZone and Resolution are not set in the constructor, so both default to 0.
        /// </summary>
        public short DeadZone { get; set; }

        public short Resolution { get; set; }

        public short Damping { get; set; }

        public int NegativePosition { get; set; }

        public int CenterPosition { get; set; }

        public int PositivePosition { get; set; }

        /// <summary>
        /// The constructor leaves this null. XmlSerializer leaves out the element while it is null.
        /// </summary>
        public HIDCustomCalibration CustomCalibration { get; set; }
    }

    [Serializable]
    [XmlType("Hat")]
    public class HidHatCtrlXml
    {
        public HidHatCtrlXml()
        {
            Usage = 0;
            Name = null;
            UseAsButtons = false;
        }

        [XmlAttribute]
        public short Usage { get; set; }

        [XmlAttribute]
        public String Name { get; set; }

        public bool UseAsButtons { get; set; }
    }
}
