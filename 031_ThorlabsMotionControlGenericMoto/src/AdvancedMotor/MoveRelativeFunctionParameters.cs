/*
 * Holds the step size and direction for a plain relative move. The defaults are 0.1 and Forward,
 * or the jog step size when the object is built from jog settings. Verify bounds the step against
 * the motor's physical maximum position, and CreateCollection and PopulateFromCollection exchange
 * the values under "Step" and "Direction". GetDetails formats a signed step with its unit for
 * display.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveRelativeFunctionParameters : FunctionParameters, ISetDirectionFunction, ISetStepSizeFunction
    {

        #region Constructors

        /// <summary>
        /// Starts from the configured jog step, so a new relative move uses the same distance as a
        /// jog.
        /// </summary>
        public MoveRelativeFunctionParameters(JogSettings jogSettings)
        {
            StepSize = jogSettings.JogStepSize;
            Direction = MotorDirection.Forward;

        }

        public MoveRelativeFunctionParameters(MoveRelativeFunctionParameters functionActor)
        {
            StepSize = functionActor.StepSize;
            Direction = functionActor.Direction;
        }


        public MoveRelativeFunctionParameters()
        {
            StepSize = 0.1m;
            Direction = MotorDirection.Forward;
        }

        #endregion

        /// <summary>
        /// Accepts a step in the range (0, settings.Physical.MaxPosUnit] with direction Forward or
        /// Backward. For example, with a maximum of 25, a step of 25 passes but 0 and 25.01 fail. A
        /// wrong parameters type returns false before settings is read.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            const int _minPositiveReal = 0;

            var functionParams = functionParameters as MoveRelativeFunctionParameters;

            if (functionParams == null)
            {
                return false;
            }

            // valid is only a 1/0 flag converted to the returned bool.
            Int32 valid;
            if (functionParams.StepSize > _minPositiveReal &&
                functionParams.StepSize <= settings.Physical.MaxPosUnit &&

                (functionParams.Direction == MotorDirection.Forward ||
                 functionParams.Direction == MotorDirection.Backward))  
            {
                valid = 1;
            }
            else
            {
                valid = 0; 
            } 
            return valid != 0 ;
        }

        #region Properties

        public virtual decimal StepSize { get; set; }


        public virtual MotorDirection Direction { get; set; }

        #endregion

        #region Overrides of FunctionParameters

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            
            // Passes 0.1 for the step, matching the parameterless constructor, and reads the same
            // keys CreateCollection writes.
            StepSize = ReadParameter(parameters, "Step", (decimal)0.1);


            Direction = ReadAndCheckEnum(parameters, "Direction", MotorDirection.Forward);

            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> collection = new Dictionary<string, object>();


            collection.Add("Step", (object)StepSize);
            // Direction is stored as its Int32 value and read back through ReadAndCheckEnum.
            collection.Add("Direction", (object)(Int32)Direction);

            return collection;
        }

        /// <summary>
        /// Negates the displayed step for Backward. For example, step 0.5 Backward with a "Move
        /// Step Size" unit of "deg" gives "-0.5 deg".
        /// </summary>
        public override string GetDetails(Dictionary<string, string> units)
        {
            string prefix;

            string stepUnit = "";
            if (units != null && units.ContainsKey("Move Step Size"))
            {
                stepUnit = units["Move Step Size"];
            }

            if (Direction == MotorDirection.Forward)
            {
                prefix = "";
            }
            else
            {
                prefix = "-";
            }
            
            return string.Format("{0}{1} {2}", prefix, StepSize, stepUnit);
        }

        public override FunctionParameters Clone()
        {
            return new MoveRelativeFunctionParameters(this);
        }

        #endregion

    }
}
