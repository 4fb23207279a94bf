using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// Shared base for TimeSpan parameters; it keeps the range, step and units that the editor
    /// shows and that validation uses.
    /// </summary>
    public abstract class FunctionParameterTimeSpanDefinitionBase : FunctionParameterDefinition
    {
        private TimeSpan _minValue;
        private TimeSpan _maxValue;
        private TimeSpan _step;
        private string _units;

        public abstract TimeSpan GetValue(FunctionParameters functionParameter);

        public abstract void SetValue(FunctionParameters functionParameter, TimeSpan value);

        public FunctionParameterTimeSpanDefinitionBase(string name, string description, string units, TimeSpan minValue, TimeSpan maxValue, TimeSpan step) : base(name, description, FunctionParameterDefinition.FunctionType.TimeSpanType)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _step = step;
            _units = units;
        }

        public TimeSpan MinValue => _minValue;

        public TimeSpan MaxValue => _maxValue;

        public TimeSpan Step => _step;

        public string Units => _units;

        /// <summary>
        /// Appends the allowed range to the description. For example, a range of 0 to 5 minutes
        /// shows as "Range 00:00:00 to 00:05:00" on a second line.
        /// </summary>
        public override string Description => string.Format("{0}{1}Range {2} to {3}", base.Description, Environment.NewLine, _minValue, _maxValue);
    }

    public abstract partial class FunctionParameterTimeSpanDefinition<U> : FunctionParameterTimeSpanDefinitionBase where U : IFunctionParameters
    {
        public abstract TimeSpan GetValue(U functionParameter);

        public abstract void SetValue(U functionParameter, TimeSpan value);

        public FunctionParameterTimeSpanDefinition(string name, string description, string units, TimeSpan minValue, TimeSpan maxValue, TimeSpan step) : base(name, description, units, minValue, maxValue, step)
        {
        }

        private bool QuickValidateIntParameter(U functionParameters, FunctionParameterDefinition.ValidationMethod mode)
        {
            TimeSpan timeSpan = GetValue(functionParameters);
            // Loose mode accepts any value without checking it.
            if (mode != FunctionParameterDefinition.ValidationMethod.Loose)
            {
                if (timeSpan >= MinValue && timeSpan <= MaxValue)
                    return true;
                if (mode == FunctionParameterDefinition.ValidationMethod.Correct)
                {
                    long maxTicks = MaxValue.Ticks;
                    long minTicks = MinValue.Ticks;
                    // Clamps by ticks. For example, with a range of 1 to 10 s, a value of 12 s
                    // becomes 10 s and 0 s becomes 1 s.
                    var newTimeSpan = new TimeSpan(Math.Min(Math.Max(timeSpan.Ticks, minTicks), maxTicks));
                    timeSpan = newTimeSpan;
                    SetValue(functionParameters, newTimeSpan);
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns ModifiedValid after clamping, and puts the old and new values in the feedback
        /// text so the user can see what changed.
        /// </summary>
        private FunctionParameterDefinition.ValidationResult ValidateIntParameter(U functionParameters, bool autoCorrect, ref string feedback)
        {
            TimeSpan timeSpan = GetValue(functionParameters);
            if (timeSpan >= MinValue && timeSpan <= MaxValue)
            {
                feedback = null;
                return FunctionParameterDefinition.ValidationResult.Valid;
            }
            if (autoCorrect)
            {
                TimeSpan oldTimeSpan = timeSpan;
                long maxTicks = MaxValue.Ticks;
                long minTicks = MinValue.Ticks;
                timeSpan = new TimeSpan(Math.Min(Math.Max(timeSpan.Ticks, minTicks), maxTicks));
                feedback = string.Format("{0} - {1} was Out Of Range and has been replaced by {2}", Name, oldTimeSpan, timeSpan);
                SetValue(functionParameters, timeSpan);
                return FunctionParameterDefinition.ValidationResult.ModifiedValid;
            }
            feedback = string.Format("{0} - {1} is Out Of Range", Name, timeSpan);
            return FunctionParameterDefinition.ValidationResult.Invalid;
        }
    }

    /// <summary>
    /// The constructor shown passes no name, units or limits, so this type needs a matching base
    /// constructor for it to be built.
    /// </summary>
    internal partial class WaitFunction : FunctionParameterTimeSpanDefinition<ISetWaitFunction>
    {
        public override TimeSpan GetValue(ISetWaitFunction functionParameter)
        {
            return TimeSpan.FromMilliseconds(functionParameter.TimeMS);
        }

        public override void SetValue(ISetWaitFunction functionParameter, TimeSpan value)
        {
            // The cast truncates fractional milliseconds, for example 1.9 ms is stored as 1. It
            // would overflow for values above int.MaxValue milliseconds.
            functionParameter.TimeMS = (int)value.TotalMilliseconds;
        }
    }

    /// <summary>Parameters used to control this function actor.</summary>
    public partial class WaitFunctionParameters : FunctionParameters, ISetWaitFunction
    {
        private int _timeMS;

        /// <summary>Check that the supplied parameters to this actor are compatible</summary>
        /// <param name="functionParameters">The function parameters being used with this actor.</param>
        /// <returns>If the supplied functionParameters are compatible with this actor “True” is returned.</returns>
        public static bool Verify(FunctionParameters functionParameters)
        {
            var waitParameters = functionParameters as WaitFunctionParameters;
            if (waitParameters == null)
                return false;
            // Valid waits run from 1 ms up to 360000 ms, which is 6 minutes; zero and negative
            // values are rejected.
            return waitParameters.TimeMS > 0 && waitParameters.TimeMS <= 360000;
        }

        /// <summary>Gets or sets the time of the wait period in ms.</summary>
        public virtual int TimeMS {
            get => _timeMS;
            set => _timeMS = value;
        }

        /// <summary>Provide a means for populating this class from a dictionary collection.</summary>
        /// <param name="parameters">The dictionary collection to populate from</param>
        /// <returns>If the popluation is successful true is returned.</returns>
        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // The wait is saved under the key "Time", not "TimeMS"; a missing key gives 1000 ms.
            TimeMS = ReadParameter(parameters, "Time", 1000);
            return true;
        }

        /// <summary>Provide a means for creating a dictionary collection from this instance.</summary>
        /// <returns>The dictionay collection made from this instance.</returns>
        public override Dictionary<string, object> CreateCollection()
        {
            var dictionary = new Dictionary<string, object>();
            dictionary.Add("Time", TimeMS);
            return dictionary;
        }

        /// <summary>Return an string giving the current details (as opposed to the description) of this instance.</summary>
        /// <param name="units">If the function parameters has units as a required attribute then the caller includes them in this dictionary.</param>
        /// <returns>String representation of these parameters.</returns>
        public override string GetDetails(Dictionary<string, string> units)
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(TimeMS);
            // Shows only minutes, seconds and milliseconds, so hours are dropped. For example,
            // 65500 ms shows as "01:05.500"; any valid wait stays within 6 minutes.
            return timeSpan.ToString("mm\\:ss\\.fff");
        }

        /// <summary>Make and return a copy of this instance.</summary>
        /// <returns>A clone of these parameters.</returns>
        public override FunctionParameters Clone()
        {
            return new WaitFunctionParameters(this);
        }
    }

    /// <summary>An actor used to wait for a given duration.</summary>
    public class WaitActor : FunctionActor
    {
        /// <summary>Gets a description for use with the NodeView function sequencer.</summary>
        public override string LongDescription {
            get {
                return "This function will hold the device in it's current state for the specified duration.";
            }
        }

        /// <summary>Constructs a wait actor with a given device.</summary>
        /// <param name="device">The device to wait until after invoking a command.</param>
        public WaitActor(IGenericCoreDeviceCLI device) : base(device, "Wait for the specified duration.", FunctionActorTypes.Command | FunctionActorTypes.Wait)
        {
            List<FunctionParameterDefinition> functionParameterDefinitionList = new List<FunctionParameterDefinition>();
            _functionDefinitions = functionParameterDefinitionList;
            functionParameterDefinitionList.Add(new WaitFunction());
        }

        /// <summary>Performs the required work.</summary>
        /// <param name="params">The parameters to use when waiting (this command requires a WaitFunctionParameters instance).</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>Returns true always since no work was required</returns>
        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            // Only logs the step; the actor does not wait, and the parameters are not read here.
            // _coreDevice must not be null, or this line throws.
            sequenceLogger.LogDeviceEntry(_coreDevice.DeviceID, "Waiting", null);
            return true;
        }

        /// <summary>Create an instance of the required function parameters with required defaults</summary>
        /// <returns>An instance of the required function parameters</returns>
        public override FunctionParameters CreateParameter()
        {
            return new WaitFunctionParameters();
        }

        /// <summary>Verify or correct the supplied parameter collection for valid limits etc.</summary>
        /// <param name="params">The parameter object to be verified.</param>
        /// <returns>Returns true if the parameter passed are comatible with this actor</returns>
        public override bool VerifyParameters(FunctionParameters @params)
        {
            return WaitFunctionParameters.Verify(@params);
        }
    }
}
