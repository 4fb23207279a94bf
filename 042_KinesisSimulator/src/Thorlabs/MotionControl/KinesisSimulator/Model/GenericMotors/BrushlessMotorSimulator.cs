/*
 * Simulates a brushless motor channel from a table of stage parameters taken from BBDData.
 * InitializeSimulation looks up the actuator's parameters and builds a device unit converter. It
 * then seeds the motor's data store with each parameter set and creates a MoveSimulator over the
 * stage's travel range, subscribing to its update and completion events. During a move, the
 * callbacks convert real position and velocity back into device units in the shared DCMotorStatus,
 * then push a DC status update and the status bits into the data store. When a move completes they
 * can also send an end-of-move response. Status fields are read under LockObject whenever the
 * outgoing DCStatus structure is built.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class BrushlessMotorSimulator : MotorSimulator
    {
        /// <summary>
        /// Key that must be present in the stage parameters before a converter is built.
        /// </summary>
        private const string EncoderCountsPerUnit = "Encoder count per unit";
        private const string InitMinPos = "Min pos (encoder) reading";
        private const string InitMaxPos = "Max pos (encoder) reading";
        private const string HomeReferenceMarkerPosition = "Home reference marker position";
        /// <summary>
        /// Key for the homed position in encoder counts; it is read with a default of 0.
        /// </summary>
        private const string FinalHomePosition = "Home pos (encoder) reading";

        public BrushlessMotorSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor)
            : base(deviceID, deviceType, deviceAddress, genericMotor, new DCMotorStatus())
        {
            ForwardDirectionSense = 1;
        }

        /// <summary>
        /// _moveSimulator is created only in InitializeSimulation, so calling this earlier does
        /// nothing.
        /// </summary>
        public override void InitializeSimulator()
        {
            if(_moveSimulator != null)
                _moveSimulator.RequestUpdate();
        }

        /// <summary>
        /// Returns null when the encoder counts key is missing. For axis ID 3, the counts per unit
        /// are divided by 360 and the converter's flag is set; for example, 72000 counts per unit
        /// gives 200.
        /// </summary>
        protected DeviceUnitConverter CreateDeviceUnitConverter(Dictionary<string,string> stageParameters)
        {
            if (!stageParameters.ContainsKey(EncoderCountsPerUnit))
                return null;

            var stageAxis = stageParameters.StageAxisParameters();
            return new BrushlessDeviceUnitConverter(stageAxis.axisID == 3 ? stageAxis.countsPerUnit / 360 : stageAxis.countsPerUnit, stageAxis.axisID == 3);
        }
        
        /// <summary>
        /// Fails when no converter could be built or the converter reports itself invalid; the
        /// field keeps that converter either way. On success, the channel is marked enabled (1) and
        /// the motor output state is set to 0.
        /// </summary>
        public bool InitializeSimulation(Dictionary<string, string> stageParameters)
        {
            _deviceUnitConverter = CreateDeviceUnitConverter(stageParameters);
            if (_deviceUnitConverter == null || !_deviceUnitConverter.IsValid)
                return false;

            GenericMotor.UpdateData<byte>(DeviceConstants.Getters.MOT_GET_CHANNELENABLESTATE, DeviceAddress, (byte)1, true);
            GenericMotor.UpdateData<ushort>(DeviceConstants.Getters.MOT_GET_MOTOROUTPUTSTATE, DeviceAddress, (ushort)0, true);
            return true;
        }

        public override bool InitializeSimulation(long deviceID, string actuator, MotorVersion motorVersion)
        {
            // An actuator with no records, even after the "/M" fallback, yields an empty
            // dictionary and fails initialization before anything is written.
            var stageParameters = BBDData.Instance.GetStageParameters(actuator);
            if (stageParameters.Count == 0)
                return false;

            if (!InitializeSimulation(stageParameters))
                return false;
            
            GenericMotor.UpdateData<HomeParameters>(DeviceConstants.Getters.MOT_GET_HOMEPARAMS, DeviceAddress, DeviceSettingsExt.HomeParameters(stageParameters), true);
            GenericMotor.UpdateData<VelocityParameters>(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress, DeviceSettingsExt.VelocityParameters(stageParameters), true);
            GenericMotor.UpdateData<JogParameters>(DeviceConstants.Getters.MOT_GET_JOGPARAMS, DeviceAddress, DeviceSettingsExt.JogParameters(stageParameters), true);
            GenericMotor.UpdateData<int>(DeviceConstants.Getters.MOT_GET_GENMOVEPARAMS, DeviceAddress, DeviceSettingsExt.BacklashParameters(stageParameters), true);
            GenericMotor.UpdateData<LimitSwitchParameters>(DeviceConstants.Getters.MOT_GET_LIMSWITCHPARAMS, DeviceAddress, DeviceSettingsExt.LimitSwitchParameters(stageParameters), true);
            GenericMotor.UpdateData<PowerParameters>(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceAddress, DeviceSettingsExt.PowerParameters(stageParameters), true);
            GenericMotor.UpdateData<int>(DeviceConstants.Getters.MOT_GET_MOVERELPARAMS, DeviceAddress, DeviceSettingsExt.MoveRelativeParameters(stageParameters), true);

            // The move-absolute target, position counter, encoder counter and ADC inputs all start
            // at 0.
            GenericMotor.UpdateData<int>(DeviceConstants.Getters.MOT_GET_MOVEABSPARAMS, DeviceAddress, 0, true);
            GenericMotor.UpdateData<int>(DeviceConstants.Getters.MOT_GET_POSCOUNTER, DeviceAddress, 0, true);
            GenericMotor.UpdateData<int>(DeviceConstants.Getters.MOT_GET_ENCCOUNTER, DeviceAddress, 0, true);
            GenericMotor.UpdateData<int>(DeviceConstants.Getters.MOT_GET_ADCINPUTS, DeviceAddress, 0, true);

            GenericMotor.UpdateData<BrushlessPositionLoopParameters>(DeviceConstants.Getters.MOT_GET_POSITIONLOOPPARAMS, DeviceAddress, DeviceSettingsExt.PositionLoopParameters(stageParameters), true);
            GenericMotor.UpdateData<BrushlessElectricOutputParameters>(DeviceConstants.Getters.MOT_GET_MOTOROUTPUTPARAMS, DeviceAddress, DeviceSettingsExt.OutputParameters(stageParameters), true);
            GenericMotor.UpdateData<BrushlessTrackSettleParameters>(DeviceConstants.Getters.MOT_GET_TRACKSETTLEPARAMS, DeviceAddress, DeviceSettingsExt.TrackSettleParameters(stageParameters), true);
            GenericMotor.UpdateData<VelocityProfileParameters>(DeviceConstants.Getters.MOT_GET_PROFILEMODEPARAMS, DeviceAddress, DeviceSettingsExt.VelocityProfileParameters(stageParameters), true);
            GenericMotor.UpdateData<JoystickParameters>(DeviceConstants.Getters.MOT_GET_JOYSTICKPARAMS, DeviceAddress, DeviceSettingsExt.JoystickParameters(stageParameters), true);
            GenericMotor.UpdateData<BrushlessCurrentLoopParameters>(DeviceConstants.Getters.MOT_GET_CURRENTLOOPPARAMS, DeviceAddress, DeviceSettingsExt.CurrentLoopParameters(stageParameters), true);
            // This is the same current-loop builder as the line above, called with true to produce
            // the settled-current-loop variant.
            GenericMotor.UpdateData<BrushlessCurrentLoopParameters>(DeviceConstants.Getters.MOT_GET_SETTLEDCURRENTLOOPPARAMS, DeviceAddress, DeviceSettingsExt.CurrentLoopParameters(stageParameters, true), true);

            GenericMotor.UpdateData<StageAxisParameters>(DeviceConstants.Getters.MOT_GET_STAGEAXISPARAMS, DeviceAddress, DeviceSettingsExt.StageAxisParameters(stageParameters), true);

            // MMI, trigger and bow index values are seeded only when the host is a
            // GenericKCubeMotor, which registers handlers for these parameters.
            if (GenericMotor is GenericKCubeMotor)
            {
                GenericMotor.UpdateData<MMIParameters>(DeviceConstants.Getters.MOT_GET_MMIPARAMS, DeviceAddress, DeviceSettingsExt.MMIParamsParameters(stageParameters), true);
                GenericMotor.UpdateData<TriggerConfigParameters>(DeviceConstants.Getters.MOT_GET_TRIGGERCONFIG, DeviceAddress, DeviceSettingsExt.TriggerConfigParameters(), true);
                GenericMotor.UpdateData<TriggerParamsParameters>(DeviceConstants.Getters.MOT_GET_TRIGGERPARAMS, DeviceAddress, DeviceSettingsExt.TriggerParamsParameters(), true);
                GenericMotor.UpdateData<ushort>(DeviceConstants.Getters.MOT_GET_BOWINDEX, DeviceAddress, (ushort)2, true);
            }

            var stageAxis = DeviceSettingsExt.StageAxisParameters(stageParameters);
            // The travel limits come from the stage axis parameters in device units and are
            // converted to real length. Axis ID 3 sets the same flag that the converter received.
            _moveSimulator = new MoveSimulator(1, _deviceUnitConverter.DeviceUnitToReal(stageAxis.minPosition, DeviceUnitConverter.UnitTypes.Length),
                                                  _deviceUnitConverter.DeviceUnitToReal(stageAxis.maxPosition, DeviceUnitConverter.UnitTypes.Length), false, stageAxis.axisID == 3, _deviceUnitConverter);
            // Subscribed here, so the status callbacks fire only for the move simulator created by
            // this call.
            _moveSimulator.MoveUpdate += MoveSimulatorOnMoveUpdate;
            _moveSimulator.MoveComplete += MoveSimulatorMoveComplete;

            HomePosition = _deviceUnitConverter.DeviceUnitToReal(stageParameters.GetValue(FinalHomePosition, 0), DeviceUnitConverter.UnitTypes.Length);

            // The AV modes value 17 and the initial status push depend on the base's Converter
            // being valid, not on the converter built above.
            if (Converter != null && Converter.IsValid)
            {
                GenericMotor.UpdateData<short>(DeviceConstants.Getters.MOT_GET_AVMODES, DeviceAddress, (short)17, true);
                UpdateStatus(true);
            }
            return true;
        }
        
        protected override DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.MOT_GET_DCSTATUSUPDATE;
        }

        /// <summary>
        /// Takes a snapshot of position, velocity and status bits under LockObject. When Status is
        /// not a DCMotorStatus, it returns false with a default structure.
        /// </summary>
        private bool PopulateStatusStruct(out DCStatus status)
        {
             status = new DCStatus();

             var dcStatus = Status as DCMotorStatus;
             if (dcStatus != null)
             {
                 lock(LockObject)
                 {
                     status.Position = dcStatus.Position;
                     status.Velocity = dcStatus.Velocity;
                     status.Status = dcStatus.Status;
                 }
                 return true;
             }
             return false;
        }

        /// <summary>
        /// On the initial update, ChannelEnabled is cleared before the snapshot is taken. Both the
        /// DC status structure and its status bits are written, with initialUpdate passed through,
        /// and the same getter is returned whether or not anything was written.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            if (initialUpdate)
            {
                Status.ChannelEnabled = false;
            }

            DCStatus dcStatus;
            if (PopulateStatusStruct(out dcStatus))
            {
                GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_DCSTATUSUPDATE, DeviceAddress, dcStatus, initialUpdate);
                GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_STATUSBITS, DeviceAddress, dcStatus.Status, initialUpdate);
            }

            return DeviceConstants.Getters.MOT_GET_DCSTATUSUPDATE;
        }

        protected override void MoveSimulatorMoveComplete(MoveSimulator.MoveUpdateParams updateParams, MoveSimulator.MoveModes moveMode, MoveSimulator.MoveCompleteTypes completeMode)
        {
            // Refreshes the status first, so the structure sent with the response carries the
            // final position.
            UpdateStatus(updateParams);

            if (EndOfMoveMessages)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Signal End Of Move");
                DCStatus dcStatus;
                if (PopulateStatusStruct(out dcStatus))
                {
                    var data = Utilities.SerializeMessage(dcStatus);
                    // A user stop always sends MOT_MOVE_STOPPED with the status data, whatever the
                    // move mode.
                    if (completeMode == MoveSimulator.MoveCompleteTypes.UserStopped)
                    {
                        GenericMotor.SendChannelResponse(DeviceConstants.Responses.MOT_MOVE_STOPPED, DeviceAddress, 1, data);
                    }
                    else
                    {
                        // Continuous moves and jogs send no completion message, homing sends
                        // MOT_MOVE_HOMED with no payload, and plain moves and jogs send
                        // MOT_MOVE_COMPLETED with the status data.
                        switch (moveMode)
                        {
                            case MoveSimulator.MoveModes.MoveContinuous:
                            case MoveSimulator.MoveModes.JogContinuous:
                                break;
                            case MoveSimulator.MoveModes.Home:
                                GenericMotor.SendChannelResponse(DeviceConstants.Responses.MOT_MOVE_HOMED, DeviceAddress, 1, null);
                                break;
                            case MoveSimulator.MoveModes.Move:
                            case MoveSimulator.MoveModes.Jog:
                                GenericMotor.SendChannelResponse(DeviceConstants.Responses.MOT_MOVE_COMPLETED, DeviceAddress, 1, data);
                                break;
                        }
                    }
                }
            }

        }

        protected override void UpdateStatus(MoveSimulator.MoveUpdateParams updateParams)
        {
            var dcStatus = Status as DCMotorStatus;
            if (dcStatus != null)
            {
                dcStatus.Velocity = (short)Converter.RealToDeviceUnit(updateParams.Velocity, DeviceUnitConverter.UnitTypes.Velocity);
                dcStatus.Position = Converter.RealToDeviceUnit(updateParams.Position, DeviceUnitConverter.UnitTypes.Length);
                dcStatus.InMotionHoming = updateParams.IsHoming;
                // Homed is cleared while homing is in progress and set once a move reports homed.
                // It then stays set through later moves until the next homing.
                if (updateParams.IsHoming)
                    dcStatus.InMotionHomed = false;
                else
                    dcStatus.InMotionHomed = updateParams.IsHomed ||
                                             dcStatus.InMotionHomed;
                // The moving flags include homing, while the jogging flags below are set only
                // while jogging.
                dcStatus.InMotionMovingForward = (updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) && updateParams.Direction == MoveSimulator.Directions.Forwards;
                dcStatus.InMotionMovingReverse = (updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) && updateParams.Direction == MoveSimulator.Directions.Reverse;

                dcStatus.InMotionJoggingForward = updateParams.IsJogging && updateParams.Direction == MoveSimulator.Directions.Forwards;
                dcStatus.InMotionJoggingReverse = updateParams.IsJogging && updateParams.Direction == MoveSimulator.Directions.Reverse;
                // Current limit, settled and tracking are always reported as off.
                dcStatus.MotorCurrentLimit = false;
                dcStatus.Settled = false;
                dcStatus.Tracking = false;

                // A missing channel-enable value counts as enabled through the 0x01 default; any
                // stored value other than 0x01 counts as disabled.
                dcStatus.ChannelEnabled = GenericMotor.RetrieveData<byte>(DeviceConstants.Getters.TLI_GET_CHANNELENABLE, DeviceAddress).GetValueOrDefault(0x01) == 0x01;
                dcStatus.ReverseHardwareLimit = updateParams.ReverseLimitSwitch;
                dcStatus.ForwardHardwareLimit = updateParams.ForwardLimitSwitch;
            }

            // Pushes the refreshed status into the data store before the base class handles the
            // same update.
            UpdateStatus(false);
            base.UpdateStatus(updateParams);
        }


        /// <summary>
        /// Only logs the acknowledgement and always returns true.
        /// </summary>
        public virtual bool AckDCStatus(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.MessageQueue, "DC Status Ack received", Cmd(cmd));
            return true;
        }
    }
}
