using System;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// A simulator for generic DC motors.
    /// </summary>
    public class DCMotorSimulator : MotorSimulator
    {
        #region Constructors
        /// <summary>
        /// Default Constructor for DCMotorSimulator.
        /// Creates a DCMotorStatus object for the Status property.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        /// <param name="deviceAddress">The device address.</param>
        /// <param name="genericMotor">The generic motor object associated with this simulator.</param>
        public DCMotorSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor)
            : base(deviceID, deviceType, deviceAddress, genericMotor, new DCMotorStatus())
        {
            // Forward direction sense starts at zero for every DC simulator; both constructors set
            // it so that neither depends on the base default.
            ForwardDirectionSense = 0;
        }

        /// <summary>
        /// Constructor for DCMotorSimulator.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        /// <param name="deviceAddress">The device address.</param>
        /// <param name="genericMotor">The generic motor object associated with this simulator.</param>
        /// <param name="dcStatus">The DC status object to use for the Status property.</param>
        public DCMotorSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor, MotorStatus dcStatus)
            : base(deviceID, deviceType, deviceAddress, genericMotor, dcStatus)
        {
            // Same starting direction sense as the default constructor, so a caller-supplied
            // status object does not change direction handling.
            ForwardDirectionSense = 0;
        }
        #endregion

        #region MotorSimulator Overrides

        /// <summary>
        /// Initializes the simulator engines by requesting an update from the move simulator.
        /// </summary>
        public override void InitializeSimulator()
        {
            // The move simulator may not exist yet when this is called, so the update request is
            // skipped rather than failing.
            if (_moveSimulator != null)
            {
                _moveSimulator.RequestUpdate();
            }
        }

        /// <summary>
        /// Builds the converter from the stage's physical settings; the last argument switches the
        /// converter into voice coil handling when the axis ID is 3.
        /// </summary>
        protected override DeviceUnitConverter CreateDeviceUnitConverter(XmlDeviceSettings settings, MotorVersion motorVersion)
        {
            var gearBoxRatio = settings.Physical.GearboxRatio;
            var spindlePitch = settings.Physical.Pitch;
            var encoderCounts = settings.Physical.StepsPerRev;

            return new DCDeviceUnitConverter(gearBoxRatio, encoderCounts, spindlePitch, settings.AxisID == 3/*Voice Coil*/);
        }

        /// <summary>
        /// Exchange of parameters with device required at startup.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        /// <param name="actuator">The actuator.</param>
        /// <param name="motorVersion">The motor version.</param>
        /// <returns>true if success, false otherwise</returns>
        public override bool InitializeSimulation(long deviceID, string actuator, MotorVersion motorVersion)
        {
            // Base initialization has to succeed first, because the converter and device settings
            // used below come out of it.
            if (!base.InitializeSimulation(deviceID, actuator, motorVersion))
                return false;

            // Without settings for this device type and actuator, no parameters can be reported,
            // so initialization fails and the failure is logged.
            var info = DeviceSettings.Instance.GetDeviceSettings(DeviceType, actuator);
            if (info == null)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, actuator, "Failed to load settings");
                return false;
            }

            var converter = Converter;
            // With no converter, or an invalid one, no parameters are published, but
            // initialization still reports success.
            if (converter != null && converter.IsValid)
            {

                //Common parameters
                if (GenericMotor is GenericKCubeMotor || GenericMotor is BenchtopVoiceCoil)
                {
                    // K-Cube and benchtop voice coil controllers report jog, trigger and stage
                    // parameters plus a K-Cube status word, which hardware would return at
                    // startup.
                    GenericMotor.UpdateData(Getters.MOT_GET_JOGPARAMS, DeviceAddress, info.MMIParamsParameters(converter), true);

                    GenericMotor.UpdateData(Getters.MOT_GET_TRIGPARAMS, DeviceAddress, DeviceSettingsExt.TriggerConfigParameters(), true);

                    GenericMotor.UpdateData(Getters.MOT_GET_STAGEPARAMS, DeviceAddress, DeviceSettingsExt.TriggerParamsParameters(), true);

                    GenericMotor.UpdateData(Getters.MOT_GET_KCUBEDCSTATUS, DeviceAddress, (ushort)2, true);

                    if (GenericMotor is BenchtopVoiceCoil)
                    {
                       // Only the benchtop voice coil reports BNC voltage limits, on top of the
                       // K-Cube style parameters.
                       GenericMotor.UpdateData(Getters.MOT_GET_KCUBEBNCVOLTAGELIMITS, DeviceAddress, DeviceSettingsExt.BVCScanParameters(), true);
                    }
                }
                else if (GenericMotor is TCubeDCServo)
                {

                    // T-Cube DC servos instead report potentiometer and button parameters, both
                    // scaled through the converter.
                    GenericMotor.UpdateData(Getters.MOT_GET_POTPARAMS, DeviceAddress, info.PotentiometerParameters(converter), true);

                    GenericMotor.UpdateData(Getters.MOT_GET_TSCHSTATUS, DeviceAddress, info.ButtonParameters(converter), true);
                }

                // PID parameters and limit switch settings are published for every DC controller,
                // whatever its type.
                GenericMotor.UpdateData(Getters.MOT_GET_DCPIDPARAMS, DeviceAddress, info.DCPIDParameters(), true);

                //Set hardware limit switch information
                GenericMotor.UpdateData(Getters.TLI_GET_HWLIMSWITCHES, DeviceAddress, (short)17, true);

                //Update status
                UpdateStatus(true);
            }
            // Returns true once settings are found, even when the converter check above skipped
            // every parameter update.
            return true;
        }

        protected override Getters GetUpdateStatusGetter()
        {
            return Getters.MOT_GET_DCSTATUSUPDATE;
        }

        /// <summary>
        /// Populates a DCStatus structure with the current simulated motor status.
        /// </summary>
        /// <param name="status">The status structure to populate</param>
        /// <returns>
        /// True if the underlying status object is a DCMotorStatus type object.
        /// False otherwise.
        /// </returns>
        protected virtual bool PopulateStatusStruct(out DCStatus status)
        {
            // The status is initialised before the type check so the out parameter is defined even
            // when false is returned.
            status = new DCStatus();
            if (Status is DCMotorStatus s)
            {
                // Position, velocity and status bits are copied under one lock so the snapshot is
                // consistent against concurrent move updates.
                lock (LockObject)
                {
                    status.Position = s.Position;
                    status.Velocity = s.Velocity;
                    status.Status = s.Status;
                }
                return true;
            }
            return false;
        }

        protected override Getters UpdateStatus(bool initialUpdate)
        {
            if (initialUpdate)
            {
                // On the first update the channel is reported as enabled before any status is
                // published.
                Status.ChannelEnabled = true;
            }

            if (PopulateStatusStruct(out var status))
            {
                // The full DC status and the plain status bits are published together, so both
                // getters report the same snapshot.
                GenericMotor.UpdateData(Getters.MOT_GET_DCSTATUSBITS, DeviceAddress, status, initialUpdate);
                GenericMotor.UpdateData(Getters.MOT_GET_STATUSBITS, DeviceAddress, status.Status, initialUpdate);
            }
            return Getters.MOT_GET_DCSTATUSUPDATE;
        }

        /// <summary>
        /// Called by a movement simulator when it changes state.
        ///
        /// If EndOfMoveMessages is enabled a message is sent to indicate completion of a move.
        /// </summary>
        /// <param name="updateParams">The update parameters.</param>
        /// <param name="moveMode">The move mode.</param>
        /// <param name="completeMode">The complete mode.</param>
        protected override void MoveSimulatorMoveComplete(MoveSimulator.MoveUpdateParams updateParams,
            MoveSimulator.MoveModes moveMode, MoveSimulator.MoveCompleteTypes completeMode)
        {
            // Status is refreshed from the final move parameters before any end-of-move message,
            // so the message carries the final position.
            UpdateStatus(updateParams);

            if (EndOfMoveMessages)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Signal End Of Move");

                if (PopulateStatusStruct(out var status))
                {
                    //Send end of move
                    var data = Utilities.SerializeMessage(status);
                    // A user stop takes priority over the move mode and always produces a stopped
                    // message.
                    if (completeMode == MoveSimulator.MoveCompleteTypes.UserStopped)
                    {
                        GenericMotor.SendChannelResponse(Responses.MOT_MOVE_STOPPED, DeviceAddress, 1, data);
                    }
                    else
                    {
                        switch (moveMode)
                        {
                            case MoveSimulator.MoveModes.Move:
                            case MoveSimulator.MoveModes.Jog:
                                GenericMotor.SendChannelResponse(Responses.MOT_MOVE_COMPLETED, DeviceAddress, 1, data);
                                break;
                            case MoveSimulator.MoveModes.Home:
                                // The homed message carries no status payload, unlike the
                                // completed and stopped messages.
                                GenericMotor.SendChannelResponse(Responses.MOT_MOVE_HOMED, DeviceAddress, 1, null);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called by a movement simulator when it wants to determine the state of motor
        /// to move.
        /// </summary>
        /// <param name="updateParams">The update parameters to populate</param>
        protected override void UpdateStatus(MoveSimulator.MoveUpdateParams updateParams)
        {
            if (Status is DCMotorStatus status)
            {
                var converter = Converter;

                // Velocity is narrowed to short; a converted value outside the short range does
                // not fit that field.
                status.Velocity = (short)converter.RealToDeviceUnit(updateParams.Velocity, DeviceUnitConverter.UnitTypes.Velocity);
                status.Position = converter.RealToDeviceUnit(updateParams.Position, DeviceUnitConverter.UnitTypes.Length);

                status.InMotionHoming = updateParams.IsHoming;
                if (updateParams.IsHoming)
                {
                    // The homed flag is cleared while homing is in progress.
                    status.InMotionHomed = false;
                }
                else
                {
                    // Once set, the homed flag stays set across later moves and jogs until the
                    // next homing run starts.
                    status.InMotionHomed = updateParams.IsHomed | status.InMotionHomed;
                }

                // Homing counts as motion, so homing sets the forward or reverse moving bit just
                // as moves and jogs do.
                status.InMotionMovingForward = ((updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) &&
                                                updateParams.Direction == MoveSimulator.Directions.Forwards);
                status.InMotionMovingReverse = ((updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) &&
                                                updateParams.Direction == MoveSimulator.Directions.Reverse);
                status.InMotionJoggingForward = updateParams.IsJogging && updateParams.Direction == MoveSimulator.Directions.Forwards;
                status.InMotionJoggingReverse = updateParams.IsJogging && updateParams.Direction == MoveSimulator.Directions.Reverse;

                // The simulation never reports current limiting, settling or tracking, so these
                // bits are cleared on every update.
                status.MotorCurrentLimit = false;
                status.Settled = false;
                status.Tracking = false;

                // If no channel-enable value has been stored yet, the channel is treated as
                // enabled (value 1).
                status.ChannelEnabled =
                    (GenericMotor.RetrieveData<byte>(Getters.TLI_GET_CHANNELENABLE, DeviceAddress) ?? (byte)1) == 1;

                status.ReverseHardwareLimit = updateParams.ReverseLimitSwitch;
                status.ForwardHardwareLimit = updateParams.ForwardLimitSwitch;
            }

            // The status bits are published before the base class handles the update.
            UpdateStatus(false);

            base.UpdateStatus(updateParams);
        }
        #endregion
         
        #region Message Prototypes

        public virtual bool AckDCStatus(Commands cmd)
        {
            // The acknowledgement is only logged; it always returns true.
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.DC_Status, "DC Status Ack received", Cmd(cmd));
            return true;
        }
        #endregion
    }
}
