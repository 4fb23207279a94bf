using System;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// Gives an enum member its display text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            StringValue = value;
        }

        public string StringValue { get; }
    }
}
