/*
 * Reflection helpers on Type that check whether a public member of a given name exists, and read
 * the value of a static property or field. Each helper returns null when no member of that name is
 * found.
 */
using System;
using System.Reflection;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    public static class ElementExtensions
    {
        public static bool HasMethod(this Type type, string methodName)
        {
            return (type.GetMethod(methodName) != null);
        }

        public static bool HasProperty(this Type type, string propertyName)
        {
            return (type.GetProperty(propertyName) != null);
        }

        public static bool HasField(this Type type, string propertyName)
        {
            return (type.GetField(propertyName) != null);
        }
        /// <summary>
        /// GetValue gets null as its target, so this reads static properties only; pointing it at
        /// an instance property makes the call throw.
        /// </summary>
        public static object InvokeProperty(this Type type, string propertyName)
        {
            PropertyInfo pinfo;
            if ((pinfo = type.GetProperty(propertyName)) != null)
                return pinfo.GetValue(null);
            else
                return null;
        }
        public static object InvokeField(this Type type,string fieldName)
        {
            FieldInfo finfo;
            if ((finfo=type.GetField(fieldName))!=null)
            {
                return finfo.GetValue(null);
            }
            return null;
        }
    }
}
