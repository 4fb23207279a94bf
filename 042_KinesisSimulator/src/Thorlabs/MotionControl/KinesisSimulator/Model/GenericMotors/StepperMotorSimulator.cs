/*
 * Simulates a stepper motor channel on top of MotorSimulator. It creates a unit converter for the
 * motor version and seeds the motor's data store with default parameter blocks chosen by hardware
 * type. It also republishes stepper status whenever the move simulator reports progress. On each
 * move update, UpdateStatus(updateParams) rewrites the StepperMotorStatus flags and counts from
 * the update. UpdateStatus(false) then takes a snapshot under LockObject and stores the status
 * bits, position and encoder count, and the base update runs last. When a move ends, a stopped,
 * homed or completed response is sent. The _closedLoopEncoder flag, set from the stored PID loop
 * mode, decides whether the encoder count matches the position or sits slightly ahead of it.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class StepperMotorSimulator : MotorSimulator
    {
        #region Constructor

        /// <summary>
        /// Starts open-loop, so encoder counts carry an offset until SimulatePIDLoopMode finds loop
        /// mode 2.
        /// </summary>
        public StepperMotorSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor)
            : base(deviceID, deviceType, deviceAddress, genericMotor, new StepperMotorStatus())
        {
            ForwardDirectionSense = 1;
            _closedLoopEncoder = false;
        }

        #endregion

        #region Message Handling

        /// <summary>
        /// Does nothing when no move simulator exists; otherwise it asks for an update, which
        /// arrives through the UpdateStatus override.
        /// </summary>
        public override void InitializeSimulator()
        {
            if (_moveSimulator != null)
            {
                _moveSimulator.RequestUpdate();
            }
        }

        /// <summary>
        /// Stepper_Trinamics motors get the V2 converter and every other version gets V1. The last
        /// argument is true only when the axis ID is 3.
        /// </summary>
        protected override DeviceUnitConverter CreateDeviceUnitConverter(XmlDeviceSettings settings, MotorVersion motorVersion)
        {
            var gearBoxRatio = settings.Physical.GearboxRatio;
            var pitch = settings.Physical.Pitch;
            var stepsPerRev = settings.Physical.StepsPerRev;
            if (motorVersion == MotorVersion.Stepper_Trinamics)
            {
                return new StepperDeviceUnitConverterV2(gearBoxRatio, stepsPerRev, pitch, settings.AxisID == 3);
            }
            return new StepperDeviceUnitConverterV1(gearBoxRatio, stepsPerRev, pitch, settings.AxisID == 3);
        }

        /// <summary>
        /// Steps run in order: base initialisation, then the settings lookup by DeviceType and
        /// actuator name. Either failure returns false. If the converter is missing or invalid, no
        /// parameters are seeded but the method still returns true.
        /// </summary>
        public override bool InitializeSimulation(long deviceID, string actuator, MotorVersion motorVersion)
        {
            if (!base.InitializeSimulation(deviceID, actuator, motorVersion)) return false;

            //Project our settings into our controller
            var settings = DeviceSettings.Instance.GetDeviceSettings(DeviceType, actuator);
            if (settings == null)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, actuator, "Failed to load settings");
                return false;
            }

            if (Converter != null && Converter.IsValid)
            {
                // Only the first matching branch runs. A K-Cube motor is tested before T-Cube and
                // Benchtop, so a type matching more than one would take the K-Cube path.
                var kcmotor = GenericMotor as GenericKCubeMotor;
                var tcmotor = GenericMotor as TCubeStepperMotor;
                var bmotor = GenericMotor as BenchtopStepperMotor;
                if (kcmotor != null)
                {
                    GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_MMIPARAMS, DeviceAddress, settings.MMIParamsParameters(Converter), true);
                    GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_TRIGGERCONFIG, DeviceAddress, DeviceSettingsExt.TriggerConfigParameters(), true);
                    GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_TRIGGERPARAMS, DeviceAddress, DeviceSettingsExt.TriggerParamsParameters(), true);
                    GenericMotor.UpdateData(DeviceConstants.Getters.RACK_GET_STATUS_BITS, DeviceAddress, (ushort)2, true);

                    if (kcmotor is KCubeStepperMotor)
                    {//Stepper has PideLoop as well...
                        GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_PID_LOOP_PARAMS, DeviceAddress, DeviceSettingsExt.PIDLoopParameters(), true);
                    }
                }
                else if (tcmotor != null)
                {
                    GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_POTPARAMS, DeviceAddress, settings.PotentiometerParameters(Converter), true);
                    GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_BUTTONPARAMS, DeviceAddress, settings.ButtonParameters(Converter), true);
                }
                else if (bmotor != null)
                {
                    GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_PID_LOOP_PARAMS, DeviceAddress, DeviceSettingsExt.PIDLoopParameters(), true);
                    var bm3 = bmotor as BenchtopStepperMotor3;
                    if (bm3 != null)
                    {
                        GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_JOYSTICKPARAMS, DeviceAddress, settings.JoystickParameters(Converter), true);
                    }
                }

                //Update the Device Readable State Variables...
                GenericMotor.UpdateData(DeviceConstants.Getters.HW_REQ_RACK_STATUS, DeviceAddress, (short)17, true);
                // These state values are written as initial data for every hardware type once a
                // valid converter exists.
                GenericMotor.UpdateData(DeviceConstants.Getters.HW_REQ_HARDWARE_TYPE, DeviceAddress, (short)0, true);

                // Marks the channel enabled and publishes the first status snapshot with the
                // initial-update flag.
                UpdateStatus(true);
            }

            return true;
        }

        protected override DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.MOT_GET_STATUSUPDATE;
        }

        /// <summary>
        /// Copies position, encoder count and status bits under LockObject so the three values come
        /// from one consistent moment. Returns false with a default struct when Status is not a
        /// StepperMotorStatus.
        /// </summary>
        bool PopulateStatusStruct(out StepperStatus status)
        {
            bool retVal;
            status = new StepperStatus();
            var myStatus = Status as StepperMotorStatus;
            if (myStatus != null)
            {
                lock (LockObject)
                {
                    status.Position = myStatus.Position;
                    status.EncoderCount = myStatus.EncoderCount;
                    status.Status = myStatus.Status;
                }
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Returns MOT_GET_STATUSUPDATE whether or not a snapshot could be built.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            if (initialUpdate)
            {
                Status.ChannelEnabled = true;
            }
            StepperStatus status;
            if (PopulateStatusStruct(out status))
            {
                // All four entries come from the same snapshot, so the full status record and the
                // separate counters agree.
                GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_STEPPERSTATUS, DeviceAddress, status, initialUpdate);
                GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_STATUSBITS, DeviceAddress, status.Status, initialUpdate);
                GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_POSCOUNTER, DeviceAddress, status.Position, initialUpdate);
                GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_ENCCOUNTER, DeviceAddress, status.EncoderCount, initialUpdate);
            }

            return DeviceConstants.Getters.MOT_GET_STATUSUPDATE;
        }


        protected override void MoveSimulatorMoveComplete(MoveSimulator.MoveUpdateParams updateParams, MoveSimulator.MoveModes moveMode, MoveSimulator.MoveCompleteTypes completeMode)
        {
            // Updating status first makes the serialized end-of-move response carry the final
            // position.
            UpdateStatus(updateParams);
            if (EndOfMoveMessages)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Signal End Of Move");
                StepperStatus status;
                if (PopulateStatusStruct(out status))
                {
                    byte[] response = Utilities.SerializeMessage(status);
                    if (completeMode == MoveSimulator.MoveCompleteTypes.UserStopped)
                    {
                        // A user stop takes priority over the move mode: the stopped response is
                        // sent even for homing or continuous moves.
                        GenericMotor.SendChannelResponse(DeviceConstants.Responses.MOT_MOVE_STOPPED, DeviceAddress, 1, response);
                    }
                    else
                    {
                        switch (moveMode)
                        {
                            case MoveSimulator.MoveModes.Home:
                                // The homed response carries no status payload, unlike the stopped
                                // and completed responses.
                                GenericMotor.SendChannelResponse(DeviceConstants.Responses.MOT_MOVE_HOMED, DeviceAddress, 1, null);
                                break;
                            case MoveSimulator.MoveModes.MoveContinuous:
                            case MoveSimulator.MoveModes.JogContinuous:
                                //No End of Move message for continuous moves
                                break;

                            // We need to signal end of move for moves and jogs.
                            // Otherwise the device's position is inconsistent.
                            case MoveSimulator.MoveModes.Jog:
                            case MoveSimulator.MoveModes.Move:
                                GenericMotor.SendChannelResponse(DeviceConstants.Responses.MOT_MOVE_COMPLETED, DeviceAddress, 1, response);
                                break;
                        }
                    }
                }
            }
        }

        protected override void UpdateStatus(MoveSimulator.MoveUpdateParams updateParams)
        {
            var stepperStatus = Status as StepperMotorStatus;
            if (stepperStatus != null)
            {
                if (_closedLoopEncoder)
                {
                    // Closed loop: the encoder count is the same device-unit conversion as the
                    // position.
                    stepperStatus.EncoderCount = Converter.RealToDeviceUnit(updateParams.Position, DeviceUnitConverter.UnitTypes.Length);
                }
                else
                {
                    //For open-loop, encoder count should always be slightly larger than count
                    stepperStatus.EncoderCount = Converter.RealToDeviceUnit(updateParams.Position + .005M, DeviceUnitConverter.UnitTypes.Length);
                }

                // Converted from the same real position as the encoder count, so in closed loop
                // both counters are equal.
                stepperStatus.Position = Converter.RealToDeviceUnit(updateParams.Position, DeviceUnitConverter.UnitTypes.Length);
                stepperStatus.InMotionHoming = updateParams.IsHoming;

                if (updateParams.IsHoming)
                {
                    stepperStatus.InMotionHomed = false;
                }
                else
                {
                    stepperStatus.InMotionHomed = updateParams.IsHomed || stepperStatus.InMotionHomed; //This bit is sticky... once homed, it stays homed, until not homed at move's start
                }

                // Homing counts as motion, so a homing move sets the forward or reverse moving bit
                // according to its direction.
                stepperStatus.InMotionMovingForward = ((updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) && updateParams.Direction == MoveSimulator.Directions.Forwards);
                stepperStatus.InMotionMovingReverse = ((updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) && updateParams.Direction == MoveSimulator.Directions.Reverse);
                stepperStatus.InMotionJoggingForward = (updateParams.IsJogging && updateParams.Direction == MoveSimulator.Directions.Forwards);
                stepperStatus.InMotionJoggingReverse = (updateParams.IsJogging && updateParams.Direction == MoveSimulator.Directions.Reverse);
                // Software limits are always cleared here; only the hardware limit switches come
                // from the move update.
                stepperStatus.ForwardSoftwareLimit = false;
                stepperStatus.ReverseSoftwareLimit = false;
                // Reads the stored channel-enable byte. When nothing is stored, the value defaults
                // to 1 (enabled). A stored 0 or any value other than 1 marks the channel disabled.
                stepperStatus.ChannelEnabled = (GenericMotor.RetrieveData<byte>(DeviceConstants.Getters.TLI_GET_CHANNELENABLE, DeviceAddress) ?? 1) == 1;
                stepperStatus.ReverseHardwareLimit = updateParams.ReverseLimitSwitch;
                stepperStatus.ForwardHardwareLimit = updateParams.ForwardLimitSwitch;
            }

            // Publishes the new snapshot before the base class processes the same update.
            UpdateStatus(false);

            base.UpdateStatus(updateParams);
        }

        /// <summary>
        /// Loop mode 2 switches the encoder to closed loop, and any other stored mode switches it
        /// to open loop. With no stored PID parameters the mode is left as it was. The method
        /// always returns true.
        /// </summary>
        public bool SimulatePIDLoopMode()
        {
            var pidLoopParams = GenericMotor.RetrieveData<PIDLoopParamsParameters>(DeviceConstants.Getters.MOT_GET_PID_LOOP_PARAMS, DeviceAddress);
            if (pidLoopParams != null)
            {
                _closedLoopEncoder = (pidLoopParams.Value.LoopMode == 2);
                UpdateStatus(false);
            }

            return true;
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Chooses between an encoder count equal to the position and one converted from position
        /// plus 0.005.
        /// </summary>
        private bool _closedLoopEncoder;

        #endregion
    }
}
