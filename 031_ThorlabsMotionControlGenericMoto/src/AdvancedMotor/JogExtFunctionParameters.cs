/*
 * Extends the jog parameter set with a motor direction and a reset flag, and adds a ParameterStore
 * slot that holds jog parameters in device units. Verify runs the base range checks first and then
 * also requires this exact parameter type and a direction of Forward or Backward.
 * PopulateFromCollection and CreateCollection call the base versions first and then add
 * "Direction" and "RestoreParams", so a collection written by one reads back through the other.
 * Clone goes through the copy constructor.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class JogExtFunctionParameters : SetJogParsFunctionParameters, ISetDirectionFunction, IResetParamsFunction
    {
        private MotorDirection _direction;
        private bool _resetParams;
        /// <summary>
        /// Backing field for ParameterStore; neither CreateCollection nor PopulateFromCollection
        /// touches it.
        /// </summary>
        private JogParameters_DeviceUnit _originalParameters;  

        /// <summary>
        /// The base constructor copies the jog settings when they are non-null; Reset keeps its
        /// default of false.
        /// </summary>
        public JogExtFunctionParameters(JogSettings jogSettings) : base(jogSettings)
        {
            this.Direction = MotorDirection.Forward;
        }
        /// <summary>
        /// The base values, Direction and Reset are copied here; ParameterStore starts from its
        /// default.
        /// </summary>
        public JogExtFunctionParameters(JogExtFunctionParameters functionActor) : base(functionActor)
        {
            this.Direction = functionActor.Direction;
            this.Reset = functionActor.Reset;
        }

        /// <summary>
        /// The base fields keep their defaults, so StepSize is zero and Verify fails until it is
        /// set.
        /// </summary>
        public JogExtFunctionParameters()
        {
            this.Direction = MotorDirection.Forward;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            if (!SetJogParsFunctionParameters.Verify(functionParameters, device, settings))
            {
                return false;
            }

            JogExtFunctionParameters setJogParams = functionParameters as JogExtFunctionParameters;
            if (setJogParams == null)
            {
                return false;
            }

            return ((setJogParams.Direction == MotorDirection.Backward) ||
                   (setJogParams.Direction == MotorDirection.Forward));
        }

        public virtual MotorDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public virtual bool Reset
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _resetParams; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _resetParams = value; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            base.PopulateFromCollection(parameters);
            this.Direction = ReadAndCheckEnum(parameters, "Direction", MotorDirection.Forward);
            // The flag is read from "RestoreParams", the key it is written under.
            this.Reset = ReadParameter(parameters, "RestoreParams", false);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> parameters = base.CreateCollection();
            parameters.Add("Direction", (int)this.Direction);
            parameters.Add("RestoreParams", this.Reset);
            return parameters;
        }

        public override FunctionParameters Clone()
        {
            return new JogExtFunctionParameters(this);
        }

        public JogParameters_DeviceUnit ParameterStore
        {
            get { return _originalParameters; }
            set { _originalParameters = value; }
        }
    }
}
