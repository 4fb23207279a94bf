/*
 * Wraps a parameter value for the editor. The value is stored as an object converted to
 * ParameterType and read back as T through Convert.ChangeType.
 */
using System;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    public class ElementParameter<T> : ElementParameterBase where T : IConvertible
    {
        public ElementParameter(Type type, string name, T value, bool isReadOnly, bool editable, bool isValid) : base(type, name, isReadOnly, editable, isValid)
        {
            Value = value;
        }

        public ElementParameter(Type type, string name, object value, bool isReadOnly, bool editable, bool isValid) : base(type, name, isReadOnly, editable, isValid)
        {
            _object = value;
        }

        public T Value
        {
            get
            {
                try
                {
                    return (T)Convert.ChangeType(_object, typeof(T));
                }
                catch (Exception)
                {
                    // Any conversion failure yields default(T), so reading Value never throws.
                    return default(T);
                }
            }
            set
            {
                // Writing a T converts it to the declared parameter type, so the first constructor
                // stores its value in that type rather than as T.
                _object = Convert.ChangeType(value, ParameterType);
            }
        }
    }
}
