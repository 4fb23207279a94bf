/*
 * Simulates a single-channel DC servo T-Cube whose reported stage ID depends on the configured
 * actuator. The actuator name is first redirected once through the shared DeviceSettings
 * collection to a settings name. GetStageID then resolves that settings name to a stage ID. The
 * resulting ID is written into both the core and channel 1 motor headers, while the motor itself
 * is initialised with the unredirected actuator name. UpdateActuator repeats the same resolution
 * when the actuator changes on an existing simulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class TCubeDCServo : GenericMotorDevice
    {
        /// <summary>
        /// Lookup keys must match exactly, since the default comparer is ordinal and
        /// case-sensitive. For example, "Z825" gives stage ID 9, but "z825" misses and falls
        /// through to the settings search.
        /// </summary>
        private readonly Dictionary<string, int> _knownActuators = new Dictionary<string, int>
        {
            { "Z606", 2 },
            { "Z612", 3 },
            { "Z625", 4 },
            { "CR1-Z6", 5 },
            { "PRM1-Z8", 6 },
            { "MTS25-Z8", 7 },
            { "MTS50-Z8", 8 },
            { "Z825", 9 },
            { "Z812", 10 },
            { "Z806", 11 },
            { "CR1-Z7", 12 },
            { "PRMTZ8", 13 },
            { "PY004Z8 Yaw", 14 },
            { "PY004Z8 Pitch", 15 },
            { "GNL10-Z6", 16 },
            { "GNL18-Z6", 17 },
            { "MGS60", 18 },
            { "MGS80", 19 },
            { "T25X", 20 },
            { "Z906", 21 },
            { "Z912", 22 },
            { "Z925", 23 }
        };

        public static int DeviceTypeID => (int) DeviceConstants.DeviceTypeIDs.T_CUBE_DC_SERVO;
        public static string DeviceTypeName => "TDC001 DC Servo Drive";

        public TCubeDCServo(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) :
            base(definition, DeviceConstants.MotorTypes.DC_MOTOR,
                 DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber,
                 (int)DeviceConstants.NumMotors.SINGLE_CHANNEL, 1, 1)
        { }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_PMDSTAGEID, DeviceConstants.Setters.MOT_SET_PMDSTAGEID, DeviceConstants.Requests.MOT_REQ_PMDSTAGEID);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_PMDSTAGEAXISPARAMS, DeviceConstants.Setters.MOT_SET_PMDSTAGEAXISPARAMS, DeviceConstants.Requests.MOT_REQ_PMDSTAGEAXISPARAMS);
        }

        /// <summary>
        /// Resolves a stage ID in three tiers. It checks the built-in table first, then the
        /// StageIDs of the matching settings entry, and finally falls back to 10.
        /// </summary>
        private ushort GetStageID(string settingsName)
        {
            // This tier wins over the settings collection. A name present in both always takes the
            // table value.
            if (_knownActuators.ContainsKey(settingsName))
                return (ushort)_knownActuators[settingsName];

            // Filters on DeviceType, which returns DeviceTypeID, so this finds the same entry the
            // callers look up.
            var device = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => item.ID == DeviceType);
            var settings = device?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (settings != null)
            {
                try
                {
                    // FirstOrDefault on the lazy sequence parses only the first entry. For
                    // example, "12,13" gives 12. A string with no entries after dropping empties,
                    // such as ",,", yields 0 rather than the fallback. A non-numeric first entry
                    // throws and is caught below.
                    var stageId = settings.StageIDs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                                          .Select(ushort.Parse)
                                                          .FirstOrDefault();

                    return stageId;
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            
            // Reached when the name is unknown, no settings entry matches, or parsing threw.
            return 10;
        }

        protected override bool InitializeSimulators()
        {
            // Initialisation always uses the channel 0 actuator name as its starting point.
            var settingsName = ConstructionDefinition.Channels[0].ActuatorName;

            var dtypeDefinition = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => item.ID == DeviceTypeID);
            var dsettingsDefinition = dtypeDefinition?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            // Follows only one level of redirection. If the entry named by the actuator has a
            // non-null Settings value, that value replaces the name used for the stage ID lookup.
            // Otherwise the actuator name itself is used.
            if (dsettingsDefinition?.Settings != null)
            {
                settingsName = dsettingsDefinition.Settings;
            }
            var stageID = GetStageID(settingsName);
            
            CoreDeviceSimulator cds = new CoreDeviceSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.SOURCE_PC, this);
            // The firmware minor field is 5 here, where the other devices use 1.
            cds.PopulateHeader((byte)DeviceConstants.IDConstants.SOURCE_PC, (uint)DeviceID,
                               "TDC001", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 5), DeviceTypeName,
                               (ushort)HardwareVersion, 0, stageID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            if (cds.InitializeSimulation(DeviceID)) AddSimulation((byte)DeviceConstants.IDConstants.SOURCE_PC, cds);

            // Motor Channel 1 Handler
            var motor = new DCMotorSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.CHANNEL_1, this);
            motor.PopulateHeader((byte)DeviceConstants.IDConstants.CHANNEL_1, (uint)DeviceID,
                                 "TDC001", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 5), DeviceTypeName,
                                 (ushort)HardwareVersion, 0, stageID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            // The motor gets the original actuator name, not the redirected settings name. Only
            // the header stage ID follows the redirection.
            if (motor.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.DCMotor)) AddSimulation((byte)DeviceConstants.IDConstants.CHANNEL_1, motor);

            // The result is true only when both the core and motor simulators initialised and were
            // added.
            return SimulatorCount == 2;
        }

        /// <summary>
        /// As in initialisation, the stage ID follows one level of settings redirection.
        /// </summary>
        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            // A null simulator leaves the stored actuator name untouched.
            if (simulator == null)
                return;

            var settingsName = actuator;
            var dtypeDefinition = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => item.ID == DeviceTypeID);
            var dsettingsDefinition = dtypeDefinition?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (dsettingsDefinition?.Settings != null)
            {
                settingsName = dsettingsDefinition.Settings;
            }
            var stageId = GetStageID(settingsName);

            // Only the stage ID can differ from the header written at initialisation. All other
            // fields are rebuilt identically.
            simulator.PopulateHeader((byte)DeviceConstants.IDConstants.CHANNEL_1, (uint)DeviceID,
                                    "TDC001", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 5), DeviceTypeName,
                                    (ushort)HardwareVersion, 0, stageId, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            // The new name is recorded so a later InitializeSimulators call starts from this
            // actuator.
            ConstructionDefinition.Channels[0].ActuatorName = actuator;
            // Reinitialises in place. The success flag is ignored, and SimulatorCount is not
            // changed.
            simulator.InitializeSimulation(DeviceID, actuator, MotorSimulator.MotorVersion.DCMotor);
        }
    }
}
