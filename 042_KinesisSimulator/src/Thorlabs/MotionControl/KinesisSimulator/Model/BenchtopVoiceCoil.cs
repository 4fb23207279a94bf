/*
 * Simulates a one-channel benchtop voice-coil controller as a DC motor with a single simulator at
 * address 0x50. InitializeCommandHandlers adds jog, velocity and scan-parameter messages, and
 * sends scan-parameter sets on to the simulator through DoOnSet. InitializeSimulators and
 * UpdateActuator both look up the actuator name in the device settings file, where it may be
 * replaced by another settings name. They turn that name into a stage ID with GetStageID, fill the
 * simulator header with it and start the simulation. UpdateActuator also stores the new actuator
 * name in channel 0 of the construction definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class BenchtopVoiceCoil : GenericKCubeMotor
    {
        #region TypeID
        public static int DeviceTypeID => 100;
        public static string DeviceTypeName => "BVC101 Voice Coil Controller";
        /// <summary>
        /// Actuator names mapped straight to stage IDs. This table is checked before the settings
        /// file, so "BVC75" gives 2 whatever the file says.
        /// </summary>
        private readonly Dictionary<string, int> _knownActuators = new Dictionary<string, int>
        {
            {"BVC50", 1},
            {"BVC75", 2},
            {"BVC100", 3}
        };
        #endregion

        public BenchtopVoiceCoil(ConstructionDefinition definition,
                                GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(definition, DeviceConstants.MotorTypes.DC_MOTOR, DeviceConstants.ModelTypes.BENCHTOP, simulationTypeID,
            DeviceTypeName, deviceID, serialNumber, 1, 1, 0)
        {
            APTFormat = false;
        }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            AddGetterSetterWithChannel(Getters.MOT_GET_JOGPARAMS, Setters.MOT_SET_JOGPARAMS, Requests.MOT_REQ_JOGPARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_VELPARAMS, Setters.MOT_SET_VELPARAMS, Requests.MOT_REQ_VELPARAMS);
            // Only the scan parameters get a callback, so a scan-parameter set also reaches the
            // simulator; jog and velocity sets just store their values.
            AddGetterSetterWithChannel(Getters.MOT_GET_SCANPARAMS, Setters.MOT_SET_SCANPARAMS, Requests.MOT_REQ_SCANPARAMS, DoOnSet);
        }

        /// <summary>
        /// Returns true only for a scan-parameter set whose target address resolves to a
        /// BVCSimulator, and then passes on whatever UpdateScanMode returns; any other message or
        /// simulator type gives false.
        /// </summary>
        private bool DoOnSet(byte b, Getters getters)
        {
            if (getters == Getters.MOT_GET_SCANPARAMS && GetSimulator(b) is BVCSimulator simulator)
            {
                return simulator.UpdateScanMode();
            }
            return false;
        }

        /// <summary>
        /// Finds the stage ID in a fixed order: the known-actuator table, then the first
        /// comma-separated stage ID of the matching settings entry for this device type, else 10.
        /// Select is lazy, so FirstOrDefault parses only the first entry: "12,x" gives 12, but
        /// "x,12" throws a FormatException that is caught, giving 10. A string with no entries,
        /// such as ",", gives 0.
        /// </summary>
        private ushort GetStageID(string settingsName)
        {
            if (_knownActuators.ContainsKey(settingsName))
                return (ushort)_knownActuators[settingsName];

            // DeviceType returns DeviceTypeID, so this searches the same device entry (ID 100)
            // that the other lookups use.
            XmlDeviceType deviceOnFile = Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors.DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => item.ID == DeviceType);
            XmlSettingsType settingsOnFile = deviceOnFile?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (settingsOnFile != null)
            { 
                try
                {
                    var stageIDs = settingsOnFile.StageIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(ushort.Parse);                    
                    return stageIDs.FirstOrDefault();
                }
                catch (Exception) { }
            }
            // Used when no table entry or settings entry matches, or when parsing the first stage
            // ID fails.
            return 10;
        }

        protected override bool InitializeSimulators()
        {
            // A non-null Settings value on the matching entry redirects the stage-ID lookup to
            // that other settings name.
            var settingsName = ConstructionDefinition.Channels[0].ActuatorName;
            var deviceOnFile = Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors.DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => item.ID == DeviceTypeID);
            var settingsOnFile = deviceOnFile?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (settingsOnFile?.Settings != null)
                settingsName = settingsOnFile.Settings;
            var stageID = GetStageID(settingsName);

            // The simulator is built, given a header and registered at the same address, 0x50,
            // that the header and AddSimulation use.
            var motor = new BVCSimulator(DeviceID, DeviceType, 0x50, this);
            motor.PopulateHeader(
                0x50,
                (uint)DeviceID,
                "BVC101",
                16,
                new DeviceVersion((byte)HardwareVersion,0,0),
                DeviceTypeName,
                (ushort)HardwareVersion,
                0x00,
                stageID,
                1);

            // The simulation starts with the actuator name as configured, not the redirected
            // settings name that was used only for the stage ID.
            if (motor.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors.MotorSimulator.MotorVersion.DCMotor))
            {
                AddSimulation(0x50, motor);
            }
            // Success means exactly one simulator was registered; if InitializeSimulation fails,
            // nothing is added and this returns false.
            return SimulatorCount == 1;
        }

        /// <summary>
        /// Rebuilds the header and simulation for a new actuator, using the same name-to-stage-ID
        /// lookup as InitializeSimulators; a null simulator leaves everything unchanged.
        /// </summary>
        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            if (simulator == null)
                return;

            var settingsName = actuator;
            var deviceOnFile = Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors.DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => item.ID == DeviceTypeID);
            var settingsOnFile = deviceOnFile?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (settingsOnFile?.Settings != null)
                settingsName = settingsOnFile.Settings;
            var stageID = GetStageID(settingsName);

            simulator.PopulateHeader(
                0x50,
                (uint)DeviceID,
                "BVC101",
                16,
                new DeviceVersion((byte)HardwareVersion,0,0),
                DeviceTypeName,
                (ushort)HardwareVersion,
                0x00,
                stageID,
                1);

            // The new name is written into channel 0 before the simulation is set up again. The
            // result of InitializeSimulation is ignored, so the name stays changed even if that
            // step fails.
            ConstructionDefinition.Channels[0].ActuatorName = actuator;
            simulator.InitializeSimulation(DeviceID, actuator, Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors.MotorSimulator.MotorVersion.DCMotor);
        }
    }
}
