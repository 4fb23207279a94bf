using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// Describes one named, typed parameter of a FunctionParameters object and how its value is
    /// checked and corrected.
    /// </summary>
    public abstract class FunctionParameterDefinition
    {
        public enum FunctionType
        {
            BoolType,
            EnumType,
            IntType,
            DecimalType,
            StringType,
            TimeSpanType
        }

        /// <summary>
        /// Used by the quick checks. Strict rejects out-of-range values, Correct clamps them into
        /// range and passes, and Loose skips the range check.
        /// </summary>
        public enum ValidationMethod
        {
            Strict,
            Loose,
            Correct
        }

        /// <summary>
        /// ModifiedValid means the value was rewritten to an allowed one and is now usable.
        /// </summary>
        public enum ValidationResult
        {
            Valid,
            Invalid,
            ModifiedValid
        }



        private string _name;
        private string _description;
        private FunctionType _type;

        public FunctionParameterDefinition(string name, string description, FunctionType type)
        {
            _name = name;
            _description = description;
            _type = type;
        }

        public string Name => _name;

        public virtual string Description => _description;

        public FunctionType DataType => _type;

        /// <summary>
        /// By default, we expect all parameters can be changed. Override to specify a property that cannot be changed
        /// while the device is running. Not all devices might care about this feature.
        /// </summary>
        public virtual bool CanChange => true;


        /// <summary>
        /// QuickValidateParameter gives only pass or fail. ValidateParameter also returns the
        /// three-way result and writes a message into feedback.
        /// </summary>
        public abstract bool QuickValidateParameter(FunctionParameters functionParameter, ValidationMethod mode);
        public abstract ValidationResult ValidateParameter(FunctionParameters functionParameter, bool autoCorrect,
            ref string feedback);
    }

    public abstract class FunctionParameterBoolDefinitionBase: FunctionParameterDefinition
    {
        public FunctionParameterBoolDefinitionBase(string name, string description) : base(name, description, FunctionType.BoolType)
        {
        }
        public abstract bool GetValue(FunctionParameters functionParameter);
        public abstract void SetValue(FunctionParameters functionParameter, bool value);
    }

    public abstract partial class FunctionParameterBoolDefinition<U> : FunctionParameterBoolDefinitionBase where U: IFunctionParameters
    {
        public FunctionParameterBoolDefinition(string name, string description) : base(name, description)
        {
        }

        public abstract bool GetValue(U functionParameter);

        public abstract void SetValue(U functionParameter, bool value);


        /// <summary>
        /// A bool has no invalid values, so both checks always pass.
        /// </summary>
        public override bool QuickValidateParameter(FunctionParameters functionParameter, ValidationMethod mode)
        {
            return true;
        }

        public override ValidationResult ValidateParameter(FunctionParameters functionParameter, bool autoCorrect, ref string feedback)
        {
            return ValidationResult.Valid;
        }
    }

    /// <summary>
    /// This class provides the 'readable' name of a funtion parameter. It wraps up the functionality
    /// to get and set the value of a parameter.
    /// The type parameter U indicates the FunctionParameter that the value is part of.
    /// The type parameter T indicates the type of the value
    /// </summary>
    public abstract class FunctionParameterEnumDefinitionBase: FunctionParameterDefinition
    {
        public FunctionParameterEnumDefinitionBase(string name, string description) : base(name, description, FunctionType.EnumType)
        {
        }

        public abstract void SetObject(FunctionParameters functionParameter, object value);

        public abstract object GetObject(FunctionParameters functionParameter);

        public abstract Dictionary<object, string> GetObjects();
    }

    /// <summary>
    /// Only keys of _values count as valid, so a member of T missing from the dictionary is
    /// rejected.
    /// </summary>
    public abstract partial class FunctionParameterEnumDefinition<U, T>: FunctionParameterEnumDefinitionBase where U:IFunctionParameters where T : System.Enum
    {
        /// <summary>
        /// The dictionary of values and descriptions
        /// </summary>
        private Dictionary<T, string> _values;

        public FunctionParameterEnumDefinition(string name, string description, Dictionary<T, string> values) : base(name, description)
        {
            _values = values;
        }

        /// <summary>
        /// Gets the value from the FunctionParameter
        /// </summary>
        /// <param name="functionParameter"></param>
        /// <returns></returns>
        public abstract T GetValue(U functionParameter);

        /// <summary>
        /// Sets the value from the FunctionParameter
        /// </summary>
        /// <param name="functionParameter"></param>
        /// <returns></returns>
        public abstract void SetValue(U functionParameter, T value);

        /// <summary>
        /// Gets the dictionary of values and descriptions
        /// </summary>
        public Dictionary<T, string> Values => _values;

        /// <summary>
        /// Loads the Strongly Typed dictionary of tuples into a generic object dictionary.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<object, string> GetObjects()
        {
            // Keys are boxed enum values. A boxed int with the same number does not equal them, so
            // lookups must use values of type T.
            Dictionary<object, string> mapping = new Dictionary<object, string>();

            foreach (T key in _values.Keys)
            {
                string value = _values[key];
                
                mapping.Add(key, value);
            }
            return mapping;
        }

        /// <summary>
        /// Checks that the value within this parameter is correct - in the list of enums.
        /// </summary>
        /// <param name="functionParameters"></param>
        /// <returns></returns>
        private bool QuickValidateEnumParameter(U functionParameters)
        {
            T oldValue = GetValue(functionParameters);

            // Fails for any value not listed, even a defined member of T.
            return _values.ContainsKey(oldValue) ? true : false;
        }

        /// <summary>
        /// Validates that the value within this parameter is correct - in the list of enums. If not correct, 
        /// it is automatically corrected if autoCorrect == true otherwise Invalid is returned.
        /// </summary>
        /// <param name="functionParameters"></param>
        /// <param name="autoCorrect"></param>
        /// <returns></returns>
        private ValidationResult ValidateEnumParameter(U functionParameters, bool autoCorrect, ref string feedback)
        {
            T oldValue = GetValue(functionParameters);
            T newValue = oldValue;

            if (_values.ContainsKey(newValue))
            {
                // Success sets feedback to null, so callers must handle null as well as text.
                feedback = null;
                return ValidationResult.Valid;
            }

            if (autoCorrect)
            {
                // Auto-correct replaces the value with the first key of _values. See DefaultValue.
                newValue = DefaultValue();
                feedback = string.Format("{0} - {1} has been replaced by {2}", Name, oldValue, newValue);
                SetValue(functionParameters, newValue);
                return ValidationResult.ModifiedValid;
            }
            else {
                feedback = string.Format("{0} - {1} is invalid", Name, oldValue);
                return ValidationResult.Invalid;
            }
        }

        /// <summary>
        /// Returns the first key the dictionary enumerates. An empty dictionary gives default(T),
        /// the enum's zero value, which is not itself in the list.
        /// </summary>
        private T DefaultValue()
        {
            Dictionary<T, string>.KeyCollection keyColl = _values.Keys;

            Dictionary<T, string>.KeyCollection.Enumerator key = keyColl.GetEnumerator();
            if (key.MoveNext())
            {
                return key.Current;
            }
            return default(T);
        }
    }

    public abstract class FunctionParameterIntDefinitionBase: FunctionParameterDefinition
    {
        private int _minValue;
        private int _maxValue;
        private int _step;

        private string _units;

        /// <summary>
        /// Step is only stored. The checks in this file clamp to the range without rounding to
        /// Step.
        /// </summary>
        public FunctionParameterIntDefinitionBase(string name, string description, string units, int minValue, int maxValue, int step):base(name, description, FunctionType.IntType)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _step = step;
            _units = units;
        }

        public int MinValue
        {
            get { return _minValue; }
            protected set { _minValue = value; }
        }
        public int MaxValue
        {
            get { return _maxValue; }
            protected set { _maxValue = value; }
        }
        public int Step
        {
            get { return _step; }
            protected set { _step = value; }
        }
        public string Units
        {
            get { return _units; }
        }
        /// <summary>
        /// Appends the range, for example "Range 0 to 100".
        /// </summary>
        public override string Description => base.Description + Environment.NewLine + $"Range {_minValue} to {_maxValue}";

        public abstract int GetValue(FunctionParameters functionParameter);

        public abstract void SetValue(FunctionParameters functionParameter, int value);
    }

    public abstract partial class FunctionParameterIntDefinition<U> : FunctionParameterIntDefinitionBase where U : IFunctionParameters
    {
        public FunctionParameterIntDefinition(string name, string description, string units, int minValue, int maxValue, int step): base(name, description, units, minValue, maxValue, step)
        {
        }

        /// <summary>
        /// These U overloads sit beside the base FunctionParameters overloads, which concrete
        /// classes must still implement.
        /// </summary>
        public abstract int GetValue(U functionParameter);

        public abstract void SetValue(U functionParameter, int value);

        /// <summary>
        /// Checks that the value within this parameter is within a pre-determined range. If not in range, 
        /// it is automatically corrected if mode == Correct; in Loose mode the range is not checked.
        /// </summary>
        /// <param name="functionParameters"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private bool QuickValidateIntParameter(U functionParameters, ValidationMethod mode)
        {
            int value = GetValue(functionParameters);
            if (mode != ValidationMethod.Loose)
            {
                if (value < MinValue || value > MaxValue)
                {
                    if (mode == ValidationMethod.Correct)
                    {
                        // With MinValue 10 and MaxValue 100, 5 becomes 10 and 250 becomes 100. The
                        // value is written back before returning true.
                        value = Math.Min(Math.Max(value, MinValue), MaxValue);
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
        private ValidationResult ValidateIntParameter(U functionParameters, bool autoCorrect, ref string feedback)
        {
            int oldValue = GetValue(functionParameters);
            int value = oldValue;

            // Both bounds are inclusive, so MinValue and MaxValue themselves are Valid.
            if (value >= MinValue && value <= MaxValue)
            {
                feedback = null;
                return ValidationResult.Valid;
            }

            if (autoCorrect)
            {
                value = Math.Min(Math.Max(value, MinValue), MaxValue);
                // With a range of 0 to 100, an input of 250 gives "Name - 250 was Out Of Range and
                // has been replaced by 100".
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
}
