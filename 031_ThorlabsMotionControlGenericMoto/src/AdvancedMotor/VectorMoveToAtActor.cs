/*
 * Runs one synchronized absolute move of up to three channels of a rack device as a stoppable
 * sequence step. Invoke first saves the velocity parameters of each valid bay onto the parameters
 * object. It then converts each selected channel's real position to device units and sends all
 * targets in a single multi-channel move. It records the channels used as a bit mask that Stop
 * later passes to the device. PostStepInvoke writes the saved velocity parameters back when Reset
 * is set. UpdateWithChannelSettings enables each channel's position definition as that channel's
 * settings arrive, and adds per-channel use flags once all three are enabled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// Invoke, Stop and PostStepInvoke share state through _activeChannels and through the
    /// ParameterStore carried on the parameters object.
    /// </summary>
    public class VectorMoveToAtActor : StoppableFunctionActor
    {
        /// <summary>
        /// Position definitions for channels 1 to 3. Until all three are enabled, their IsEnabled
        /// flags decide which channels Invoke moves.
        /// </summary>
        private SetPositionVectorFunction _setPosition1Function;
        private SetPositionVectorFunction _setPosition2Function;
        private SetPositionVectorFunction _setPosition3Function;
        /// <summary>
        /// The velocity and acceleration definitions are refreshed only from channel 1's settings
        /// in UpdateWithChannelSettings.
        /// </summary>
        private SetMaxVelocityFunction _setMaxVelocityFunction;
        private SetAccelerationFunction _setAccelerationFunction;
        /// <summary>
        /// Bit mask of the channels moved by the last Invoke: bit 0 is channel 1, bit 1 is channel
        /// 2 and bit 2 is channel 3. For example, moving channels 1 and 3 gives 1 + 4 = 5. It stays
        /// 0 until Invoke runs, and Stop sends it to the device.
        /// </summary>
        private int _activeChannels;

        #region constructors
        /// <summary>
        /// The definition list built here starts as positions 1 to 3, then acceleration, maximum
        /// velocity and the restore flag.
        /// </summary>
        public VectorMoveToAtActor (IGenericRackDevice device)
            : base((IGenericCoreDeviceCLI)device, "Move the Motors to the specified positions synchronously.")
        {
            _activeChannels = 0;
            // These are the settings sections this actor declares. UpdateWithChannelSettings acts
            // only when UsesSettingsID accepts the incoming section.
            this.AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            this.AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);

            // Each position definition is bound to its channel object, taken from the rack
            // indexer, and to its channel number.
            _setPosition1Function = new SetPositionVectorFunction(device[(Int16)1], 1, "Channel 1 Position", "Channel 1 Target Position");
            _setPosition2Function = new SetPositionVectorFunction(device[(Int16)2], 2, "Channel 2 Position", "Channel 2 Target Position");
            _setPosition3Function = new SetPositionVectorFunction(device[(Int16)3], 3, "Channel 3 Position", "Channel 3 Target Position");
            _setMaxVelocityFunction = new SetMaxVelocityFunction("Maximum Velocity", "The Maximum Velocity for the move");
            _setAccelerationFunction = new SetAccelerationFunction("Acceleration", "The Acceleration for the move");
            // The order of the adds matters: UpdateWithChannelSettings later inserts at indices 0,
            // 2 and 4, and that places each use-channel entry directly before its position entry
            // only with this exact layout.
            FunctionDefinitions = new List<FunctionParameterDefinition>();
            FunctionDefinitions.Add(_setPosition1Function);
            FunctionDefinitions.Add(_setPosition2Function);
            FunctionDefinitions.Add(_setPosition3Function);
            FunctionDefinitions.Add(_setAccelerationFunction);
            FunctionDefinitions.Add(_setMaxVelocityFunction);
            FunctionDefinitions.Add(new SetResetFunction("Restore Parameters", "Restore original parameters on completion"));
        }
        #endregion

        /// <summary>
        /// Returns a Long Description
        /// </summary>
        public override string LongDescription
        {
            get
            {
                return "This function will move motor channels to the specified positions synchronously, using the supplied parameters.";
            }
        }

        /// <summary>
        /// Invokes Stop, can be used in the FunctionActor context.
        /// </summary>
        /// <param name="sequenceLogger">The SequenceLogger</param>
        /// <returns>CommandID</returns>
        public override UInt64 Stop(ISequenceLogger sequenceLogger, Action<UInt64> callback)
        {
            // Stops only the channels in _activeChannels. It stores a fresh ID in _stopID and
            // passes it to the callback before returning it. If the device has no multi-channel
            // move, it returns 0 and the callback is never called.
            IGenericCoreDeviceCLI device = _coreDevice;
            IMultiChannelMove adMoveDevice = device as IMultiChannelMove;
            if (adMoveDevice != null)
            {
                sequenceLogger.LogDeviceEntry(device.DeviceID, "Stopped", null);

                // If Invoke has not run, the mask is 0.
                adMoveDevice.Stop((uint)_activeChannels);
                UInt64 stopID = (UInt64)NewUniqueID();
                _stopID = stopID;
                callback(stopID);
                return _stopID;
            }
            else
                return 0;
        }

        /// <summary>
        /// Invokes the function, can be used in the FunctionActor context.
        /// </summary>
        /// <param name="sequenceLogger">The SequenceLogger</param>
        /// <returns>CommandID</returns>
        public override UInt64 Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<UInt64> callback)
        {
            // Returns the move command ID, or 0 when the device or parameters have the wrong type
            // or a DeviceException occurs. In every 0 case the callback is not passed to any move.
            IGenericCoreDeviceCLI device = _coreDevice;
            IGenericRackDevice rack = device as IGenericRackDevice;
            IMultiChannelMove adMoveDevice = device as IMultiChannelMove;
            VectorMoveToAtFunctionParameters parameters = @params as VectorMoveToAtFunctionParameters;
            if (adMoveDevice != null && parameters != null)
            {
                Dictionary<String, Object> logData = parameters.CreateCollection();
                sequenceLogger.LogDeviceEntry(rack.DeviceID, "Vector Move Absolute", logData);
                try
                {
                    // Records the current velocity parameters of each valid bay that is a
                    // GenericAdvancedMotorCLI, keyed by bay number. Bays that are invalid or of
                    // another type are absent, so PostStepInvoke does not touch them.
                    Dictionary<Int16, VelocityParameters_DeviceUnit> parameterStore = new Dictionary<Int16, VelocityParameters_DeviceUnit>();
                    for (Int16 bay = 1; bay <= 3; bay++)
                    {
                        if (rack.IsBayValid(bay))
                        {
                            GenericAdvancedMotorCLI device1 = rack[bay] as GenericAdvancedMotorCLI;
                            if (device1 != null)
                                parameterStore.Add(bay, device1.GetVelocityParams_DeviceUnit());
                        }
                    }
                    // This is stored on the parameters object so that PostStepInvoke, which
                    // receives the same parameters, can restore it.
                    parameters.ParameterStore = parameterStore;
                }
                catch (DeviceException devException)
                {
                    sequenceLogger.LogError(rack.DeviceID, "Sequence Error", devException);
                    rack.ForwardException(this, new ExceptionUpdateEventArgs(devException.DeviceID, devException));
                    return 0;
                }
                try
                {
                    List<MultiChannelMoveTarget> targets = new List<MultiChannelMoveTarget>();
                    // The use-channel definitions exist only once all three positions are enabled.
                    // Before that, the Use flags are overwritten from which position definitions
                    // are enabled.
                    if (!All3channelsEnabled())
                    {
                        parameters.UseChannel1 = _setPosition1Function.IsEnabled;
                        parameters.UseChannel2 = _setPosition2Function.IsEnabled;
                        parameters.UseChannel3 = _setPosition3Function.IsEnabled;
                    }
                    // The mask is cleared before it is rebuilt, so channels from an earlier Invoke
                    // do not carry over to Stop.
                    _activeChannels = 0;
                    for (Int16 i = 1; i <= 3; i ++)
                    {
                         // A channel is moved only if its Use flag is set and, further down, its
                         // rack entry is a GenericAdvancedMotorCLI.
                         if ((i == 1 && parameters.UseChannel1) || (i == 2 && parameters.UseChannel2) || (i == 3 && parameters.UseChannel3))
                        {
                            GenericAdvancedMotorCLI motor = rack[i] as GenericAdvancedMotorCLI;
                            if (motor != null)
                            {
                                MultiChannelMoveTarget target = new MultiChannelMoveTarget();
                                // Picks Position1, Position2 or Position3 to match channel i.
                                decimal position = i == 1 ? parameters.Position1 : (i == 2 ? parameters.Position2: parameters.Position3);
                                // Each channel uses its own unit converter, so the same real
                                // position can give a different encoder count on each channel.
                                Int32 encPosition = motor.UnitConverter.RealToDeviceUnit(position, DeviceUnitConverter.UnitType.Length, false);
                                target.ChannelNumber = i;
                                target.TargetPosition = encPosition;
                                targets.Add(target);
                                // For example, i = 3 adds 1 << 2 = 4.
                                _activeChannels += 1 << (i -1);

                            }
                        }
                    }
                    EventLogManager.DefaultLogger.RecordDiagnostic(rack.DeviceID, "Vector move absolute", parameters.CreateCollection());
                    decimal maxVelocity = parameters.MaxVelocity;
                    decimal acceleration = parameters.Acceleration;

                    // All targets go in one call, with the acceleration and maximum velocity
                    // passed in real units. The returned ID is kept in _commandID.
                    UInt64 moveID = adMoveDevice.MoveToAt_DeviceUnits(targets,acceleration, maxVelocity, callback);
                    _commandID = moveID;
                    return moveID;
                }
                catch (DeviceException devException)
                {
                    sequenceLogger.LogError(rack.DeviceID, "Sequence Error", devException);
                    rack.ForwardException(this, new ExceptionUpdateEventArgs(devException.DeviceID, devException));
                    return 0;
                }
            }
            else
            {
                // Reached when the device is not an IMultiChannelMove or the parameters are not
                // VectorMoveToAtFunctionParameters.
                EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", null, null);
            }
            return 0;
        }

        /// <summary>
        /// Overridable, can be used after a step of Invoke is performed.
        /// </summary>
        /// <param name="sequenceLogger">The SequenceLogger</param>
        /// <returns>False if an error occurs or function should indicate a stop condition.</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        public override bool PostStepInvoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            // Returns true after a successful restore or when no restore is requested. Returns
            // false on a DeviceException or on wrong device or parameter types.
            IGenericRackDevice rack = _coreDevice as IGenericRackDevice;
            VectorMoveToAtFunctionParameters parameters = @params as VectorMoveToAtFunctionParameters;
            if (rack != null && parameters != null)
            {
                try
                {
                    // ParameterStore is null when Invoke did not get as far as saving the
                    // parameters, so there is nothing to restore.
                    if (parameters.Reset && parameters.ParameterStore != null)
                    {
                        sequenceLogger.LogDeviceEntry(rack.DeviceID, "Reset Velocity Parameters", null);
                        // Only the bays saved by Invoke are written back, each with its own saved
                        // velocity parameters.
                        foreach (KeyValuePair<Int16, VelocityParameters_DeviceUnit> kvp in parameters.ParameterStore)
                        {
                            (rack[kvp.Key] as GenericAdvancedMotorCLI).SetVelocityParams_DeviceUnit(kvp.Value);
                        }
                    }
                    return true;
                }
                catch (DeviceException devException)
                {
                    sequenceLogger.LogError(rack.DeviceID, "Sequence Error", devException);
                    rack.ForwardException(this, new ExceptionUpdateEventArgs(devException.DeviceID, devException));
                    return false;
                }
            }
            else
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", null, null);
            }
            return false;
        }
        /// <summary>
        /// Creates a new parameters for this function.
        /// </summary>
        /// <returns>FunctionParameters, can be null if created outside the context of a sequence, simulation or batch.</returns>
        public override FunctionParameters CreateParameter()
        {
            // Seeds the new parameters from the Control section when the cached settings are
            // MotorDeviceSettings. Otherwise it falls back to the defaults of the parameterless
            // constructor.
            MotorDeviceSettings controlSettins = _deviceSettings as MotorDeviceSettings;
            if (controlSettins != null)
                return new VectorMoveToAtFunctionParameters(controlSettins.Control);
            else
                return new VectorMoveToAtFunctionParameters();
        }

        ///<summary>
        /// Verifies the parameters in the FunctionParameters collection
        /// Returns true if the parameters are invalid
        ///</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool VerifyParameters(FunctionParameters @params)
        {
            // Passes the device and the motor settings, or null if the settings are another type,
            // to the static Verify.
            return VectorMoveToAtFunctionParameters.Verify(@params, _device, _deviceSettings as MotorDeviceSettings);
        }

        /// <summary>
        /// Left empty. Updates for this actor come per channel through UpdateWithChannelSettings.
        /// </summary>
        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
        }

        /// <summary>
        ///  updates function settings for a mutlichannel device
        /// </summary>
        public override void UpdateWithChannelSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID, int channelNumber)
        {
            // Calls base.UpdateSettings directly, since this class's own UpdateSettings override
            // does nothing.
            base.UpdateSettings(deviceSettings, settingsID);
            if (UsesSettingsID(settingsID))
            {
                MotorDeviceSettings motorSettings = deviceSettings as MotorDeviceSettings;
                if (motorSettings != null)
                {
                    // Saves the state before this channel is enabled, so the insert below can
                    // detect the call that completes the set.
                    bool allChannels = All3channelsEnabled();
                    switch (channelNumber)
                    {
                        // Only channel 1 refreshes the velocity and acceleration definitions.
                        // Updates for channels 2 and 3 touch only their own position.
                        case 1:
                            _setPosition1Function.UpdateSettings(motorSettings);
                            _setPosition1Function.IsEnabled = true;
                            _setMaxVelocityFunction.UpdateSettings(motorSettings);
                            _setAccelerationFunction.UpdateSettings(motorSettings);
                            break;
                        case 2:
                            _setPosition2Function.UpdateSettings(motorSettings);
                            _setPosition2Function.IsEnabled = true;
                            break;
                        case 3:
                            _setPosition3Function.UpdateSettings(motorSettings);
                            _setPosition3Function.IsEnabled = true;
                            break;
                    }
                    // Fires only on the call that turns the last position definition on. Nothing
                    // in this class sets IsEnabled back to false, so the use-channel definitions
                    // are not inserted again.
                    if (!allChannels && All3channelsEnabled())
                        {
                            // Tracing the list [P1,P2,P3,Acc,Vel,Reset]: the first insert gives
                            // [U1,P1,...]. The second gives [U1,P1,U2,P2,P3,...]. The third gives
                            // [U1,P1,U2,P2,U3,P3,Acc,Vel,Reset].
                            FunctionDefinitions.Insert(0, new UseChannelVectorFunction(1));
                            FunctionDefinitions.Insert(2, new UseChannelVectorFunction(2));
                            FunctionDefinitions.Insert(4, new UseChannelVectorFunction(3));
                        }

                }
            }
        }

        /// <summary>
        /// Returns true only when the position definitions of channels 1, 2 and 3 are all enabled.
        /// Invoke and UpdateWithChannelSettings branch on it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool All3channelsEnabled()
        {
            return _setPosition1Function.IsEnabled && _setPosition2Function.IsEnabled && _setPosition3Function.IsEnabled;
        }
    }
}
