using System;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    /// <summary>
    /// Represents a method parameter or return value. Allows editing of the value and may include various operations
    /// that allow get, set or request type operations.
    /// </summary>
    public abstract class ElementParameterBase : ElementCollectionItem
    {
        /// <summary>
        /// Holds the value as an untyped object; GetValue and SetValue do no conversion and no type
        /// check.
        /// </summary>
        protected object _object;

        /// <summary>
        /// Create an unitialized parameter
        /// </summary>
        /// <param name="type">Element parameter type</param>
        protected ElementParameterBase(Type type, string name, bool isReadOnly, bool editable, bool isValid) : base(name, type, isReadOnly, editable, isValid)
        {
        }

        /// <summary>
        /// Get the value of the object
        /// </summary>
        /// <returns>Value of the parameter</returns>
        public object GetValue()
        {
            return _object;
        }

        /// <summary>
        /// Set the value of the object
        /// </summary>
        /// <param name="value">Parameter value</param>
        public void SetValue(object value)
        {
            _object = value;
        }
    }
}
