/*
 * Extends the velocity parameter set with a relative move's step size, direction and a Reset flag,
 * so one function carries both the velocity and the move. Each override calls the base class first
 * and then adds its own values. Verify runs the velocity checks before the step and direction
 * checks. CreateCollection and PopulateFromCollection handle "Step", "Direction" and
 * "RestoreParams" alongside whatever keys the base uses. GetDetails renders only the signed step
 * and its unit, not the velocity values.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;


namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveRelativeExtFunctionParameters : SetVelocityParsFunctionParameters, ISetDirectionFunction, ISetStepSizeFunction, IResetParamsFunction
    {

        #region Constructors

        /// <summary>
        /// Seeds the velocity values from the control settings through the base constructor and the
        /// step from the jog step size. Reset keeps its default of false.
        /// </summary>
        public MoveRelativeExtFunctionParameters(ControlSettings controlSettings, JogSettings jogSettings):base(controlSettings)
        {
            StepSize = jogSettings.JogStepSize;
            Direction = MotorDirection.Forward;

        }

        /// <summary>
        /// Copies the velocity values through the base copy constructor, then step, direction and
        /// Reset.
        /// </summary>
        public MoveRelativeExtFunctionParameters(MoveRelativeExtFunctionParameters functionActor):base(functionActor)
        {
            StepSize = functionActor.StepSize;
            Direction = functionActor.Direction;
            Reset = functionActor.Reset;
        }


        /// <summary>
        /// The default step is 0.1 and the direction Forward; Reset stays false.
        /// </summary>
        public MoveRelativeExtFunctionParameters()
        {
            StepSize = 0.1m;
            Direction = MotorDirection.Forward;
        }

        #endregion

        /// <summary>
        /// For example, with MaxPosUnit 25, a step of 0.1 Backward passes as long as the base
        /// velocity check passes. A step of 0, a negative step or 26 fails.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            const int _minPositiveReal = 0;


            // The velocity checks run first, so a failure there returns false before the cast
            // below.
            if (!SetVelocityParsFunctionParameters.Verify(functionParameters, device, settings))
            {
                return false;
            }
            var functionParams = functionParameters as MoveRelativeExtFunctionParameters;

            if (functionParams == null)
            {
                return false;
            }

            Int32 valid;
            // The upper bound, the physical maximum position, is inclusive. The lower bound is
            // exclusive, so the step must be strictly positive.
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

        public virtual bool Reset { get; set; }

        #endregion

        #region Overrides of FunctionParameters

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            base.PopulateFromCollection(parameters);
            // Passes 0.1 for the step, matching the parameterless constructor.
            StepSize = ReadParameter(parameters, "Step", (decimal)0.1);


            Direction = ReadAndCheckEnum(parameters, "Direction", MotorDirection.Forward);

            // Reads the key "RestoreParams", the same key that CreateCollection writes.
            Reset = ReadParameter(parameters, "RestoreParams", false);

            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            // Starts from the base collection, so the velocity keys sit beside the three added
            // here.
            Dictionary<string, object> collection = base.CreateCollection();


            collection.Add("Step", (object)StepSize);
            collection.Add("Direction", (object)(Int32)Direction);
            collection.Add("RestoreParams", (object)Reset);

          


            return collection;
        }

        public override string GetDetails(Dictionary<string, string> units)
        {
            string prefix;

            string stepUnit = "";
            if (units != null && units.ContainsKey("Move Step Size"))
            {
                stepUnit = units["Move Step Size"];
            }

            // A Backward direction is shown by a minus prefix. For example, step 2.5 Backward with
            // the "Move Step Size" unit "mm" gives "-2.5 mm". With no such unit, the text ends in
            // a space.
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
            return new MoveRelativeExtFunctionParameters(this);
        }

        public VelocityParameters_DeviceUnit ParameterStore { get ; set; }

        #endregion

       




    }
}
