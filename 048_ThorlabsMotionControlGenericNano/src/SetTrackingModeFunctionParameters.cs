/*
 * Holds the single operating-mode argument for the set-tracking-mode actor and converts it to and
 * from a string-keyed dictionary used for storage and logging. The mode starts as Tracking in the
 * parameterless constructor and is also the fallback passed when reading the collection. Verify
 * accepts only modes whose values fall from Tracking through CircleMove inclusive, so validity
 * depends on the order in which the enum declares its members.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    public class SetTrackingModeFunctionParameters : FunctionParameters, ISetTrackingModeFunction
    {
        private NanoTrakStatus.OperatingModes _mode;

        public SetTrackingModeFunctionParameters(SetTrackingModeFunctionParameters functionActor)
        {
            this.Mode = functionActor.Mode;
        }

        public SetTrackingModeFunctionParameters()
        {
            this.Mode = NanoTrakStatus.OperatingModes.Tracking;
        }

        /// <summary>
        /// Hides the base Verify with 'new static'; the device argument is not consulted, only the
        /// parameter type and mode range.
        /// </summary>
        public new static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            SetTrackingModeFunctionParameters functionParam = functionParameters as SetTrackingModeFunctionParameters;
            if (functionParam == null)
            {
                return false;
            }

            // Inclusive range check on the enum's underlying values, so an integer cast to the
            // enum outside that span is rejected.
            return (functionParam.Mode >= NanoTrakStatus.OperatingModes.Tracking && functionParam.Mode <= NanoTrakStatus.OperatingModes.CircleMove);
        }

        #region ISetTrackingModeFunction Members

        public virtual NanoTrakStatus.OperatingModes Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }
        #endregion

        #region FunctionActor Overrides
        public override bool PopulateFromCollection(System.Collections.Generic.Dictionary<string, object> parameters)
        {
            // Tracking is passed as the fallback mode, and the method returns true whatever value
            // is read.
            this.Mode = ReadAndCheckEnum<NanoTrakStatus.OperatingModes>(parameters, "Mode", NanoTrakStatus.OperatingModes.Tracking);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> setTrackingModeParameters = new System.Collections.Generic.Dictionary<string, object>();
            // The mode is stored as its integer value rather than its name.
            setTrackingModeParameters.Add("Mode", (int)_mode);
            return setTrackingModeParameters;
        }

        public override string GetDetails(Dictionary<string, string> units)
        {
            // Returns the string attached to the mode value; the units dictionary is not used.
            return Tools.Common.EnumAttribute.GetStringValue(_mode);
        }

        public override FunctionParameters Clone()
        {
            // Goes through the copy constructor, so the clone starts with the same Mode as this
            // instance.
            return new SetTrackingModeFunctionParameters(this);
        }
        #endregion
    }
}
