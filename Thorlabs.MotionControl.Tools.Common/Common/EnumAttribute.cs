using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// Reads the StringValue attribute of enum members.
    /// </summary>
    public static class EnumAttribute
    {
        /// <summary>
        /// The member's StringValue text, or its name when it has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            StringValueAttribute attribute = field?.GetCustomAttributes(typeof(StringValueAttribute), false).OfType<StringValueAttribute>().FirstOrDefault();
            return attribute != null ? attribute.StringValue : name;
        }

        public static IEnumerable<T> EnumValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Every described member mapped to its StringValue text, in declaration order; a member
        /// without a StringValue is left out when others have one (e.g. a "not set" value), and
        /// an enum with no StringValue at all lists every member by name.
        /// </summary>
        public static Dictionary<T, string> EnumDescriptions<T>()
        {
            var descriptions = new Dictionary<T, string>();
            bool described = typeof(T).GetFields().Any(field => field.IsDefined(typeof(StringValueAttribute), false));
            foreach (T item in EnumValues<T>())
            {
                if (!described || typeof(T).GetField(item.ToString()).IsDefined(typeof(StringValueAttribute), false))
                {
                    descriptions[item] = GetStringValue((Enum)(object)item);
                }
            }
            return descriptions;
        }

        /// <summary>
        /// The value when it is a defined member of T, otherwise the default.
        /// </summary>
        public static T ValidateValue<T>(this T value, T defaultValue)
        {
            return Enum.IsDefined(typeof(T), value) ? value : defaultValue;
        }

        /// <summary>
        /// Finds the member whose StringValue text is the description.
        /// </summary>
        public static bool ParseFromDescription<T>(string description, out T value)
        {
            foreach (T item in EnumValues<T>())
            {
                if (GetStringValue((Enum)(object)item) == description)
                {
                    value = item;
                    return true;
                }
            }
            value = default(T);
            return false;
        }
    }
}
