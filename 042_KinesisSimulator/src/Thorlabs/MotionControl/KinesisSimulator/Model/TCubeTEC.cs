using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// Class representing a simulation of a TTC001 device.
    /// </summary>
    public class TCubeTEC : GenericTECDevice
    {
        /// <summary>
        /// Numeric device type reported by DeviceType; static so it can be read without an
        /// instance.
        /// </summary>
        public static int DeviceTypeID
        {
            get;
        } = 87;

        public static string DeviceTypeName
        {
            get;
        } = "TTC001 TEC Controller";
        /// <summary>
        /// Construct a simulation of a TTC001 instrument.
        /// </summary>
        /// <param name="definition"></param>
        /// <param name="simulationTypeID"></param>
        /// <param name="deviceID"></param>
        /// <param name="serialNumber"></param>
        public TCubeTEC(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) :
            base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber)
        {
            
        }

        /// <summary>
        /// Gets the type of the device. See <see cref="T:Thorlabs.MotionControl.KinesisSimulator.Model.DeviceConstants.DeviceTypeIDs" />.
        /// </summary>
        /// <value>
        /// The type of the device. See <see cref="T:Thorlabs.MotionControl.KinesisSimulator.Model.DeviceConstants.DeviceTypeIDs" />.
        /// </value>
        public override int DeviceType => DeviceTypeID;

        /// <summary>
        /// Initializes the command handlers. See <see cref="P:Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase.CommandActions" />.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Only the base handlers are used; this device adds no commands of its own.
            base.InitializeCommandHandlers();
        }

        /// <summary>
        /// Initializes the simulators. See <see cref="M:Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase.InitializeSimulators" />.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // Default sensor type, kept when the configured actuator name is not in
            // KnownActuators.
            TEC_DeviceTypes setType = TEC_DeviceTypes.TEC_Transducer;
            // Only the first channel of the construction definition is read; it must exist or
            // indexing throws.
            if (KnownActuators.ContainsKey(ConstructionDefinition.Channels[0].ActuatorName))
            {
                setType = KnownActuators[ConstructionDefinition.Channels[0].ActuatorName];
            }
            // A single simulator at address 0x50 serves both the core header and the TEC
            // functions.
            TCubeTECSimulator TCubeTECSimulator = new TCubeTECSimulator(DeviceID, DeviceType, 0x50, this);
            TCubeTECSimulator.PopulateHeader(0x50, (uint)DeviceID, "TTC001", 0x15, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 3);
            if (TCubeTECSimulator.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, setType))
            {
                AddSimulation(0x50, TCubeTECSimulator);
            }

            // Succeeds only when the one simulator was added.
            return SimulatorCount == 1;
        }

        /// <summary>
        /// There is a list of known devices - with their names specified,
        /// this is so you can specify the name in the virtual settings file.
        /// These devices are made known by specifying their strings
        /// and paired enumeration values.
        /// </summary>
        public static readonly Dictionary<string, TEC_DeviceTypes> KnownActuators = new Dictionary<string, TEC_DeviceTypes>
        {
            {EnumAttribute.GetStringValue(TEC_DeviceTypes.TEC_Transducer), TEC_DeviceTypes.TEC_Transducer},
            {EnumAttribute.GetStringValue(TEC_DeviceTypes.TEC_Thermistor20), TEC_DeviceTypes.TEC_Thermistor20},
            {EnumAttribute.GetStringValue(TEC_DeviceTypes.TEC_Thermistor200), TEC_DeviceTypes.TEC_Thermistor200},
        };
    }
}
