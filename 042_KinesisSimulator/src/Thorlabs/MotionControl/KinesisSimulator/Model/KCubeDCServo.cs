/*
 * Simulated single-channel K-Cube DC servo drive whose motor simulator header carries a stage ID
 * worked out from the chosen actuator. GetStageID finds that ID by checking a built-in name table
 * first and then the shared DeviceSettings XML collection. Before that lookup, both
 * InitializeSimulators and UpdateActuator replace a child actuator name with the parent settings
 * name the XML gives it. InitializeSimulators registers one DCMotorSimulator at key 0x50.
 * UpdateActuator later refreshes that simulator's header and simulation in place, and records the
 * new actuator name in the construction definition.
 */
using System.Linq;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeDCServo : GenericKCubeMotor
    {
        public static int DeviceTypeID => 27;
        public static string DeviceTypeName => "KDC101 DC Servo Drive";

        /// <summary>
        /// Actuator names with fixed stage IDs; a name found here skips the XML lookup entirely.
        /// Matching uses the dictionary's default case-sensitive comparison, so a differently cased
        /// name falls through to the XML path.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, int> _knownActuators = new System.Collections.Generic.Dictionary<string, int>
        {
            {"Z606", 2},
            {"Z612", 3},
            {"Z625", 4},
            {"CR1-Z6", 5},
            {"PRM1-Z8", 6},
            {"MTS25-Z8", 7},
            {"MTS50-Z8", 8},
            {"Z825", 9},
            {"Z812", 10},
            {"Z806", 11},
            {"CR1-Z7", 12},
            {"PRMTZ8", 13},
            {"PY004Z8 Yaw", 14},
            {"PY004Z8 Pitch", 15},
            {"GNL10-Z8", 16},
            {"GNL18-Z8", 17},
            {"MGS60", 18},
            {"MGS80", 19},
            {"T25X", 20},
            {"Z906", 21},
            {"Z912", 22},
            {"Z925", 23}
        };

        public KCubeDCServo (
            ConstructionDefinition definition, 
            GenericDeviceBase.LookupID simulationTypeID, 
            long deviceID, 
            string serialNumber,
            int hardwareVersion) 
            : base(definition, DeviceConstants.MotorTypes.DC_MOTOR, DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, hardwareVersion)
        {
        }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceConstants.Setters.MOT_SET_POWERPARAMS, DeviceConstants.Requests.MOT_REQ_POWERPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_JOGPARAMS_BLASH, DeviceConstants.Setters.MOT_SET_JOGPARAMS_BLASH, DeviceConstants.Requests.MOT_REQ_JOGPARAMS_BLASH);
        }

        /// <summary>
        /// A name found in the table returns its value. Otherwise the result is 10, unless XML
        /// settings with this name exist for the device type. In that case a non-empty StageIDs
        /// string yields its first comma-separated number, and a null or empty one yields 1. For
        /// example, "7,9" gives 7 and ",4" gives 4, while "," splits to nothing and FirstOrDefault
        /// gives 0.
        /// </summary>
        private ushort GetStageID(string settingsName)
        {
            if (_knownActuators.ContainsKey(settingsName))
                return (ushort) _knownActuators[settingsName];

            // Default actuator type, also use this if we didn't find matching device or settings in the xml
            ushort stageID = 10;

            var xmlDevice = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => (long) item.ID == DeviceType);
            var xmlSettings = xmlDevice?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (xmlSettings != null)
            {
                // If parsing the first entry throws, for instance on "7a,9" or on "70000", which
                // is too large for ushort, stageID is not reassigned and keeps 10.
                try
                {
                    if (xmlSettings.StageIDs != null && xmlSettings.StageIDs.Length != 0)
                        stageID = xmlSettings.StageIDs.Split(new[] {','}, System.StringSplitOptions.RemoveEmptyEntries).Select(ushort.Parse).FirstOrDefault();
                    else
                        stageID = 1;
                }
                catch (System.Exception)
                {
                    ;
                }
            }
            return stageID;
        }

        protected override bool InitializeSimulators()
        {
            // Read first so a parent redirection can replace it; InitializeSimulation below still
            // receives the original name from Channels[0].
            string settingsName = ConstructionDefinition.Channels[0].ActuatorName;

            // See if our actuator is a child setting of a "parent" actuator which specifies a common settings file set:
            var xmlDevice = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => (long) item.ID == DeviceTypeID);
            var xmlSettings = xmlDevice?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            // Only one level of redirection is followed, because GetStageID looks up the parent
            // name without checking its Settings again.
            if (xmlSettings?.Settings != null)
                settingsName = xmlSettings.Settings;

            ushort stageID = GetStageID(settingsName);

            // There is no separate CoreDeviceSimulator here: the DC motor simulator itself sits at
            // key 0x50, so success means exactly one registered simulator.
            var motorSimulator = new DCMotorSimulator(DeviceID, DeviceType, 0x50, this);
            // The resolved stage ID goes into the header, which is filled before
            // InitializeSimulation as in the other devices.
            motorSimulator.PopulateHeader(0x50, (uint)DeviceID, "KDC101", 0x10,
                                               new DeviceVersion((byte)HardwareVersion, 2,2), DeviceTypeName,
                                               (ushort)HardwareVersion, 0, stageID, 1);
            if (motorSimulator.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                AddSimulation(0x50, motorSimulator);

            return SimulatorCount == 1;
        }

        /// <summary>
        /// A null simulator is ignored. Otherwise the stage ID is resolved as in
        /// InitializeSimulators, the header is rewritten with version fields 0,0 instead of 2,2,
        /// the new name is stored and the simulation is re-initialized. The result of
        /// InitializeSimulation is not checked, and the simulator is not added again here.
        /// </summary>
        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            if (simulator == null)
                return;

            // As in initial setup, a child setting takes the stage ID of its parent name.
            string settingsName = actuator;
            var xmlDevice = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => (long) item.ID == DeviceTypeID);
            var xmlSettings = xmlDevice?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (xmlSettings?.Settings != null)
                settingsName = xmlSettings.Settings;
            ushort stageID = GetStageID(settingsName);

            simulator.PopulateHeader(
                0x50, 
                (uint)DeviceID, 
                "KDC101",
                0x10,
                new DeviceVersion((byte)HardwareVersion,0, 0), 
                DeviceTypeName,
                (ushort)HardwareVersion,
                0,
                stageID,
                1);

            // Stored before re-initializing, so Channels[0] reflects the actuator now in use for
            // any later reads of the construction definition.
            ConstructionDefinition.Channels[0].ActuatorName = actuator;
            simulator.InitializeSimulation(DeviceID, actuator, MotorSimulator.MotorVersion.DCMotor);
        }
    }
}
