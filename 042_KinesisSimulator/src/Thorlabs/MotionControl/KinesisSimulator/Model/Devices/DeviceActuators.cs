/*
 * Supplies the actuator or stage names offered for a simulated device type. One shared instance
 * holds a fixed table keyed by device type ID. GetActuatorNames looks there first and, when the
 * type has no fixed entry, falls back to the device settings loaded from XML, narrowed by stage ID
 * for one device type and sorted by name. Callers reach the instance through Instance, since the
 * constructor is private.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.Devices
{
    using System.Collections.Generic;
    using System.Linq;

    using Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless;
    using static Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopPrecisionPiezo;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
    using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;

    public class DeviceActuators
    {
        /// <summary>
        /// Created lazily by Instance and then reused for the rest of the process.
        /// </summary>
        private static DeviceActuators _instance;

        /// <summary>
        /// Maps a device type ID to the fixed stage names for that type. The two precision piezo
        /// entries differ: the 001 model gets every stage definition except PGM1S, while the 102
        /// model gets all of them.
        /// </summary>
        private readonly Dictionary<int, List<string>> _fixedStages = new Dictionary<int, List<string>>
                                                                         {
                                                                             { BenchtopBrushlessBBD203.DeviceTypeID, new List<string> { "DDR100", "DDR100/M", "DDS220", "DDS220/M", "DDS300", "DDS300/M", "DDS600", "DDS600/M", "MLS203 X", "MLS203 Y" } },
                                                                             { 103, new List<string> { "DDR100", "DDR100/M", "DDS220", "DDS220/M", "DDS300", "DDS300/M","DDS600", "DDS600/M", "MLS203 X", "MLS203 Y" } },
                                                                             { KCubeBrushlessMotor.DeviceTypeID, new List<string> { "DDR05", "DDR05/M", "DDR25", "DDR25/M", "DDS050", "DDS050/M", "DDS100", "DDS100/M", "DDSM50", "DDSM50/M", "DDSM100", "DDSM100/M" } },
                                                                             { TCubeBrushlessMotor.DeviceTypeID, new List<string> { "DDR05", "DDR05/M", "DDR25", "DDR25/M", "DDS050", "DDS050/M", "DDS100", "DDS100/M", "DDSM50", "DDSM50/M", "DDSM100", "DDSM100/M" } },
                                                                             { TCubeInertialMotor.DeviceTypeID, new List<string> { "Inertial Motor" }},
                                                                             { KCubeInertialMotor_4Ch.DeviceTypeID, new List<string> { "Inertial Motor" } },
                                                                             { KCubeInertialMotor_1Ch.DeviceTypeID, new List<string> { "Inertial Motor" } },
                                                                             { TDIEngine.DeviceTypeID, new List<string>{ "DDR100", "DDR100/M", "DDS220", "DDS220/M", "DDS300", "DDS300/M","DDS600", "DDS600/M", "MLS203 X", "MLS203 Y" } },
                                                                             { TCubeTEC.DeviceTypeID, TCubeTEC.KnownActuators.Keys.ToList() },
                                                                            { BenchtopPrecisionPiezo001.DeviceTypeID, BenchtopPrecisionPiezo.StageDefinitions.Where(item => item.Value != BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S).Select(item => item.Key).ToList() },
                                                                            { BenchtopPrecisionPiezo102.DeviceTypeID, BenchtopPrecisionPiezo.StageDefinitions.Keys.ToList() },
                                                                         };

        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the instance exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// creating one.
        /// </summary>
        public static DeviceActuators Instance()
        {
            if (_instance == null)
            {
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new DeviceActuators();
                    }
                }
            }
            return _instance;
        }

        private DeviceActuators()
        {
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that changes it changes the
        /// table. An unknown type gets a new empty list rather than null.
        /// </summary>
        public List<string> GetFixedStages(int deviceType)
        {
            if (_fixedStages.ContainsKey(deviceType))
            {
                return _fixedStages[deviceType];
            }
            return new List<string>();
        }

        public List<string> GetActuatorNames(GenericDeviceBase.LookupID deviceType)
        {
            List<string> actuators = GetFixedStages(deviceType.DeviceID);
            // A type with no fixed entry comes back as an empty list, which sends the lookup on to
            // the XML settings.
            if (actuators == null || actuators.Count == 0)
            {
                // If the settings are not loaded, or the type is not listed there, the empty list
                // from GetFixedStages is returned unchanged.
                if (DeviceSettings.Instance.DevicesLoaded)
                {
                    var xmlDeviceType = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => item.ID == deviceType.DeviceID);
                    if (xmlDeviceType != null)
                    {
                        var actuatorNames = xmlDeviceType.DeviceSettings.ToList();
                        if (deviceType.DeviceID == LabJack050.DeviceTypeID)
                        {
                            // Item index 0 keeps entries whose StageIDs is "50", and any other
                            // index keeps those with "150"; for example, ItemIndex 2 filters on
                            // "150".
                            var stageID = (deviceType.ItemIndex == 0) ? "50" : "150";
                            actuatorNames = actuatorNames.Where( item => item.StageIDs == stageID).ToList();
                        }

                        // Only the names are kept, sorted in default string order, so the result
                        // does not depend on their order in the XML.
                        actuators = actuatorNames.Select(item => item.Name).OrderBy(item => item).ToList();
                    }
                }
            }
            return actuators;
        }
        private static object _instanceLock = new object();
    }
}
