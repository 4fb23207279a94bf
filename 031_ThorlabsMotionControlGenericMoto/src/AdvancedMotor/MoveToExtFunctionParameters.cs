/*
 * Holds the inputs of a move-to that also carries velocity settings: a target Position, a Reset
 * flag, and a ParameterStore for velocity parameters read from the device. Velocity fields and
 * their serialisation come from SetVelocityParsFunctionParameters, and this class adds the
 * "MoveTo" and "RestoreParams" keys on top of them. Verify converts Position to device units and
 * checks it against the motor's position limits. Clone goes through the copy constructor.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveToExtFunctionParameters : SetVelocityParsFunctionParameters, ISetPositionFunction, IResetParamsFunction
    {
        private decimal _position;
        private bool _resetParams;
        /// <summary>
        /// Holds the velocity parameters read from the device so they can be written back later. It
        /// is not part of CreateCollection.
        /// </summary>
        private VelocityParameters_DeviceUnit _originalParameters;
        public MoveToExtFunctionParameters(ControlSettings controlSettings) : base(controlSettings)
        {
            // Velocity fields come from the base class using controlSettings, and the position
            // starts at 0.
            this.Position = 0;
        }

        /// <summary>
        /// Copies the position and Reset; ParameterStore is left at its default in the
        /// copy.
        /// </summary>
        public MoveToExtFunctionParameters(MoveToExtFunctionParameters functionActor) : base(functionActor)
        {
            this.Position = functionActor.Position;
            this.Reset = functionActor.Reset;
        }

        public MoveToExtFunctionParameters()
        {
            this.Position = 0;
        }

        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = device as GenericAdvancedMotorCLI;
            MoveToExtFunctionParameters functionParameter = functionParameters as MoveToExtFunctionParameters;
            // Returns false for a wrong device or parameter type rather than throwing.
            if (genericAdvancedMotorCLI == null || functionParameter == null)
            {
                return false;
            }
            int num = genericAdvancedMotorCLI.UnitConverter.RealToDeviceUnit(functionParameter.Position, DeviceUnitConverter.UnitType.Length, false);
            // The limit check runs in device units with the default PositionType.
            return genericAdvancedMotorCLI.MotorPositionLimits.IsValidPosition(num, default(PositionType));
        }

        public virtual decimal Position
        {
            get
            {
                return this._position;
            }
            set
            {
                this._position = value;
            }
        }

        public virtual bool Reset
        {
            get
            {
                return this._resetParams;
            }
            set
            {
                this._resetParams = value;
            }
        }

        public override bool PopulateFromCollection(System.Collections.Generic.Dictionary<string, object> parameters)
        {
            // The base reads the velocity keys first. This method returns true whatever the base
            // returns.
            base.PopulateFromCollection(parameters);
            // A missing "MoveTo" key gives position 0.
            this.Position = base.ReadParameter<decimal>(parameters, "MoveTo", 0);
            // Reads the same "RestoreParams" key that CreateCollection writes.
            this.Reset = base.ReadParameter<bool>(parameters, "RestoreParams", false);
            return true;
        }

        public override System.Collections.Generic.Dictionary<string, object> CreateCollection()
        {
            // The base dictionary, which holds the velocity entries, is extended with two keys.
            System.Collections.Generic.Dictionary<string, object> strs = base.CreateCollection();
            strs.Add("MoveTo", this.Position);
            strs.Add("RestoreParams", this.Reset);
            return strs;
        }

        public override string GetDetails(System.Collections.Generic.Dictionary<string, string> units)
        {
            string str = "";
            if (units != null && units.ContainsKey("Position"))
            {
                str = units["Position"];
            }
            // With units {"Position": "mm"} and Position 12.5 this gives "12.5 mm". Without that
            // key it gives "12.5 " with a trailing space.
            return string.Format("{0} {1}", this.Position, str);
        }


        public override FunctionParameters Clone()
        {
            return new MoveToExtFunctionParameters(this);
        }

        public VelocityParameters_DeviceUnit ParameterStore
        {
            get
            {
                return this._originalParameters;
            }
            set
            {
                this._originalParameters = value;
            }
        }
    }
}
