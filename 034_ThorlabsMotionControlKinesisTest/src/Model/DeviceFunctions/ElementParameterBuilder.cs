/*
 * Maps each supported simple .NET type to a factory that creates the matching ElementParameter
 * leaf item. One table starts the leaf from a value supplied by the caller, with the last
 * constructor flag true. The other table starts it from a fixed zero, false or empty-string
 * default, with that flag false. Several types share a wider storage type: byte, ushort, uint and
 * ulong use ulong; sbyte, short, int, long and char use long; float uses decimal. The Type
 * argument keeps the real type in every case. Enums are handled outside the tables as
 * ElementParameter<Enum>, and any other type yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    /// <summary>
    /// Parameter type builder
    /// Allows an instance of a type to be created from an associated type
    /// </summary>
    /// <remarks>
    /// Add all supported instance types that can be derived from an associated type
    /// </remarks>
    public static class ElementParameterBuilder
    {
        /// <summary>
        /// Table indicating how to process known types based on a method type
        /// </summary>
        /// <remarks>
        /// Add a new entry to the dictionary if another type needs supporting
        /// </remarks>
        private static readonly Dictionary<Type, Func<string, object, bool, bool, ElementParameterBase>> _factories =
            new Dictionary<Type, Func<string, object, bool, bool, ElementParameterBase>>
            {
                {typeof(bool), (name, sourceObject, isReadOnly, editable) => new ElementParameter<bool>(typeof (bool), name, sourceObject, isReadOnly, editable, true)},
                {
                    typeof(byte),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (byte), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(sbyte),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (sbyte), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(short),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (short), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(ushort),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (ushort), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(int),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (int), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(uint),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (uint), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(long),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (long), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(ulong),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (ulong), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(char),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (char), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(double),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<double>(typeof (double), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(float),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<decimal>(typeof (float), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(decimal),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<decimal>(typeof (decimal), name, sourceObject, isReadOnly, editable, true)
                },
                {
                    typeof(string),
                    (name, sourceObject, isReadOnly, editable) =>
                        new ElementParameter<string>(typeof (string), name, sourceObject, isReadOnly, editable, true)
                }
            };

        /// <summary>
        /// Must hold exactly the same keys as _factories. The default-building BuildElement checks
        /// _factories but indexes this table, so a type added to only one table throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, Func<string, bool, bool, ElementParameterBase>> _factoriesDefaults =
            new Dictionary<Type, Func<string, bool, bool, ElementParameterBase>>
            {
                {typeof(bool), (name, isReadOnly, editable) => new ElementParameter<bool>(typeof (bool), name, false, isReadOnly, editable, false)},
                {
                    typeof(byte),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (byte), name, 0ul, isReadOnly, editable, false)
                },
                {
                    typeof(sbyte),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (sbyte), name, 0L, isReadOnly, editable, false)
                },
                {
                    typeof(short),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (short), name, 0L, isReadOnly, editable, false)
                },
                {
                    typeof(ushort),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (ushort), name, 0ul, isReadOnly, editable, false)
                },
                {
                    typeof(int),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (int), name, 0L, isReadOnly, editable, false)
                },
                {
                    typeof(uint),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (uint), name, 0ul, isReadOnly, editable, false)
                },
                {
                    typeof(long),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (long), name, 0L, isReadOnly, editable, false)
                },
                {
                    typeof(ulong),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<ulong>(typeof (ulong), name, 0ul, isReadOnly, editable, false)
                },
                {
                    typeof(char),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<long>(typeof (char), name, 0L, isReadOnly, editable, false)
                },
                {
                    typeof(double),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<double>(typeof (double), name, 0.0, isReadOnly, editable, false)
                },
                {
                    typeof(float),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<decimal>(typeof (float), name, 0.0f, isReadOnly, editable, false)
                },
                {
                    typeof(decimal),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<decimal>(typeof (decimal), name, decimal.Zero, isReadOnly, editable, false)
                },
                {
                    typeof(string),
                    (name, isReadOnly, editable) =>
                        new ElementParameter<string>(typeof (string), name, "", isReadOnly, editable, false)
                }
            };

        /// <summary>
        /// Build a strongly-typed parameter instance based on an instance of another type
        /// </summary>
        /// <param name="type">Element type</param>
        /// <param name="sourceObject">Element value</param>
        /// <param name="isReadOnly">Is read-only</param>
        /// <param name="editable">Is editable</param>
        /// <returns>Resulting parameter instance</returns>
        public static ElementCollectionItem BuildElement(Type type, string name, object sourceObject, bool isReadOnly, bool editable)
        {
            // Lookup is by exact type only. A nullable or derived type is not found here.
            if (_factories.ContainsKey(type))
            {
                // The chosen factory wraps the given value. For example, an int value goes into an
                // ElementParameter<long> whose Type is still int.
                return _factories[type](name, sourceObject, isReadOnly, editable);
            }
            // Any enum type has Enum as its base type, so every enum reaches this branch instead
            // of a table entry.
            if (type.BaseType == typeof(Enum))
            {
                // Enums share one storage type, and the concrete enum type is passed along so the
                // real values stay distinguishable.
                return new ElementParameter<Enum>(type, name, sourceObject, isReadOnly, editable, true);
            }

            // Types that are neither in the table nor an enum, such as IntPtr, get no leaf, and
            // the caller receives null.
            return null;
        }

        /// <summary>
        /// Build a strongly-typed parameter instance based on an instance type
        /// </summary>
        /// <param name="type">Element type</param>
        /// <returns>Resulting parameter instance</returns>
        public static ElementCollectionItem BuildElement(Type type, string name, bool isReadOnly, bool editable)
        {
            // Builds a leaf with a default value for a type that has no live value yet, as used
            // when describing parameters and return types.
            if (_factories.ContainsKey(type))
            {
                // Uses the defaults table. For example, ushort gives an ElementParameter<ulong>
                // that starts at 0.
                return _factoriesDefaults[type](name, isReadOnly, editable);
            }
            if (type.BaseType == typeof(Enum))
            {
                // The enum default comes from CreateInstance, which is the enum's zero value,
                // whether or not zero is a named member.
                return new ElementParameter<Enum>(type, name, Activator.CreateInstance(type), isReadOnly, editable, false);
            }

            // Unsupported types give null here as well, so callers adding this result as a child
            // can store a null entry.
            return null;
        }
    }
}
