/*
 * Carries the direction for a continuous move, defaulting to Forward, and stores it in the
 * name/value collection under "Direction" as an Int32. It has the same shape as the jog parameter
 * class but is a distinct type, so each actor's cast accepts only its own parameters.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveContinuousFunctionParameters : FunctionParameters, ISetDirectionFunction
    {

        #region Constructors

        public MoveContinuousFunctionParameters(MoveContinuousFunctionParameters functionActor)
        {
            Direction = functionActor.Direction;
        }

        public MoveContinuousFunctionParameters()
        {
            Direction = MotorDirection.Forward;
        }

        #endregion

        /// <summary>
        /// Fails for null, for any other FunctionParameters type, and for a direction other than
        /// Forward or Backward. The result depends only on the parameters object.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            var functionParams = functionParameters as MoveContinuousFunctionParameters;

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

            // Uses the same key that CreateCollection writes, so a collection round-trips. The
            // method always returns true.
            Direction = ReadAndCheckEnum(parameters, "Direction", MotorDirection.Forward);

            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> collection = new Dictionary<string, object>();


            collection.Add("Direction", (Int32) Direction);


            return collection;
        }

        public override FunctionParameters Clone()
        {
            // Copies through the constructor above, which carries over Direction.
            return new MoveContinuousFunctionParameters(this);
        }

        #endregion
    }
}
