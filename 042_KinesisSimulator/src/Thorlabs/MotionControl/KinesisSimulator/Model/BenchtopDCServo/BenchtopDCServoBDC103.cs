/*
 * Simulates a three-channel benchtop DC servo with device type 79. It builds one core simulator
 * plus a DC motor simulator for each of addresses 33 to 35, and swaps in the same DC status
 * message as the single-channel unit.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo
{
    public class BenchtopDCServoBDC103 : BenchtopDCServoBase
    {
        public static int DeviceTypeID => 79;

        public static string DeviceTypeName => "BDC103 3 Channel DC Servo";

        public BenchtopDCServoBDC103(ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion) : 
            base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 3, 1, hardwareVersion)
        { }

        public override int DeviceType => DeviceTypeID;


        public override void AddMotorStatus()
        {
            // The base registrations must exist before the two status requests are removed and
            // replaced by the DC status getter below.
            base.AddMotorStatus();

            //Remove shared bits between DC and Stepper
            RemoveRequest(DeviceConstants.Requests.MOT_REQ_STATUSUPDATE);
            RemoveRequest(DeviceConstants.Requests.MOT_REQ_DCSTATUSUPDATE);

            AddGetterSetterWithChannel(DeviceConstants.Getters.MGMSG_MOT_GET_DCSTATUSUPDATE,
                default(DeviceConstants.Setters), DeviceConstants.Requests.MGMSG_MOT_REQ_STATUSUPDATE);
        }

        protected override bool InitializeSimulators()
        {
            CoreDeviceSimulator coreSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 80, this);
            coreSimulator.PopulateHeader((byte)17, (uint)DeviceID, "BDC203", (ushort)32,
                                            new DeviceVersion((byte)HardwareVersion, 0, 6), DeviceTypeName, (ushort)HardwareVersion, (ushort)0,
                                            (ushort)0,  (ushort)3 );
            if (coreSimulator.InitializeSimulation(DeviceID))
                AddSimulation(80, coreSimulator);

            // Each address maps to a channel by subtracting 33, so address 34 uses Channels[1] and
            // the definition needs three channels.
            for (byte index = 33; index <= 35; index++)
            {
                MotorSimulator simulators = new DCMotorSimulator(DeviceID, DeviceType, index, this);
                simulators.PopulateHeader(index, (uint)DeviceID, "SCC001", (ushort)16, new DeviceVersion((byte)HardwareVersion, 0, 1),
                                            "BDC101 DC Servo", (ushort)HardwareVersion, (ushort)0, (ushort)0, (ushort)1);
                // A motor is added under its own address only when its initialization succeeds.
                if (simulators.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[index - 33].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                    AddSimulation(index, simulators);
            }

            // One core plus three motors gives 4, so any failed InitializeSimulation makes this
            // false.
            return (SimulatorCount == 4);
        }
    }
}
