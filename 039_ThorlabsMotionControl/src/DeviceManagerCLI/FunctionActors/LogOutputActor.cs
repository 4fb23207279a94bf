/*
 * Defines a sequence step that writes a user-supplied message into the sequence log, either as a
 * device header or as a device comment. Two parameter definitions expose the Message text and the
 * Header flag of an ILogOutputFunction to the editor. LogOutputParameters stores both values and
 * round-trips them through a string-keyed dictionary under the keys LogMessage and Header.
 * LogOutputActor supplies a fresh LogOutputParameters from CreateParameter and accepts it in
 * VerifyParameters only when it carries a non-empty message. Its Invoke chooses the logger call
 * from the Header flag.
 */
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    #region LogOutputFunction

    /// <summary>
    /// Binds the "Log Output" string parameter to the Message property, so the text is read and
    /// written through GetValue and SetValue rather than by touching the parameters object
    /// directly.
    /// </summary>
    internal class LogOutputMessageFunction : FunctionParameterStrDefinition<ILogOutputFunction>
    {
        public LogOutputMessageFunction() : base("Log Output", "output a message to the log")
        {
        }

        public override string GetValue(ILogOutputFunction functionParameter)
        {
            return functionParameter.Message;
        }

        public override void SetValue(ILogOutputFunction functionParameter, string value)
        {
            functionParameter.Message = value;
        }
    }

    /// <summary>
    /// Binds the "Header" boolean parameter to the Header property; when it is true, Invoke logs
    /// the message as a device header instead of a comment.
    /// </summary>
    internal class LogOutputHeaderFunction : FunctionParameterBoolDefinition<ILogOutputFunction>
    {
        public LogOutputHeaderFunction() : base("Header", "Add message as a header")
        {
        }

        public override bool GetValue(ILogOutputFunction functionParameter)
        {
            return functionParameter.Header;
        }

        /// <summary>
        /// The I1 marshalling attribute makes the bool cross an interop boundary as a single byte
        /// rather than the default four-byte BOOL.
        /// </summary>
        public override void SetValue(ILogOutputFunction functionParameter, [MarshalAs(UnmanagedType.I1)] bool value)
        {
            functionParameter.Header = value;
        }
    }

    #endregion
    
    #region LogOutputParameters

    public partial class LogOutputParameters : FunctionParameters, ILogOutputFunction
    {
        private string _message;
        private bool _header;
        
        /// <summary>
        /// Rejects anything that is not a LogOutputParameters, then requires a message that is
        /// neither null nor empty; the header flag plays no part. A whitespace-only message such as
        /// " " still passes.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters)
        {
            LogOutputParameters lpf = functionParameters as LogOutputParameters;
            if (lpf == null)
            {
                return false;
            }
            return (!string.IsNullOrEmpty(lpf.Message));
        }

        public virtual string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public virtual bool Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public override bool PopulateFromCollection(System.Collections.Generic.Dictionary<string, object> parameters)
        {
            // The third argument of each ReadParameter call is the fallback value: "log message"
            // for the text and false for the header flag. The method returns true whatever was
            // read.
            Message  = ReadParameter<string>(parameters, "LogMessage", @"log message");
            Header = ReadParameter<bool>(parameters, "Header", false);

            return true;
        }

        public override System.Collections.Generic.Dictionary<string, object> CreateCollection()
        {
            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();

            // Uses the same two keys that PopulateFromCollection reads, so a saved collection
            // reloads into an object with the same message and flag.
            dict.Add("LogMessage", Message);
            dict.Add("Header", Header);

            return dict;
        }

        /// <summary>
        /// Gets a short description of the parameters that are stored in this FunctionParameters object
        /// </summary>
        /// <returns> The string short description </returns>
        public override string GetDetails(System.Collections.Generic.Dictionary<string, string> units)
        {
            // The short description is the raw message; the units dictionary is not consulted.
            return Message;
        }

        /// <summary>
        /// Clones the specified parameters.
        /// </summary>
        /// <returns></returns>
        public override FunctionParameters Clone()
        {
            return new LogOutputParameters(this);
        }
    }

    #endregion

    /// <summary>
    /// The code to output a string to the log file.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionActor" />
    public class LogOutputActor : FunctionActor
    {
        /// <summary>
        /// Gets a description of the type of movement that is performed by this actor.
        /// </summary>
        /// <value>The long description.</value>
        public override string LongDescription
        {
            get
            {
                return @"This function will output the supplied message to the sequence log.";
            }
        }


        /// <summary>
        /// Registers the message and header definitions so both values can be edited for this step;
        /// the DeviceCmd type marks it as a device command.
        /// </summary>
        public LogOutputActor(IGenericCoreDeviceCLI device)
            : base(device, "Log a message to the Sequence Log.", FunctionActorTypes.DeviceCmd)
        {
            _functionDefinitions = new System.Collections.Generic.List<FunctionParameterDefinition>()
            {
              new LogOutputMessageFunction(),
              new LogOutputHeaderFunction(), 
            };
            return;
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            LogOutputParameters lpf = @params as LogOutputParameters;
           // Header true sends the text to LogDeviceHeader and false makes it a device comment.
           // For example, Header=false with Message="Start" logs the comment "Start" under the
           // core device's ID. Both branches return true.
           if (lpf.Header)
            {
                sequenceLogger.LogDeviceHeader(_coreDevice.DeviceID, lpf.Message);
            }
            else
            {
            sequenceLogger.LogDeviceComments(_coreDevice.DeviceID, lpf.Message);
            }
            return true;
        }

        public override FunctionParameters CreateParameter()
        {
            return new LogOutputParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return LogOutputParameters.Verify(@params);
        }
    }
}
