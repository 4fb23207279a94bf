/*
 * Supplies a value reading helper shared by function parameter classes, along with the default and
 * copy constructors of several parameter classes and the device-taking constructors of two actor
 * base classes. ReadParameter pulls a named entry from a loosely typed dictionary and falls back
 * to the caller's default on a missing or unconvertible value instead of throwing. Each copy
 * constructor copies the source's fields one by one, so the source must not be null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    public abstract partial class FunctionParameters
    {
        /// <summary>
        /// The named value converted to T; the default when it is missing, null or not convertible.
        /// Enums are read from their name or their number.
        /// </summary>
        public T ReadParameter<T>(Dictionary<string, object> parameters, string parameter, T defaultValue)
        {
            object value;
            // A null dictionary, a missing key and a stored null all give the default without
            // trying any conversion.
            if (parameters == null || !parameters.TryGetValue(parameter, out value) || value == null)
                return defaultValue;
            // A value already of type T is returned as is, skipping conversion.
            if (value is T)
                return (T)value;
            try
            {
                // For enums, a string goes through Enum.Parse, which accepts a member name or a
                // number written as text. Any other value goes through Enum.ToObject, which takes
                // integral numbers. An unknown name throws ArgumentException and so ends in the
                // default.
                if (typeof(T).IsEnum)
                    return (T)(value is string ? Enum.Parse(typeof(T), (string)value) : Enum.ToObject(typeof(T), value));
                // Invariant culture keeps text conversion independent of the machine, so "1.5"
                // reads as 1.5 for a decimal everywhere. A value out of range for T, such as 300
                // for a byte, throws OverflowException and gives the default.
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                // Only these four conversion failures are turned into the default; any other
                // exception passes to the caller.
                return defaultValue;
            }
        }
    }

    public partial class NameTagFunctionParameters
    {
        public NameTagFunctionParameters()
        {
            // Starts as an empty name tag rather than null.
            _nameTag = "";
        }

        public NameTagFunctionParameters(NameTagFunctionParameters source)
        {
            _nameTag = source._nameTag;
        }
    }

    public partial class RepeatFunctionParameters
    {
        public RepeatFunctionParameters()
        {
            // Runs once by default, with an empty name tag.
            _repeatCount = 1;
            _nameTag = "";
        }

        public RepeatFunctionParameters(RepeatFunctionParameters source)
        {
            _repeatCount = source._repeatCount;
            _nameTag = source._nameTag;
        }
    }

    public partial class WaitFunctionParameters
    {
        public WaitFunctionParameters()
        {
            // Waits one second by default.
            _timeMS = 1000;
        }

        public WaitFunctionParameters(WaitFunctionParameters source)
        {
            _timeMS = source._timeMS;
        }
    }

    internal partial class WaitFunction
    {
        /// <summary>The same limits as WaitFunctionParameters.Verify: 1 ms to 6 minutes.</summary>
        public WaitFunction()
            : base("Wait Time", "The time to wait", "", TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(360000), TimeSpan.FromMilliseconds(1))
        {
        }
    }

    public partial class LogOutputParameters
    {
        public LogOutputParameters()
        {
            _message = "log message";
        }

        public LogOutputParameters(LogOutputParameters source)
        {
            _message = source._message;
            // The header is copied too, though the default constructor leaves it at its field
            // default.
            _header = source._header;
        }
    }

    public partial class DigitalOutputActorParameters
    {
        /// <summary>Starts on the first port, set High.</summary>
        public DigitalOutputActorParameters(int minValue, int maxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _outputNumber = minValue;
            _outputPortState = OutputPortStates.High;
        }

        public DigitalOutputActorParameters(DigitalOutputActorParameters source)
        {
            _minValue = source._minValue;
            _maxValue = source._maxValue;
            _outputNumber = source._outputNumber;
            _outputPortState = source._outputPortState;
        }
    }

    public partial class DigitalOutput2ActorParameters
    {
        /// <summary>Starts on the first port, a High pulse of one second.</summary>
        public DigitalOutput2ActorParameters(int minValue, int maxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _outputNumber = minValue;
            _outputPortState = OutputPortStates.High;
            TimerDurationMS = 1000;
        }

        public DigitalOutput2ActorParameters(DigitalOutput2ActorParameters source)
        {
            _minValue = source._minValue;
            _maxValue = source._maxValue;
            _outputNumber = source._outputNumber;
            _outputPortState = source._outputPortState;
            TimerDurationMS = source.TimerDurationMS;
        }
    }
}

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    public abstract partial class TimedFunctionActor
    {
        /// <summary>
        /// Both overloads hand the device and description straight to the base class, one for each
        /// device interface; the stoppable actor below does the same.
        /// </summary>
        public TimedFunctionActor(IGenericDeviceCLI device, string description) : base(device, description)
        {
        }

        public TimedFunctionActor(IGenericCoreDeviceCLI device, string description) : base(device, description)
        {
        }
    }

    public abstract partial class StoppableFunctionActor
    {
        public StoppableFunctionActor(IGenericDeviceCLI device, string description) : base(device, description)
        {
        }

        public StoppableFunctionActor(IGenericCoreDeviceCLI device, string description) : base(device, description)
        {
        }
    }
}
