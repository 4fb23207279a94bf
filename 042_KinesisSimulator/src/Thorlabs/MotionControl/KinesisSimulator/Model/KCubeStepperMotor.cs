/*
 * Models a stepper drive cube whose type ID, name and model code come from the constructor, so
 * subclasses fix them per product. The stage ID written into the simulator header is resolved from
 * the channel 0 actuator name, first through a fixed name table and then through the shared
 * DeviceSettings collection. UpdateActuator repeats the header and simulation setup when the
 * actuator changes. PID loop parameter writes are wired to DoOnSet, which lets a
 * StepperMotorSimulator simulate the loop mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using DeviceSettings = Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors.DeviceSettings;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeStepperMotor : GenericKCubeMotor
    {
        public int DeviceTypeID { get; }
        public string DeviceTypeName { get; }
        private string _modelCode;
        /// <summary>
        /// Maps actuator names to stage IDs; names found here are resolved without consulting
        /// DeviceSettings.
        /// </summary>
        private readonly Dictionary<string, int> _knownActuators = new Dictionary<string, int>
        {
            { "HS ZST6(B)", 32 },
            { "HS ZST13(B)", 33 },
            { "HS ZST25(B)", 34 },
            { "HS ZST206(B)", 48 },
            { "HS ZST213(B)", 49 },
            { "HS ZST225(B)", 50 },
            { "HS ZFS6(B)", 64 },
            { "HS ZFS13(B)", 65 },
            { "HS ZFS25(B)", 66 },
            { "HS TST 17DRV013 25mm", 80 },
            { "HS TST 17DRV014 50mm", 81 },
            { "HS TST NanoRotator", 112 },
            { "HS TST MVS025", 113 },
            { "PLS2", 114 },
            { "PLS3", 115 },
            { "TST FW103 Filter Wheel", 117 },
        };

        public KCubeStepperMotor(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, 
            long deviceID, string serialNumber, string deviceTypeName, int deviceTypeID, 
            string modelCode, int hardwareRevision)
            : base(definition, MotorTypes.STEPPER_MOTOR, ModelTypes.TCUBE, simulationTypeID, deviceTypeName, deviceID, serialNumber, 1, 1, hardwareRevision)
        {
            _modelCode = modelCode;
            DeviceTypeName = deviceTypeName;
            DeviceTypeID = deviceTypeID;
        }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(Getters.MOT_GET_POTPARAMS, Setters.MOT_SET_POTPARAMS, Requests.MOT_REQ_POTPARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_BUTTONPARAMS, Setters.MOT_SET_BUTTONPARAMS, Requests.MOT_REQ_BUTTONPARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_PID_LOOP_PARAMS, Setters.MOT_SET_PID_LOOP_PARAMS, Requests.MOT_REQ_PID_LOOP_PARAMS, DoOnSet);
        }

        /// <summary>
        /// Resolution order is the fixed table, then the settings entry with this name under the
        /// device whose ID equals DeviceType, then 10. For example, "PLS2" gives 114, and StageIDs
        /// "7,9" gives 7. "abc" fails to parse and falls through to 10, while ",," leaves no
        /// entries, so FirstOrDefault yields 0, not 10. A null name throws from ContainsKey.
        /// </summary>
        private ushort GetStageID(string settingsName)
        {
            if (_knownActuators.ContainsKey(settingsName))
                return (ushort) _knownActuators[settingsName];

            var device = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => (long) item.ID == DeviceType);
            var settings = device?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);
            if (settings != null)
            {
                try
                {
                    // Only the first comma-separated entry is used; a parse failure from
                    // ushort.Parse, such as "70000" overflowing, is swallowed by the empty catch.
                    return settings.StageIDs.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).Select(ushort.Parse).FirstOrDefault();
                }
                catch (Exception){}
            }
            
            return 10;
        }

        protected override bool InitializeSimulators()
        {
            // The stage ID must be resolved before PopulateHeader, which takes it as an argument.
            var stageId = GetStageID(ConstructionDefinition.Channels[0].ActuatorName);

            var sim = new StepperMotorSimulator(DeviceID, DeviceType, 80, this);
            sim.PopulateHeader(80, (uint)DeviceID, _modelCode, 16,
                new DeviceVersion((byte)HardwareVersion, 0, 9), DeviceTypeName, (ushort)HardwareVersion, stageId, 0, 1);
            if (sim.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.Stepper_Trinamics))
                AddSimulation(80, sim);

            return SimulatorCount == 1;
        }

        private bool DoOnSet(byte b, Getters getters)
        {
            if (getters == Getters.MOT_GET_PID_LOOP_PARAMS)
            {
                // A simulator of another type, or none at all, yields false.
                if (GetSimulator(b) is StepperMotorSimulator simulator)
                    return simulator.SimulatePIDLoopMode();
            }

            return false;
        }

        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            if (simulator == null)
                return;

            // The stage ID is recomputed from the new actuator, so the header reflects it before
            // the simulation is reinitialised.
            var stageId = GetStageID(actuator);
            simulator.PopulateHeader(80, (uint)DeviceID, _modelCode, 16,
                new DeviceVersion((byte)HardwareVersion, 0, 9), DeviceTypeName, (ushort)HardwareVersion, stageId, 0, 1);
            ConstructionDefinition.Channels[0].ActuatorName = actuator;
            simulator.InitializeSimulation(DeviceID, actuator, MotorSimulator.MotorVersion.Stepper_Trinamics);
        }
    }
}
