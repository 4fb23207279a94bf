/*
 * Holds the single direction argument for a jog, defaulting to Forward. It converts this to and
 * from the name/value collection used by sequences, where it is stored under "Direction" as an
 * Int32.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class JogFunctionParameters : FunctionParameters, ISetDirectionFunction
    {

        #region Constructors

        public JogFunctionParameters(JogFunctionParameters functionActor)
        {

            Direction = functionActor.Direction;
        }

        public JogFunctionParameters()
        {
            Direction = MotorDirection.Forward;
        }

        #endregion

        /// <summary>
        /// Accepts only a JogFunctionParameters whose direction is Forward or Backward. Null, any
        /// other parameters type, or any other enum value fails. The result depends only on the
        /// parameters object.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            var functionParams = functionParameters as JogFunctionParameters;

            if (functionParams == null)
            {
                return false;
            }

            if (functionParams.Direction != MotorDirection.Forward && functionParams.Direction != MotorDirection.Backward)
            {
                return false;
            }

            return true;
        }



        #region Properties

        public virtual MotorDirection Direction { get; set; }
        #endregion

        #region Overrides of FunctionParameters

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {

            // Reads the same key that CreateCollection writes, so a collection round-trips. The
            // method always reports success.
            Direction = ReadAndCheckEnum(parameters, "Direction", MotorDirection.Forward);

            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> collection = new Dictionary<string, object>();

            collection.Add("Direction", (Int32)Direction);

            return collection;
        }

        /// <summary>
        /// Clone goes through the copy constructor, which copies Direction, an enum value.
        /// </summary>
        public override FunctionParameters Clone()
        {
            return new JogFunctionParameters(this);
        }

        #endregion
    }
}
