using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Logging;
using System.Threading;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// Move the device to a position. 
    /// </summary>
    public class MoveToExtActor : StoppableFunctionActor
    {
        private SetPositionFunction _setPositionFunction;
        private SetMaxVelocityFunction _setMaxVelocityFunction;
        private SetAccelerationFunction _setAccelerationFunction;

        public override string LongDescription
        {
            get
            {
                string rotationDescription = "If a Rotational Stage is fitted, then the limits are defined by the Rotation Mode.";
                return "This function will move the Motor to the specified position, using the supplied parameters." + Environment.NewLine + rotationDescription;
            }
        }

        /// <summary>
        /// Construct a new instance of the <see cref="MoveToExtActor"/> class.
        /// </summary>
        /// <param name="device">The device instance this function operates on.</param>
        public MoveToExtActor(IGenericDeviceCLI device)
            : base(device, "Move the Motor to the specified position.")
        {
            AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);

            // The four definitions are added in this order: position, acceleration, maximum
            // velocity, restore flag. Position is the only one built with the device, and only
            // these three are kept in fields so UpdateSettings can refresh them.
            _setPositionFunction = new SetPositionFunction(device, "Position", "Target Position");
            _setMaxVelocityFunction = new SetMaxVelocityFunction("Maximum Velocity", "The Maximum Velocity for the move");
            _setAccelerationFunction = new SetAccelerationFunction("Acceleration", "The Acceleration for the move");
            FunctionDefinitions = new List<FunctionParameterDefinition>();
            FunctionDefinitions.Add(_setPositionFunction);
            FunctionDefinitions.Add(_setAccelerationFunction);
            FunctionDefinitions.Add(_setMaxVelocityFunction);
            FunctionDefinitions.Add(new SetResetFunction("Restore Parameters", "Restore original parameters on completion"));
        }

        /// <summary>
        /// Stop the device.
        /// </summary>
        /// <param name="sequenceLogger">A logging implementation to log the sequence execution.</param>
        /// <param name="callback">
        /// A delegate performed on command completion.
        /// <para>
        /// Note that the command ID will be unique only for messages of the same type.
        /// </para>
        /// </param>
        /// <returns>Message ID, can be used for distinction for responses.</returns>
        public override ulong Stop(ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            // Returns 0 and sends nothing when the device is not a GenericAdvancedMotorCLI. The
            // returned ID is kept in _stopID to match the stop completion.
            GenericAdvancedMotorCLI device = _device as GenericAdvancedMotorCLI;
            if (device != null)
            {
                sequenceLogger.LogDeviceEntry(device.DeviceID, "Stopped");
                ulong id = device.Stop(callback);
                _stopID = id;
                return id;
            }
            return 0;
        }

        /// <summary>
        /// Invokes the function to run on a device.
        /// </summary>
        /// <param name="params">Parameters to configure the function with.</param>
        /// <param name="sequenceLogger">A logging implementation to log the sequence execution.</param>
        /// <param name="callback">
        /// A delegate performed on command completion.
        /// <para>
        /// Note that the command ID will be unique only for messages of the same type.
        /// </para>
        /// </param>
        /// <returns>Message ID, can be used for distinction for responses.</returns>
        public override ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            GenericAdvancedMotorCLI device = _device as GenericAdvancedMotorCLI;
            MoveToExtFunctionParameters parms = @params as MoveToExtFunctionParameters;
            // A wrong device or parameter type falls through to the diagnostic below and returns
            // 0, so 0 means no command was issued.
            if ((device != null) && (parms != null))
            {
                sequenceLogger.LogDeviceEntry(device.DeviceID, "Move Absolute", parms.CreateCollection());

                // The move runs with only acceleration and maximum velocity from the parameters.
                // Minimum velocity is always set to 0 here, whatever the device held before.
                VelocityParameters_DeviceUnit par = new VelocityParameters_DeviceUnit();
                par.Acceleration = device.UnitConverter.RealToDeviceUnit(parms.Acceleration, DeviceUnitConverter.UnitType.Acceleration, true);
                par.MaxVelocity = device.UnitConverter.RealToDeviceUnit(parms.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true);
                par.MinVelocity = 0;

                try
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(device.DeviceID, "Set velocity parameters", parms.CreateCollection());
                    // The current velocity settings must be read before the new ones are written.
                    // Otherwise PostStepInvoke would have nothing to restore. If this read throws,
                    // ParameterStore keeps its old value.
                    parms.ParameterStore = device.GetVelocityParams_DeviceUnit();
                    device.SetVelocityParams_DeviceUnit(par);
                    // Leaves 100 ms between the velocity write and the move command below. Every
                    // Invoke pays this delay.
                    Thread.Sleep(100);
                }
                catch (DeviceException e)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", e);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    // If this write fails, no move is sent. ParameterStore may already hold the
                    // read-back values, so a later PostStepInvoke with Reset can still write them
                    // back.
                    return 0;
                }

                // Converts the position with the last flag false, while velocity and acceleration
                // above pass true.
                int position = device.UnitConverter.RealToDeviceUnit(parms.Position, DeviceUnitConverter.UnitType.Length, false);
                
                try
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(device.DeviceID, "Move absolute", parms.CreateCollection());
                    ulong id = device.MoveTo_DeviceUnit(position, callback);
                    // The move ID is kept in _commandID so completion of this step can be matched.
                    // The callback fires on that completion, not on the velocity write.
                    _commandID = id;
                    return id;
                }
                catch (DeviceException e)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", e);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                }
                // A failed move returns 0, but the new velocity settings stay on the device until
                // PostStepInvoke restores them.
                return 0;
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device");
            return 0;
        }

        /// <summary>
        /// Completes any post processing that overlaps with other sequence moves.    
        /// </summary>
        /// <param name="params">Parameters to configure the function with.</param>
        /// <param name="sequenceLogger">A logging implementation to log the sequence execution.</param>
        public override bool PostStepInvoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            GenericAdvancedMotorCLI device = _device as GenericAdvancedMotorCLI;
            MoveToExtFunctionParameters parms = @params as MoveToExtFunctionParameters;
            if ((device != null) && (parms != null))
            {
                try
                {
                    // Restores only when the flag is set and Invoke actually read the old values.
                    // With Reset off, the move's speed and acceleration stay in force after the
                    // step. The method still returns true when nothing is restored.
                    if (parms.Reset && (parms.ParameterStore != null))
                    {
                        sequenceLogger.LogDeviceEntry(device.DeviceID, "Reset Velocity Parameters");
                        device.SetVelocityParams_DeviceUnit(parms.ParameterStore);  // Restore the previous settings
                    }
                    return true;
                }
                catch (DeviceException e)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", e);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    return false;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device");
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            // Without motor settings, the parameters fall back to their defaults instead of the
            // device's control values.
            MotorDeviceSettings settings = _deviceSettings as MotorDeviceSettings;
            if (settings != null)
            {
                return new MoveToExtFunctionParameters(settings.Control);
            }
            return new MoveToExtFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return MoveToExtFunctionParameters.Verify(@params, _device, _deviceSettings as MotorDeviceSettings);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);

            // Refresh the settings, when this section has been updated
            if (UsesSettingsID(settingsID))
            {
                MotorDeviceSettings MOTORDeviceSettings = deviceSettings as MotorDeviceSettings;
                if (MOTORDeviceSettings != null)
                {
                    _setPositionFunction.UpdateSettings(MOTORDeviceSettings);
                    _setMaxVelocityFunction.UpdateSettings(MOTORDeviceSettings);
                    _setAccelerationFunction.UpdateSettings(MOTORDeviceSettings);
                }
            }
        }
    }
}
