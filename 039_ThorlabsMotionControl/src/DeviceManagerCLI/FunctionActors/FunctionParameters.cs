using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    public abstract partial class FunctionParameters
    {
        /// <summary>
        /// Clone an instance of FunctionParameters. It is the responsibility of the concrete class
        /// to implement this function.
        /// </summary>
        /// <returns>FunctionParameters</returns>
        public abstract FunctionParameters Clone();

        public FunctionParameters()
        {
        }

        /// <summary>
        /// Provides a default PopulateFromCollection implementation which always succeeds.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // Succeeds without reading the dictionary, even an empty or null one, and leaves all
            // current values unchanged.
            return true;
        }

        /// <summary>
        /// Provides a default GetDetails implementation which returns the empty string
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public virtual string GetDetails(Dictionary<string, string> units)
        {
            return "";
        }

        /// <summary>
        /// Provides a default CreateCollection implementation which returns an empty collection
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<string, object> CreateCollection()
        {
            return new Dictionary<string, object>();
        }

        public bool CheckParameter(Dictionary<string, object> parameters, string parameter)
        {
            // Looking up a null key throws ArgumentNullException.
            return parameters.ContainsKey(parameter);
        }

        public T ReadAndCheckEnum<T>(Dictionary<string, object> parameters, string parameter, T defaultValue) where T : Enum
        {
            T value = ReadParameter<T>(parameters, parameter, defaultValue);

            // A value that is not a named member of T is replaced by defaultValue, for example an
            // integer outside the enum or an unnamed flag combination.
            if (!Enum.IsDefined(typeof(T), value))
            {
                value = defaultValue;
            }
            return value;
        }
    }

    public abstract class TimedFunctionParameters : FunctionParameters, ITimedFunctionParameters
    {
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            // Any other FunctionParameters type fails verification.
            if (functionParameters is TimedFunctionParameters timedFunctionParameter)
            {
                // Only the upper limit is applied: 10000 passes and 10001 fails.
                return (((timedFunctionParameter.TimerDurationMS  <= MaxTimedDurationMS)));
            }
            return false;
        }

        /// <summary>
        /// Gets the maximum duration for any TimedFunction (10 seconds)
        /// </summary>
        public static int MaxTimedDurationMS => 10000;

        /// <summary>
        /// Gets the minimum duration for any TimedFunction.
        /// </summary>
        public static int MinTimedDurationMS => 10;

        private int _timerDurationMS;
        public virtual int TimerDurationMS
        {
            get { return _timerDurationMS; }
            set { _timerDurationMS = value; }
        }

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // The key must match the one written in CreateCollection so that a saved duration
            // round-trips.
            TimerDurationMS = ReadParameter<int>(parameters, "TimerDurationMS", 1000);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            // Starts from the base collection so base entries are kept. Add throws if a base class
            // has already added the same key.
            Dictionary<string, object> parameters = base.CreateCollection();
            parameters.Add("TimerDurationMS", this.TimerDurationMS);
            return parameters;
        }



    }
}
