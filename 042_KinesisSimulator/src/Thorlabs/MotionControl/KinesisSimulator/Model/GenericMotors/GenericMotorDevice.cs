/*
 * Simulates a motor controller. It turns incoming motor protocol messages into calls on per-bay
 * motor simulators, and gives the host a direct API for moving those motors.
 * InitializeCommandHandlers registers action handlers and get/set/request parameter triplets,
 * choosing extra ones by motor type and by model type. Each public motion helper looks up the
 * MotorSimulator for a bay address and does nothing if there isn't one. Where a helper takes a
 * real-world length, it converts it to device units and serializes it into the same byte payload a
 * protocol message would carry.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Abstract base for motor devices; the motor type and construction definition fixed at
    /// construction decide which extra commands are registered and which actuators are reported.
    /// </summary>
    public abstract class GenericMotorDevice : GenericDeviceType1
    {
        public DeviceConstants.MotorTypes MotorType { get; private set; }

        public ConstructionDefinition ConstructionDefinition { get; protected set; }

        /// <summary>
        /// The definition must be non-null, because its TransportInfo is read while the base-class
        /// arguments are built; the base receives null for the parameter between hardwareVersion
        /// and the transport info.
        /// </summary>
        protected GenericMotorDevice(ConstructionDefinition definition, DeviceConstants.MotorTypes motorType, DeviceConstants.ModelTypes modelType, GenericDeviceBase.LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int bays, int channels, int hardwareVersion = 0x00000001)
            : base(modelType, simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, hardwareVersion, null, definition.TransportInfo)
        {
            MotorType = motorType;

            ConstructionDefinition = definition;
        }

        /// <summary>
        /// Adds to the base simulation description one XmlActuator per channel in the construction
        /// definition, copying only each channel's actuator name, so two channels yield a two-item
        /// Actuators list.
        /// </summary>
        public override XmlSimulation Simulation()
        {
            var result = base.Simulation();

            result.Actuators = ConstructionDefinition.Channels.Select(item => new XmlActuator { ActuatorName = item.ActuatorName }).ToList();

            return result;
        }

        /// <summary>
        /// Produces a comma-separated record ending in a literal True; for example, a device with 1
        /// bay and 2 channels gives "&lt;type&gt;,&lt;name&gt;,1,2,True".
        /// </summary>
        public override String GetDefinition() { return String.Format("{0},{1},{2},{3},True", DeviceType, DeviceName, Bays, Channels); }


        /// <summary>
        /// Base handlers are registered first, then the motion actions; both switches read
        /// MotorType and ModelType, so those must already hold their final values when this runs.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            AddAction(DeviceConstants.Commands.MOT_MOVE_HOME, (cmd, destination, bytes) => GetSimulation<MotorSimulator>(destination).MoveHome(cmd));
            AddAction(DeviceConstants.Commands.MOT_MOVE_RELATIVE, (cmd, destination, bytes) => GetSimulation<MotorSimulator>(destination).MoveRelative(cmd, bytes));
            // Absolute moves, stops and EEPROM parameter saves resolve the bay's handler through a
            // provider interface, not by the concrete MotorSimulator type used by the other motion
            // commands.
            AddAction(DeviceConstants.Commands.MOT_MOVE_ABSOLUTE, (cmd, destination, bytes) => GetSimulationProvider<IMoveAbsolute>(destination).MoveAbsolute(cmd, bytes));
            AddAction(DeviceConstants.Commands.MOT_MOVE_JOG, (cmd, destination, bytes) => GetSimulation<MotorSimulator>(destination).MoveJog(cmd, bytes));
            AddAction(DeviceConstants.Commands.MOT_MOVE_VELOCITY, (cmd, destination, bytes) => GetSimulation<MotorSimulator>(destination).MoveVelocity(cmd, bytes));
            AddAction(DeviceConstants.Commands.MOT_MOVE_STOP, (cmd, destination, bytes) => GetSimulationProvider<IMoveStop>(destination).MoveStop(cmd, bytes));

            AddAction(DeviceConstants.Commands.MOT_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulationProvider<IEEPROMParamsSimulator>(destination).EEPROMParams(cmd));

            AddAction(DeviceConstants.Commands.MOT_SUSPEND_ENDOFMOVES, (cmd, destination, bytes) => GetSimulation<MotorSimulator>(destination).SuspendEndOfMoves(cmd));
            AddAction(DeviceConstants.Commands.MOT_RESUME_ENDOFMOVES, (cmd, destination, bytes) => GetSimulation<MotorSimulator>(destination).ResumeEndOfMoves(cmd));

            // Motor types not listed here get neither an actuator-ID nor a DC-status
            // acknowledgement handler; stepper actuator-ID messages go to CommandSink rather than
            // to a simulator.
            switch (MotorType)
            {
                case DeviceConstants.MotorTypes.STEPPER_MOTOR:
                    AddAction(DeviceConstants.Commands.MOT_SET_ACTUATORID, (cmd, destination, bytes) => CommandSink(cmd, destination));
                    break;
                case DeviceConstants.MotorTypes.DC_MOTOR:
                    // DC and brushless motors answer the same acknowledgement command but resolve
                    // different simulator types for the bay.
                    AddAction(DeviceConstants.Commands.MOT_ACK_DCSTATUS, (cmd, destination, bytes) => GetSimulation<DCMotorSimulator>(destination).AckDCStatus(cmd));
                    break;
                case DeviceConstants.MotorTypes.BRUSHLESS_MOTOR:
                    AddAction(DeviceConstants.Commands.MOT_ACK_DCSTATUS, (cmd, destination, bytes) => GetSimulation<BrushlessMotorSimulator>(destination).AckDCStatus(cmd));
                    break;
            }

            // Each call pairs a getter, a setter and a request message for a per-channel parameter
            // block shared by every motor type.
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_HOMEPARAMS, DeviceConstants.Setters.MOT_SET_HOMEPARAMS, DeviceConstants.Requests.MOT_REQ_HOMEPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceConstants.Setters.MOT_SET_VELPARAMS, DeviceConstants.Requests.MOT_REQ_VELPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_JOGPARAMS, DeviceConstants.Setters.MOT_SET_JOGPARAMS, DeviceConstants.Requests.MOT_REQ_JOGPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_GENMOVEPARAMS, DeviceConstants.Setters.MOT_SET_GENMOVEPARAMS, DeviceConstants.Requests.MOT_REQ_GENMOVEPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_LIMSWITCHPARAMS, DeviceConstants.Setters.MOT_SET_LIMSWITCHPARAMS, DeviceConstants.Requests.MOT_REQ_LIMSWITCHPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POSCOUNTER, DeviceConstants.Setters.MOT_SET_POSCOUNTER, DeviceConstants.Requests.MOT_REQ_POSCOUNTER);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_ENCCOUNTER, DeviceConstants.Setters.MOT_SET_ENCCOUNTER, DeviceConstants.Requests.MOT_REQ_ENCCOUNTER);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceConstants.Setters.MOT_SET_POWERPARAMS, DeviceConstants.Requests.MOT_REQ_POWERPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_MOVERELPARAMS, DeviceConstants.Setters.MOT_SET_MOVERELPARAMS, DeviceConstants.Requests.MOT_REQ_MOVERELPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_MOVEABSPARAMS, DeviceConstants.Setters.MOT_SET_MOVEABSPARAMS, DeviceConstants.Requests.MOT_REQ_MOVEABSPARAMS);

            // Only TCUBE and OTHER models support the AV modes parameters; BENCHTOP and any
            // unlisted model type register nothing here.
            switch (ModelType)
            { 
                case DeviceConstants.ModelTypes.TCUBE:
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_AVMODES, DeviceConstants.Setters.MOT_SET_AVMODES, DeviceConstants.Requests.MOT_REQ_AVMODES);
                    break;

                case DeviceConstants.ModelTypes.OTHER:
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_AVMODES, DeviceConstants.Setters.MOT_SET_AVMODES, DeviceConstants.Requests.MOT_REQ_AVMODES);
                    break;

                case DeviceConstants.ModelTypes.BENCHTOP:
                    break;
            }

            // Stepper motors get bow indices, DC motors get PID parameters, and brushless motors
            // get eight control-loop and stage parameter sets.
            switch (MotorType)
            {
                case DeviceConstants.MotorTypes.STEPPER_MOTOR:
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_BOWINDICES, DeviceConstants.Setters.MOT_SET_BOWINDICES, DeviceConstants.Requests.MOT_REQ_BOWINDICES);
                    break;

                case DeviceConstants.MotorTypes.DC_MOTOR:
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_DCPIDPARAMS, DeviceConstants.Setters.MOT_SET_DCPIDPARAMS, DeviceConstants.Requests.MOT_REQ_DCPIDPARAMS);                    
                    break;

                case DeviceConstants.MotorTypes.BRUSHLESS_MOTOR:
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POSITIONLOOPPARAMS, DeviceConstants.Setters.MOT_SET_POSITIONLOOPPARAMS, DeviceConstants.Requests.MOT_REQ_POSITIONLOOPPARAMS);
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_MOTOROUTPUTPARAMS, DeviceConstants.Setters.MOT_SET_MOTOROUTPUTPARAMS, DeviceConstants.Requests.MOT_REQ_MOTOROUTPUTPARAMS);
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_TRACKSETTLEPARAMS, DeviceConstants.Setters.MOT_SET_TRACKSETTLEPARAMS, DeviceConstants.Requests.MOT_REQ_TRACKSETTLEPARAMS);
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_PROFILEMODEPARAMS, DeviceConstants.Setters.MOT_SET_PROFILEMODEPARAMS, DeviceConstants.Requests.MOT_REQ_PROFILEMODEPARAMS);
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_JOYSTICKPARAMS, DeviceConstants.Setters.MOT_SET_JOYSTICKPARAMS, DeviceConstants.Requests.MOT_REQ_JOYSTICKPARAMS);
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_CURRENTLOOPPARAMS, DeviceConstants.Setters.MOT_SET_CURRENTLOOPPARAMS, DeviceConstants.Requests.MOT_REQ_CURRENTLOOPPARAMS);
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_SETTLEDCURRENTLOOPPARAMS, DeviceConstants.Setters.MOT_SET_SETTLEDCURRENTLOOPPARAMS, DeviceConstants.Requests.MOT_REQ_SETTLEDCURRENTLOOPPARAMS);
                    AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_STAGEAXISPARAMS, DeviceConstants.Setters.MOT_SET_STAGEAXISPARAMS, DeviceConstants.Requests.MOT_REQ_STAGEAXISPARAMS);
                    break;
            }

            // Setters.NULL makes the ADC inputs readable only; there is no set message for them.
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_ADCINPUTS, DeviceConstants.Setters.NULL, DeviceConstants.Requests.MOT_REQ_ADCINPUTS);

            // Status messages are registered last through a virtual method, so a derived device
            // can replace the status set without redoing the rest of the table.
            AddMotorStatus();
        }

        /// <summary>
        /// Registers three read-only status messages: status bits, status update and DC status
        /// update.
        /// </summary>
        public virtual void AddMotorStatus()
        {
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_STATUSBITS, DeviceConstants.Setters.NULL, DeviceConstants.Requests.MOT_REQ_STATUSBITS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_STATUSUPDATE, DeviceConstants.Setters.NULL, DeviceConstants.Requests.MOT_REQ_STATUSUPDATE);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_DCSTATUSUPDATE, DeviceConstants.Setters.NULL, DeviceConstants.Requests.MOT_REQ_DCSTATUSUPDATE);
        }

        /// <summary>
        /// Returns the unit converter of the bay's MotorSimulator, reached through GetSimulator.
        /// </summary>
        public DeviceUnitConverter Converter(byte bayAddress)
        {
            return GetSimulator(bayAddress).Converter;
        }

        public MotorSimulator GetSimulator(byte bayAddress)
        {
            return GetSimulation<MotorSimulator>(bayAddress);
        }

        /// <summary>
        /// Starts homing on the bay's simulator by passing it the home command code, as an incoming
        /// home message would.
        /// </summary>
        public void Home(byte bayAddress)
        {
            var simulator = GetSimulation<MotorSimulator>(bayAddress);

            if (simulator != null)
                simulator.MoveHome(DeviceConstants.Commands.MOT_MOVE_HOME);
        }

        /// <summary>
        /// Builds a jog payload of 1 followed by the numeric value of the direction, after mapping
        /// the requested direction onto the motor's sense.
        /// </summary>
        public void Jog(byte bayAddress, MoveSimulator.Directions direction)
        {
            var simulator = GetSimulation<MotorSimulator>(bayAddress);

            if (simulator != null)
            {
                // When ForwardDirectionSense is anything other than 1, the requested direction is
                // swapped; for example, with a sense of -1 a Forwards request is sent as Reverse.
                if (simulator.ForwardDirectionSense != 1)
                    direction = (direction == MoveSimulator.Directions.Forwards) ? MoveSimulator.Directions.Reverse : MoveSimulator.Directions.Forwards;

                simulator.MoveJog(DeviceConstants.Commands.MOT_MOVE_JOG, new Byte[] { 1, (Byte)direction });
            }
        }

        /// <summary>
        /// Passes a null payload, so the simulator receives the relative-move command with no
        /// distance bytes.
        /// </summary>
        public void MoveRelative(byte bayAddress)
        {
            var simulator = GetSimulation<MotorSimulator>(bayAddress);

            if (simulator != null)
                simulator.MoveRelative(DeviceConstants.Commands.MOT_MOVE_RELATIVE, null);
        }

        public void MoveRelative(byte bayAddress, Decimal stepSize)
        {
            var simulator = GetSimulation<MotorSimulator>(bayAddress);

            if (simulator != null)
            {
                // The step is converted from a real length to device units and serialized; the two
                // bytes 1 and 0 are then appended to make the payload.
                var serialized = Utilities.SerializeMessage(simulator.Converter.RealToDeviceUnit(stepSize, DeviceUnitConverter.UnitTypes.Length));

                simulator.MoveRelative(DeviceConstants.Commands.MOT_MOVE_RELATIVE, Utilities.JoinTo(serialized, new Byte[] { 1, 0 }));
            }
        }

        /// <summary>
        /// Same payload layout as the sized relative move, but the serialized value is a target
        /// position and goes to MoveAbsolute.
        /// </summary>
        public void MoveAbsolute(byte bayAddress, Decimal position)
        {
            var simulator = GetSimulation<MotorSimulator>(bayAddress);

            if (simulator != null)
            {
                var serialized = Utilities.SerializeMessage(simulator.Converter.RealToDeviceUnit(position, DeviceUnitConverter.UnitTypes.Length));

                simulator.MoveAbsolute(DeviceConstants.Commands.MOT_MOVE_ABSOLUTE, Utilities.JoinTo(serialized, new Byte[] { 1, 0 }));
            }
        }

        public void MoveStop(byte bayAddress, Boolean immediate)
        {
            var simulator = GetSimulation<MotorSimulator>(bayAddress);

            // The stop-mode byte is inverted relative to the flag: immediate true sends 0x00,
            // false sends 0x01.
            if (simulator != null)
                simulator.MoveStop(DeviceConstants.Commands.MOT_MOVE_STOP, new Byte[] { 1, (Byte)(immediate ? 0x00 : 0x01) });
        }

        /// <summary>
        /// By default an actuator change is only logged and has no effect; a null simulator returns
        /// without logging, and derived devices may override this to apply the change.
        /// </summary>
        public virtual void UpdateActuator(MotorSimulator simulator, String actuator)
        {
            if (simulator == null)
                return;

            EventLogManager.DefaultLogger.RecordInfo(simulator.DeviceIDStr, "Changing actuator (" + actuator + ") has no effect for this device");
        }
    }
}
