/*
 * Defines a sequencer step that sends waveform scan move parameters to an advanced motor.
 * SetScanParamsFunctionParameters holds the values, which come from device scan move settings,
 * from a key/value collection or from a copy. The small definition classes each read and write one
 * of those values through an interface and describe its range for editing. SetScanMoveParamsActor
 * registers those definitions, creates and verifies parameter objects, and on Invoke logs the
 * values and passes them to the device with software triggering. Device setting updates refresh
 * the ranges of the two position-based arguments from the motor's physical travel limits.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    /// <summary>
    /// Parameters for the SetScanParams action.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameters" />
    /// <seealso cref="ISetAccelerationArg" />
    /// <seealso cref="ISetAmplitudeArg" />
    /// <seealso cref="ISetFrequencyArg" />
    /// <seealso cref="ISetNumberOfCyclesArg" />
    /// <seealso cref="ISetPatternArg" />
    /// <seealso cref="ISetStartPositionArg" />
    public class SetScanParamsFunctionParameters :
        FunctionParameters,
        ISetAccelerationArg,
        ISetAmplitudeArg,
        ISetFrequencyArg,
        ISetNumberOfCyclesArg,
        ISetPatternArg,
        ISetStartPositionArg
    {
        /// <summary>
        /// Backing values for the six scan arguments plus the trigger; the trigger is carried by
        /// copies and clones but is not read from settings and is not stored in the collection.
        /// </summary>
        private decimal _amplitude;
        private decimal _angularAcceleration;
        private decimal _frequency;
        private int _numberOfCycles;
        ScanMovePattern _pattern;
        ScanMoveTrigger _trigger;
        private decimal _startPosition;

        /// <summary>
        /// Seeds the values from the device's scan move settings; with null settings every field
        /// keeps its default of zero. The trigger is not taken from the settings, and the unsigned
        /// cycle count is narrowed to int, so counts up to int.MaxValue carry over unchanged.
        /// </summary>
        public SetScanParamsFunctionParameters(ScanMoveSettings scanMoveSettings)
        {
            if (scanMoveSettings != null)
            {
                _amplitude = scanMoveSettings.Amplitude;

                _angularAcceleration = scanMoveSettings.AngularAcceleration;

                _frequency = scanMoveSettings.Frequency;

                _numberOfCycles = (int)scanMoveSettings.NumberOfCycles;

                _pattern = scanMoveSettings.ScanPattern;

                _startPosition = scanMoveSettings.StartPosition;

            }
        }

        /// <summary>
        /// Copies all seven values, trigger included, through the virtual properties, so a derived
        /// type's overrides take part; a null source throws NullReferenceException on the first
        /// read. Clone relies on this constructor.
        /// </summary>
        public SetScanParamsFunctionParameters(SetScanParamsFunctionParameters functionActor)
        {
            Amplitude = functionActor.Amplitude;

            AngularAcceleration = functionActor.AngularAcceleration;

            Frequency = functionActor.Frequency;

            NumberOfCycles = functionActor.NumberOfCycles;

            ScanTrigger = functionActor.ScanTrigger;

            ScanPattern = functionActor.ScanPattern;

            StartPosition = functionActor.StartPosition;
        }
        /// <summary>
        /// Used by CreateParameter when the device settings have no scan move section; every value
        /// stays at its type's default of zero.
        /// </summary>
        public SetScanParamsFunctionParameters() { }

        /// <summary>
        /// Returns true only when the parameters are of this type, the device is a
        /// GenericAdvancedMotorCLI and settings are present; the contents of the settings are not
        /// inspected. The bool is marshalled as a single byte.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            if ((functionParameters is SetScanParamsFunctionParameters) && (device is GenericAdvancedMotorCLI) && (settings != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plain virtual accessors with no range checks; the definition classes below read and
        /// write through them via the argument interfaces.
        /// </summary>
        public virtual decimal Amplitude
        {

            get
            {
                return _amplitude;
            }
            set
            {
                _amplitude = value;
            }
        }

        public virtual decimal Frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                _frequency = value;
            }
        }

        public virtual decimal AngularAcceleration
        {
            get
            {
                return _angularAcceleration;
            }
            set
            {
                _angularAcceleration = value;
            }
        }

        public virtual int NumberOfCycles
        {
            get
            {
                return _numberOfCycles;
            }
            set
            {
                _numberOfCycles = value;
            }
        }

        public virtual ScanMovePattern ScanPattern
        {
            get
            {
                return _pattern;
            }
            set
            {
                _pattern = value;
            }
        }

        public virtual ScanMoveTrigger ScanTrigger
        {
            get
            {
                return _trigger;
            }
            set
            {
                _trigger = value;
            }
        }

        public virtual decimal StartPosition
        {
            get
            {
                return _startPosition;
            }
            set
            {
                _startPosition = value;
            }
        }

        /// <summary>
        /// Rebuilds the values from a saved collection, passing a fallback for each key: amplitude,
        /// acceleration and frequency 1, cycles 0, pattern NotSpecified and start position 0. The
        /// trigger is left as it was, and the method returns true whatever was read.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            const decimal zeroValue = 0;
            const decimal oneValue = 1;

            _amplitude = ReadParameter(parameters, "Amplitude", oneValue);

            _angularAcceleration = ReadParameter(parameters, "AngularAcceleration", oneValue);

            _frequency = ReadParameter(parameters, "Frequency", oneValue);

            _numberOfCycles = ReadParameter(parameters, "NumberOfCycles", 0);

            // The pattern goes through the enum reader rather than the plain numeric one.
            _pattern = ReadAndCheckEnum(parameters, "Pattern", ScanMovePattern.NotSpecified);

            _startPosition = ReadParameter(parameters, "StartPosition", zeroValue);

            return true;
        }

        /// <summary>
        /// Writes the same six keys that PopulateFromCollection reads, so a round trip restores
        /// them; the pattern is stored as its enum value and the trigger is left out. Invoke logs
        /// this collection as the parameter list.
        /// </summary>
        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, Object> parameters = new Dictionary<string, object>();

            parameters.Add("Amplitude", _amplitude);

            parameters.Add("AngularAcceleration", _angularAcceleration);

            parameters.Add("Frequency", _frequency);

            parameters.Add("NumberOfCycles", _numberOfCycles);

            parameters.Add("Pattern", _pattern);

            parameters.Add("StartPosition", _startPosition);

            return parameters;
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone carries the trigger as well.
        /// </summary>
        public override FunctionParameters Clone()
        {
            return new SetScanParamsFunctionParameters(this);
        }
    }

    /// <summary>
    /// Function Parameter Definition for the acceleration argument to the SetScanParamsActor.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameterValueDefinition{ISetAccelerationArg}" />
    class SetAccelerationArg : FunctionParameterValueDefinition<ISetAccelerationArg>
    {
        /// <summary>
        /// Maps the generic value definition onto AngularAcceleration; no constructor is declared,
        /// so the base parameterless constructor supplies the labels and limits.
        /// </summary>
        public override decimal GetValue(ISetAccelerationArg fnParameter)
        {
            return fnParameter.AngularAcceleration;
        }

        public override void SetValue(ISetAccelerationArg fnParameter, decimal value)
        {
            fnParameter.AngularAcceleration = value;
        }
    }

    /// <summary>
    /// Function Parameter Definition for the amplitude argument to the SetScanParamsActor.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove.MotorFunctionParameterDefinition{ISetAmplitudeArg}" />
    class SetAmplitudeArg : MotorFunctionParameterDefinition<ISetAmplitudeArg>
    {
        /// <summary>
        /// Gives the name and description shown for the argument; the range is filled in later by
        /// UpdateSettings.
        /// </summary>
        public SetAmplitudeArg() :
            base("Amplitude", "The required waveform amplitude", 0)
        { }

        public override decimal GetValue(ISetAmplitudeArg fnParameter)
        {
            return fnParameter.Amplitude;
        }

        public override void SetValue(ISetAmplitudeArg fnParameter, decimal value)
        {
            fnParameter.Amplitude = value;
        }

        /// <summary>
        /// Sets the amplitude range to the motor's physical travel limits: for example, MinPosUnit
        /// 0 and MaxPosUnit 25 give a range of 0 to 25. It then takes the step from GetBestStep
        /// over that range, with 100 as an argument. The base update runs first, so any limits it
        /// sets are replaced here. The raised event carries an empty name and a factor that is
        /// always 1.
        /// </summary>
        public override void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            const double stepScale = 1;

            base.UpdateSettings(motorSettings);

            double factor = stepScale;

            MinValue = motorSettings.Physical.MinPosUnit;

            MaxValue = motorSettings.Physical.MaxPosUnit;

            var max = MaxValue;

            var step = Utility.GetBestStep(MinValue, max, 100, false);

            Step = step;

            var decimalFactor = (decimal)factor;

            raise_ActorSettingsChanged(this, new ActorSettingsChangedEventArgs("", decimalFactor));
        }
    }
    /// <summary>
    /// Function Parameter Definition for the frequency argument to the SetScanParamsActor.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameterValueDefinition{ISetFrequencyArg}" />
    class SetFrequencyArg : FunctionParameterValueDefinition<ISetFrequencyArg>
    {
        /// <summary>
        /// Frequency keeps the base definition's labels and range; only the value mapping is
        /// defined here.
        /// </summary>
        public override decimal GetValue(ISetFrequencyArg fnParameter)
        {

            return fnParameter.Frequency;
        }

        public override void SetValue(ISetFrequencyArg fnParameter, decimal value)
        {
            fnParameter.Frequency = value;
        }
    }
    /// <summary>
    /// Function Parameter Definition for the number of cycles argument to the SetScanParamsActor.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameterIntDefinition{ISetNumberOfCyclesArg}" />
    class SetNumberOfCyclesArg : FunctionParameterIntDefinition<ISetNumberOfCyclesArg>
    {
        /// <summary>
        /// Range 0 to int.MaxValue in steps of 1 with an empty unit label; these limits are fixed
        /// and are not refreshed from device settings.
        /// </summary>
        public SetNumberOfCyclesArg()
            : base("Number Of Cycles", "The required number of cycles", "", 0, int.MaxValue, 1) { }

        public override int GetValue(ISetNumberOfCyclesArg fnParameter)
        {

            return fnParameter.NumberOfCycles;
        }

        public override void SetValue(ISetNumberOfCyclesArg fnParameter, int value)
        {
            fnParameter.NumberOfCycles = value;
        }
    }
    /// <summary>
    /// Function Parameter Definition for the pattern argument to the SetScanParamsActor.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameterEnumDefinition{ISetPatternArg, ScanMovePattern}" />
    class SetPatternArg : FunctionParameterEnumDefinition<ISetPatternArg, ScanMovePattern>
    {
        public SetPatternArg() :
            base("Scan Pattern", "The required scan pattern")
        {

            // Display labels for each pattern offered, including the unset NotSpecified value.
            Values.Add(ScanMovePattern.NotSpecified, "Unset");
            Values.Add(ScanMovePattern.Sine, "Sine Wave");
            Values.Add(ScanMovePattern.Triangle, "TriangleWave");
        }

        public override ScanMovePattern GetValue(ISetPatternArg fnParameter)
        {
            return fnParameter.ScanPattern;
        }

        public override void SetValue(ISetPatternArg fnParameter, ScanMovePattern value)
        {
            fnParameter.ScanPattern = value;
        }
    }

    /// <summary>
    /// Function Parameter Definition for the start position argument to the SetScanParamsActor.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove.MotorFunctionParameterDefinition{ISetStartPositionArg}" />
    class SetStartPositionArg : MotorFunctionParameterDefinition<ISetStartPositionArg>
    {
        public SetStartPositionArg() :
            base("Start Position", "The required waveform start position  and centre of movement.", 0)
        { }

        public override decimal GetValue(ISetStartPositionArg fnParameter)
        {
            return fnParameter.StartPosition;
        }

        public override void SetValue(ISetStartPositionArg fnParameter, decimal value)
        {
            fnParameter.StartPosition = value;
        }

        /// <summary>
        /// Like the amplitude argument, takes its range from the physical position limits and its
        /// step from GetBestStep, and reports a factor of 1; the actor's UpdateSettings refreshes
        /// both arguments together.
        /// </summary>
        public override void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            const double stepScale = 1;

            base.UpdateSettings(motorSettings);

            double factor = stepScale;

            MinValue = motorSettings.Physical.MinPosUnit;

            MaxValue = motorSettings.Physical.MaxPosUnit;

            var max = MaxValue;

            var step = Utility.GetBestStep(MinValue, max, 100, false);

            Step = step;

            var decimalFactor = (decimal)factor;

            raise_ActorSettingsChanged(this, new ActorSettingsChangedEventArgs("", decimalFactor));
        }
    }

    /// <summary>
    /// <para>
    /// Sets the various scan loop move parameters. This must be called before starting the Scan Loop Move.
    /// </para>
    /// <para>
    /// Though named 'Set scan parameters' the  start position, amplitude and frequency parameters 
    /// are the waveform's start position, amplitude and frequency parameters.
    /// </para>
    /// <para>
    /// Angular Acceleration For Kineseis, the definition of acceleration is defined as the maximum allowed 
    /// acceleration of a motor motion. The Kinesis will generate the profile following the trapezoid (original) 
    /// or sinusoidal movement curve with or without constant acceleration zone (slope 2 acceleration) and the
    /// maximum desired acceleration will be observed. If DC servo motor has very low acceleration capability,
    /// then the sinusoidal movement (slope 1 acceleration) will be triggered (no constant acceleration zone).
    /// </para>
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionActor" />
    public class SetScanMoveParamsActor : FunctionActor
    {
        #region Fields

        /// <summary>
        /// The definitions are kept as fields so that UpdateSettings can reach the amplitude and
        /// start position arguments after they have been added to FunctionDefinitions.
        /// </summary>
        SetAccelerationArg _setAccelerationArg;
        SetAmplitudeArg _setAmplitudeArg;
        SetFrequencyArg _setFrequencyArg;
        SetNumberOfCyclesArg _setNumberOfCyclesArg;
        SetPatternArg _setPatternArg;
        SetStartPositionArg _setStartPositionArg;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SetScanMoveParamsActor" /> class.
        /// </summary>
        /// <param name="device">The device to which the actor applies.</param>
        public SetScanMoveParamsActor(IGenericDeviceCLI device) :
            base(device, "Set the Jog Parameters for subsequent Jog commands.", FunctionActorTypes.DeviceCmd)
        {
            _setAccelerationArg = new SetAccelerationArg();
            _setAmplitudeArg = new SetAmplitudeArg();
            _setFrequencyArg = new SetFrequencyArg();
            _setNumberOfCyclesArg = new SetNumberOfCyclesArg();
            _setPatternArg = new SetPatternArg();
            _setStartPositionArg = new SetStartPositionArg();

            // A new list replaces whatever the base held, and the six definitions are then added
            // in a fixed order.
            FunctionDefinitions = new List<FunctionParameterDefinition>();

            FunctionDefinitions.Add(_setAccelerationArg);
            FunctionDefinitions.Add(_setAmplitudeArg);
            FunctionDefinitions.Add(_setFrequencyArg);
            FunctionDefinitions.Add(_setNumberOfCyclesArg);
            FunctionDefinitions.Add(_setPatternArg);
            FunctionDefinitions.Add(_setStartPositionArg);
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Returns a more descriptive message describing the function actor.
        /// </summary>
        /// <value>
        /// The long description.
        /// </value>
        public override string LongDescription
        {
            get
            {
                // The result always ends with the platform newline.
                string n = Environment.NewLine;

                return "This function will set the parameters for a Scan Move." + n;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Invokes the function with the specified parameters.
        /// </summary>
        /// <param name="params">The parameters.</param>
        /// <param name="sequenceLogger">The sequence logger.</param>
        /// <returns><c>true</c> if the function has succeeded, <c>false</c> if the function has failed.</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {

            // The device is cast both to the advanced motor type, for its ID and exception
            // forwarding, and to ISetScanMoveParams, which performs the write; all three casts
            // must succeed.
            var device = _device;
            var motor = device as GenericAdvancedMotorCLI;

            ISetScanMoveParams scanMoveParams = device as ISetScanMoveParams;

            // Just to keep it wafer thin we'll do a last-ditch verify here.
            SetScanParamsFunctionParameters scanParams = @params as SetScanParamsFunctionParameters;

            if ((motor != null) && (scanMoveParams != null) && (scanParams != null))
            {
                string id = motor.DeviceID;

                string description = "Set Scan Move Parameters";
                // The entry is logged before anything is sent, so the log records the attempt even
                // if the device then rejects it.
                var posameters = scanParams.CreateCollection();

                sequenceLogger.LogDeviceEntry(id, description, posameters);

                // Copies the six values into the device-level structure; ScanTrigger on the
                // parameters is not used, because the trigger is fixed to Software below.
                ScanMoveParameters parameters = new ScanMoveParameters();

                parameters.Amplitude = scanParams.Amplitude;

                parameters.AngularAcceleration = scanParams.AngularAcceleration;

                parameters.Frequency = scanParams.Frequency;

                parameters.NumberOfCycles = scanParams.NumberOfCycles;

                parameters.ScanPattern = scanParams.ScanPattern;

                parameters.StartPosition = scanParams.StartPosition;

                parameters.TriggerMode = ScanMoveTrigger.Software;

                // A DeviceException is logged, passed to the motor's ForwardException and reported
                // as false; any other exception is not caught here and reaches the caller.
                try
                {
                    scanMoveParams.SetScanMoveParams(parameters);
                    return true;
                }
                catch (DeviceException de)
                {
                    string desc = "Sequence Error";
                    sequenceLogger.LogError(motor.DeviceID, desc, de);

                    motor.ForwardException(this, new ExceptionUpdateEventArgs(de.DeviceID, de));
                    return false;
                }

            }
            // Reached when the device lacks either interface or the parameters are another type; a
            // diagnostic is recorded and false is returned without touching the device.
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", null, null);
            return false;
        }

        /// <summary>
        /// Seeds new parameters from the current device settings when those settings provide a scan
        /// move section; otherwise every value starts at zero. A null ScanMove does no harm here,
        /// because that constructor checks for null.
        /// </summary>
        public override FunctionParameters CreateParameter()
        {
            var setting = _deviceSettings as IScanMoveSettings;
            if (setting != null)
            {
                return new SetScanParamsFunctionParameters(setting.ScanMove);
            }
            else
            {
                return new SetScanParamsFunctionParameters();
            }
        }

        /// <summary>
        /// Passes the device and settings to the static Verify; settings that are not
        /// MotorDeviceSettings become null and so fail verification.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool VerifyParameters(FunctionParameters @params)
        {
            var type = _device;
            var status = _deviceSettings as MotorDeviceSettings;

            return SetScanParamsFunctionParameters.Verify(@params, type, status);
        }

        /// <summary>
        /// Refreshes only when UsesSettingsID accepts the given section, and only when the settings
        /// are both MotorDeviceSettings and IScanMoveSettings. Only amplitude and start position
        /// depend on travel limits, so the other four definitions keep their fixed ranges.
        /// </summary>
        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);

            if (UsesSettingsID(settingsID))
            {
                var settings = deviceSettings as MotorDeviceSettings;
                if ((settings != null) && deviceSettings is IScanMoveSettings)
                {
                    _setAmplitudeArg.UpdateSettings(settings);
                    _setStartPositionArg.UpdateSettings(settings);
                }
            }
        }
        #endregion Methods
    }
}
