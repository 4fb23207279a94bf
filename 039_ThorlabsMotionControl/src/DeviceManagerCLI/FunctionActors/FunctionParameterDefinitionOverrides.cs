/*
 * Bridges the untyped parameter definition members, which take the FunctionParameters base, to
 * typed overloads that take the concrete parameter class U. Each override casts its argument
 * through object to U and calls the typed GetValue, SetValue or validation helper, so a derived
 * definition supplies only the typed GetValue and SetValue. The cast through object is what lets
 * the compiler accept a conversion from the base class to the type parameter. At run time, a
 * parameters object that is not a U throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    // The definitions below hand the FunctionParameters forms of their members to the typed forms,
    // so a derived definition only implements the typed GetValue and SetValue.

    public abstract partial class FunctionParameterBoolDefinition<U>
    {
        /// <summary>
        /// This follows the same cast-and-forward pattern as the other definitions: the bool comes
        /// from the typed GetValue of U.
        /// </summary>
        public override bool GetValue(FunctionParameters functionParameter) => GetValue((U)(object)functionParameter);

        public override void SetValue(FunctionParameters functionParameter, bool value) => SetValue((U)(object)functionParameter, value);
    }

    public abstract partial class FunctionParameterEnumDefinition<U, T>
    {
        /// <summary>Starts with no values; the derived definition adds them to Values.</summary>
        public FunctionParameterEnumDefinition(string name, string description) : this(name, description, new Dictionary<T, string>())
        {
        }

        /// <summary>
        /// Returns the typed enum value boxed as object, for callers that do not know T.
        /// </summary>
        public override object GetObject(FunctionParameters functionParameter) => GetValue((U)(object)functionParameter);

        /// <summary>
        /// The object is cast to T before it reaches the typed SetValue, so the caller must pass
        /// something that casts to the enum type.
        /// </summary>
        public override void SetObject(FunctionParameters functionParameter, object value) => SetValue((U)(object)functionParameter, (T)value);

        /// <summary>
        /// Enum quick validation takes no mode, so the mode argument is not passed on.
        /// </summary>
        public override bool QuickValidateParameter(FunctionParameters functionParameter, ValidationMethod mode) => QuickValidateEnumParameter((U)(object)functionParameter);

        public override ValidationResult ValidateParameter(FunctionParameters functionParameter, bool autoCorrect, ref string feedback) => ValidateEnumParameter((U)(object)functionParameter, autoCorrect, ref feedback);
    }

    public abstract partial class FunctionParameterIntDefinition<U>
    {
        public override int GetValue(FunctionParameters functionParameter) => GetValue((U)(object)functionParameter);

        public override void SetValue(FunctionParameters functionParameter, int value) => SetValue((U)(object)functionParameter, value);

        /// <summary>
        /// Integer quick validation takes the mode, unlike the enum form above.
        /// </summary>
        public override bool QuickValidateParameter(FunctionParameters functionParameter, ValidationMethod mode) => QuickValidateIntParameter((U)(object)functionParameter, mode);

        public override ValidationResult ValidateParameter(FunctionParameters functionParameter, bool autoCorrect, ref string feedback) => ValidateIntParameter((U)(object)functionParameter, autoCorrect, ref feedback);
    }

    public abstract partial class FunctionParameterValueDefinition<U>
    {
        /// <summary>
        /// Decimal values use the decimal validation helpers, the counterpart of the integer ones
        /// used by the int definition.
        /// </summary>
        public override decimal GetValue(FunctionParameters functionParameter) => GetValue((U)(object)functionParameter);

        public override void SetValue(FunctionParameters functionParameter, decimal value) => SetValue((U)(object)functionParameter, value);

        public override bool QuickValidateParameter(FunctionParameters functionParameter, ValidationMethod mode) => QuickValidateDecimalParameter((U)(object)functionParameter, mode);

        public override ValidationResult ValidateParameter(FunctionParameters functionParameter, bool autoCorrect, ref string feedback) => ValidateDecimalParameter((U)(object)functionParameter, autoCorrect, ref feedback);
    }

    public abstract partial class FunctionParameterTimeSpanDefinition<U>
    {
        public override TimeSpan GetValue(FunctionParameters functionParameter) => GetValue((U)(object)functionParameter);

        public override void SetValue(FunctionParameters functionParameter, TimeSpan value) => SetValue((U)(object)functionParameter, value);

        /// <summary>
        /// Time span definitions use the integer validation helpers, both here and in full
        /// validation below.
        /// </summary>
        public override bool QuickValidateParameter(FunctionParameters functionParameter, ValidationMethod mode) => QuickValidateIntParameter((U)(object)functionParameter, mode);

        public override ValidationResult ValidateParameter(FunctionParameters functionParameter, bool autoCorrect, ref string feedback) => ValidateIntParameter((U)(object)functionParameter, autoCorrect, ref feedback);
    }

    /// <summary>A free text parameter; any text is valid.</summary>
    public abstract class FunctionParameterStrDefinition<U> : FunctionParameterStrDefinitionBase where U : IFunctionParameters
    {
        public FunctionParameterStrDefinition(string name, string description) : base(name, description)
        {
        }

        /// <summary>
        /// These are the typed accessors a derived text definition implements; the overrides below
        /// route the base-class calls to them.
        /// </summary>
        public abstract string GetValue(U functionParameter);

        public abstract void SetValue(U functionParameter, string value);

        public override string GetValue(FunctionParameters functionParameter) => GetValue((U)(object)functionParameter);

        public override void SetValue(FunctionParameters functionParameter, string value) => SetValue((U)(object)functionParameter, value);

        /// <summary>
        /// Any text passes, whatever the mode.
        /// </summary>
        public override bool QuickValidateParameter(FunctionParameters functionParameter, ValidationMethod mode) => true;

        public override ValidationResult ValidateParameter(FunctionParameters functionParameter, bool autoCorrect, ref string feedback)
        {
            // Feedback is cleared so a caller never sees a message left from an earlier check.
            feedback = null;
            return ValidationResult.Valid;
        }
    }
}
