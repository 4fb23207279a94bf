using System;
using System.Linq;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// Carries the new units text and the decimal factor to subscribers when actor settings change.
    /// </summary>
    public class ActorSettingsChangedEventArgs : EventArgs
    {
        private string _units;
        private decimal _factor;
        public ActorSettingsChangedEventArgs(string units, decimal factor)
        {
            _units = units;
            _factor = factor;
        }
        public string Units => _units;
        public decimal Factor => _factor;
    }

    public abstract class FunctionParameterValueDefinitionBase: FunctionParameterDefinition
    {

        /// <summary>
        /// Decimal counterpart of the int definition. The device units object is stored as given
        /// and can be replaced through ParameterDeviceUnits.
        /// </summary>
        public FunctionParameterValueDefinitionBase(string name, string description,DeviceUnitsBase deviceUnitsBase, decimal minValue, decimal maxValue, decimal step):base(name, description, FunctionType.DecimalType)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _step = step;
            _deviceUnits = deviceUnitsBase;
        }

        //all that a value has is its range and potentially a set of conversion applications for size
        private decimal _minValue;
        public decimal MinValue
        {
            get { return _minValue; }
            protected set { _minValue = value; }
        }

        private decimal _maxValue;
        public decimal MaxValue
        {
            get { return _maxValue; }
            protected set { _maxValue = value; }
        }

        private decimal _step;
        public decimal Step
        {
            get { return _step; }
            protected set { _step = value; }
        }
        /// <summary>
        /// Appends the range, for example "Range 0.5 to 25".
        /// </summary>
        public override string Description => base.Description + Environment.NewLine + $"Range {_minValue} to {_maxValue}";

        public abstract decimal GetValue(FunctionParameters functionParameter);

        public abstract void SetValue(FunctionParameters functionParameter, decimal value);


        /// <summary>
        /// Stores the device units
        /// </summary>
        private DeviceUnitsBase _deviceUnits;

        /// <summary>
        /// Gets and sets the Device Units object
        /// </summary>
        public DeviceUnitsBase ParameterDeviceUnits
        {
            get { return _deviceUnits; }
            set { _deviceUnits = value; }
        }


        /// <summary>
        /// Specialised function parameters may be allowed to was change their enable disable state.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// Defaults to true. It is virtual so that a subclass can compute the enabled state itself.
        /// </summary>
        public virtual bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
    }

    public abstract partial class FunctionParameterValueDefinition<U> : FunctionParameterValueDefinitionBase where U : IFunctionParameters
    {
        public FunctionParameterValueDefinition(string name, string description, DeviceUnitsBase deviceUnitsBase, decimal minValue, decimal maxValue, decimal step): base(name, description, deviceUnitsBase, minValue, maxValue,step)
        {

        }

        public FunctionParameterValueDefinition() : this(string.Empty, string.Empty, null, 0M, 0M, 0M)
        {
        }

        /// <summary>
        /// These U overloads sit beside the base FunctionParameters overloads, which concrete
        /// classes must still implement.
        /// </summary>
        public abstract decimal GetValue(U functionParameter);

        public abstract void SetValue(U functionParameter, decimal value);

        /// <summary>
        /// Checks that the value within this parameter is within a pre-determined range. If not in range, 
        /// it is automatically corrected if mode == Correct; in Loose mode the range is not checked.
        /// </summary>
        /// <param name="functionParameters"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private bool QuickValidateDecimalParameter(U functionParameters, ValidationMethod mode)
        {
            decimal value = GetValue(functionParameters);

            if (mode != ValidationMethod.Loose)
            {
                if (value < MinValue || value > MaxValue)
                {
                    if (mode == ValidationMethod.Correct)
                    {
                        decimal max = MaxValue;
                        decimal min = MinValue;
                        // The decimal clamp is exact, with no rounding to Step. With a range of
                        // 0.1 to 2.5, 3.0 becomes 2.5 and 0.05 becomes 0.1.
                        value = Math.Min(Math.Max(value, min), max);
                        SetValue(functionParameters, value);
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Validates that the value within this parameter is within a pre-determined range. If not in range, 
        /// it is automatically corrected if autoCorrect == true otherwise Invalid is returned.
        /// </summary>
        /// <param name="functionParameters"></param>
        /// <param name="autoCorrect"></param>
        /// <returns></returns>
        private ValidationResult ValidateDecimalParameter(U functionParameters, bool autoCorrect, ref string feedback)
        {
            decimal oldValue = GetValue(functionParameters);
            decimal value = oldValue;

            // Both bounds are inclusive.
            if (value >= MinValue && value <= MaxValue)
            {
                feedback = null;
                return ValidationResult.Valid;
            }

            if (autoCorrect)
            {
                decimal max = MaxValue;
                decimal min = MinValue;

                // The clamped value is written back, so the caller's parameter object is changed.
                value = Math.Min(Math.Max(value, min), max);
                feedback = string.Format("{0} - {1} was Out Of Range and has been replaced by {2}", Name, oldValue, value);
                SetValue(functionParameters, value);
                return ValidationResult.ModifiedValid;
            }
            else
            {
                // value still equals oldValue here because nothing was changed.
                feedback = string.Format("{0} - {1} is Out Of Range", Name, value);
                return ValidationResult.Invalid;
            }
        }
    }


    /// <summary>
    /// A string definition carries no range. Both validation methods remain abstract for
    /// subclasses.
    /// </summary>
    public abstract class FunctionParameterStrDefinitionBase: FunctionParameterDefinition
    {
        public FunctionParameterStrDefinitionBase(string name, string description) : base(name, description, FunctionType.StringType)
        {
        }
        public abstract string GetValue(FunctionParameters functionParameter);

        public abstract void SetValue(FunctionParameters functionParameter, string value);
    }
}
