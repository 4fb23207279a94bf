using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// Saved parameters for an absolute move with its own velocity settings, an option to restore
    /// the old ones, and storage for those old ones.
    /// </summary>
    public class MoveToExtFunctionParameters : SetVelocityParsFunctionParameters, ISetPositionFunction, IResetParamsFunction
    {
        private decimal _position;
        private bool _resetParams;
        private VelocityParameters_DeviceUnit _originalParameters;
        public MoveToExtFunctionParameters(ControlSettings controlSettings) : base(controlSettings)
        {
            int num = 0;
            decimal num1 = (decimal)num;
            this.Position = num1;
        }

        /// <summary>
        /// Copies the position and Reset; ParameterStore is left at its default in the
        /// copy.
        /// </summary>
        public MoveToExtFunctionParameters(MoveToExtFunctionParameters functionActor) : base(functionActor)
        {
            decimal position = functionActor.Position;
            this.Position = position;
            this.Reset = functionActor.Reset;
        }

        public MoveToExtFunctionParameters()
        {
            int num = 0;
            decimal num1 = (decimal)num;
            this.Position = num1;
        }

        /// <summary>
        /// Only the position is checked against the motor limits; the velocity values are not
        /// checked here.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = device as GenericAdvancedMotorCLI;
            MoveToExtFunctionParameters functionParameter = functionParameters as MoveToExtFunctionParameters;
            if (genericAdvancedMotorCLI == null || functionParameter == null)
            {
                return false;
            }
            int num = genericAdvancedMotorCLI.UnitConverter.RealToDeviceUnit(functionParameter.Position, DeviceUnitConverter.UnitType.Length, false);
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

        /// <summary>
        /// Reads the velocity values first, then position and the restore flag; missing entries
        /// give 0 and false.
        /// </summary>
        public override bool PopulateFromCollection(System.Collections.Generic.Dictionary<string, object> parameters)
        {
            int num = 0;
            base.PopulateFromCollection(parameters);
            decimal num1 = (decimal)num;
            decimal num2 = base.ReadParameter<decimal>(parameters, "MoveTo", num1);
            this.Position = num2;
            // Reads the same "RestoreParams" key that CreateCollection writes.
            this.Reset = base.ReadParameter<bool>(parameters, "RestoreParams", false);
            return true;
        }

        public override System.Collections.Generic.Dictionary<string, object> CreateCollection()
        {
            System.Collections.Generic.Dictionary<string, object> strs = base.CreateCollection();
            decimal position = this.Position;
            strs.Add("MoveTo", position);
            bool reset = this.Reset;
            strs.Add("RestoreParams", reset);
            return strs;
        }

        public override string GetDetails(System.Collections.Generic.Dictionary<string, string> units)
        {
            string str = "";
            if (units != null && units.ContainsKey("Position"))
            {
                str = units["Position"];
            }
            decimal position = this.Position;
            return string.Format("{0} {1}", position, str);
        }


        public override FunctionParameters Clone()
        {
            return new MoveToExtFunctionParameters(this);
        }

        /// <summary>
        /// Velocity parameters saved from the device before the move, to be written back when Reset
        /// is set.
        /// </summary>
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
