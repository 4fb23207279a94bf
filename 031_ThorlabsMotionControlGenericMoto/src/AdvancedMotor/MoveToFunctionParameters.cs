/*
 * Holds a single target Position for an absolute move and round-trips it through a dictionary
 * under the "MoveTo" key. Verify converts Position to device units and checks it against the
 * motor's position limits, returning false for a wrong device or parameter type. Clone copies only
 * the position.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveToFunctionParameters : FunctionParameters, ISetPositionFunction
    {
        private decimal _position;
        public MoveToFunctionParameters(MoveToFunctionParameters functionActor)
        {
            this.Position = functionActor.Position;
        }

        public MoveToFunctionParameters()
        {
            this.Position = 0;
        }

        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = device as GenericAdvancedMotorCLI;
            // The as casts give null for other types, so mismatched inputs return false.
            MoveToFunctionParameters functionParameter = functionParameters as MoveToFunctionParameters;
            if (genericAdvancedMotorCLI == null || functionParameter == null)
            {
                return false;
            }
            int num = genericAdvancedMotorCLI.UnitConverter.RealToDeviceUnit(functionParameter.Position, DeviceUnitConverter.UnitType.Length, false);
            // The check runs in device units with the default PositionType.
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

        public override bool PopulateFromCollection(System.Collections.Generic.Dictionary<string, object> parameters)
        {
            // A missing "MoveTo" key gives position 0, and the method always returns true.
            this.Position = base.ReadParameter<decimal>(parameters, "MoveTo", 0);
            return true;
        }

        public override System.Collections.Generic.Dictionary<string, object> CreateCollection()
        {
            // A new dictionary is built each call with exactly one entry.
            System.Collections.Generic.Dictionary<string, object> strs = new System.Collections.Generic.Dictionary<string, object>();
            strs.Add("MoveTo", this.Position);
            return strs;
        }

        public override string GetDetails(System.Collections.Generic.Dictionary<string, string> units)
        {
            string str = "";
            if (units != null && units.ContainsKey("Position"))
            {
                str = units["Position"];
            }
            // With no "Position" unit the text ends in a space after the number, for example "5 ".
            return string.Format("{0} {1}", this.Position, str);
        }

        public override FunctionParameters Clone()
        {
            return new MoveToFunctionParameters(this);
        }
    }
}
