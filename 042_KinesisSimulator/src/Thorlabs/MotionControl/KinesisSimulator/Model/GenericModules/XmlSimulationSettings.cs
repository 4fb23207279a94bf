/*
 * Defines the XML shape of a saved simulation list, and a process-wide SimulationSettings
 * singleton that holds one such collection. The singleton loads the default file from the
 * application settings folder when it is first used. LoadXML replaces the collection from another
 * file, and the save methods write it back with XmlSerializer. DeviceManager fills the collection
 * before saving and reads it through SimulationCollection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    [Serializable]
    [XmlType("Actuators")]
    public class XmlActuator
    {
        [XmlAttribute]
        public string ActuatorName {get;set;}
    }

    [Serializable]
    [XmlType("Simulation")]
    public class XmlSimulation
    {
        public XmlSimulation()
        {
            // HardwareVersion starts at 1 so that it matches its DefaultValue.
            Actuators = new List<XmlActuator>();
            HardwareVersion = 1;
        }

        [XmlAttribute]
        public int DeviceType { get; set; }

        [XmlAttribute]
        public long ID { get; set; }

        [XmlAttribute]
        public string SerialNo { get; set; }

        public List<XmlActuator> Actuators { get; set; }

        /// <summary>
        /// With DefaultValue(1), XmlSerializer leaves the attribute out when the value is 1, and a
        /// missing attribute reads back as the constructor's 1.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(1)]
        public int HardwareVersion { get; set; }

        /// <summary>
        /// XmlSerializer writes no attribute when ComSpec is null or equal to the empty-string
        /// default.
        /// </summary>
        [XmlAttribute]
        [DefaultValue("")]
        public string ComSpec { get; set; }
    }

    [Serializable]
    [XmlType("SimulationCollection")]
    public class XmlSimulationCollection
    {
        public XmlSimulationCollection()
        {
            Simulations = new List<XmlSimulation>();
        }

        public List<XmlSimulation> Simulations { get; set; } 
    }

    public class SimulationSettings {
        private static SimulationSettings _instance;
        private static object _instanceLock = new object();

        //fields
        private XmlSimulationCollection _data;

        public static SimulationSettings Instance
        {
            get {

                // This is double-checked locking. Once the instance exists, reads skip the lock,
                // and the second check inside the lock stops two threads from each creating an
                // instance.
                if (_instance == null) {
                    lock (_instanceLock) {
                        if (_instance == null) {
                            _instance = new SimulationSettings();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Simulation list settings
        /// </summary>
        private SimulationSettings()
        {
            // Create data for first time - will create a new one if no settings file found
            _data = new XmlSimulationCollection();

            // Load Simulations XML for first time
            string filename = App.SettingPath("ThorlabsDefaultSimulations.xml");
            // The result is not used, so a missing or unreadable default file leaves the empty
            // collection in place.
            LoadXML(filename);
        }

        #region Load / Save methods

        // Load XML
        public bool LoadXML(string filename)
        {
            // A missing file returns false and keeps the current collection.
            if (!File.Exists(filename))
            {
                return false;
            }

            using (Stream stream = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    var xmlFormatter = new XmlSerializer(typeof(XmlSimulationCollection));
                    // If deserialization throws, _data is never reassigned, so the previous
                    // collection survives.
                    _data = (XmlSimulationCollection)xmlFormatter.Deserialize(stream);
                    // A file that parses but holds no simulations still replaces the collection,
                    // yet this returns false.
                    return SimulationsLoaded;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        // SaveDefaults
        public bool SaveDefaultsSimulations()
        {
            string filename = App.SettingPath("ThorlabsDefaultSimulations.xml");
            return SaveXML(filename);
        }

        // SaveXML
        public bool SaveXML(string filename)
        {
            try
            {
                // FileMode.Create replaces any existing file of that name.
                using (Stream stream = File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
                {
                    var xmlFormatter = new XmlSerializer(typeof(XmlSimulationCollection));
                    xmlFormatter.Serialize(stream, _data);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordWarning(8301, "Error loading synchronization collection", ex);
                return false;
            }
            return true;
        }

        #endregion

        public bool SimulationsLoaded 
        {
            // True only when a collection exists and it holds at least one simulation.
            get { return (_data != null) && (_data.Simulations.Count > 0);}
        }

        public XmlSimulationCollection SimulationCollection
        {
            get { return _data; }
        }
    }
}
