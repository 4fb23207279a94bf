/*
 * Wraps one attributed device member for the test client and, on demand, describes that member as
 * a tree of editable value items. The constructor takes the display name, groups and parameter
 * index from a TestClientMessage attribute. GetDetails builds a TestClientElementDetails the first
 * time it is called and caches it. The details class walks types recursively: arrays expand only
 * to the length given by a TestClientFixedArray attribute, other composite types expand into their
 * public fields and properties, and simple types end in leaf items from ElementParameterBuilder.
 * ObjectListToObject reads a flat value list in that same member order to rebuild typed arguments,
 * while ObjectToObjectList flattens an object into keys built from dotted paths.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    public class Element
    {
        /// <summary>
        /// Bit flags that mix a member kind (Method 4096, Property 8192), access bits (Write 16,
        /// Read 32) and an operation bit (Getter, Setter, Cmd, Request). For example, a read-write
        /// property becomes 8192 | 32 | 16 = 8240.
        /// </summary>
        [Flags]
        
        public enum ElementTypes
        {
            Method = 1 << 12,
            Property = 1 << 13,

            Write = 1 << 4,
            Read = 1 << 5,

            Getter = 1 << 8,
            Setter = 1 << 9,
            Cmd = 1 << 10,
            Request = 1 << 11,

            /// <summary>
            /// The combined values are masks for HasFlag tests. HasFlag(PropertyWrite) holds
            /// whenever both the Property bit and the Write bit are set, whether or not Read is
            /// also set.
            /// </summary>
            PropertRead = Property | Read,
            PropertyWrite = Property | Write,
            PropertyReadWrite = Property | Read | Write,
        }

        /// <summary>
        /// Cache for GetDetails. It stays null until the first call and then holds that one
        /// instance for the life of the element.
        /// </summary>
        private TestClientElementDetails _methodDetails;

        public Element(string elementName, MemberInfo memberInfo, TestClientFunctions attribute)
        {
            // Stays false until DeviceFunctions places the element in at least one named group.
            Grouped = false;

            ElementName = elementName;
            MemberInfo = memberInfo;
            Attribute = attribute;
            // The member name is the default label. It is replaced only by a non-empty MessageName
            // from a TestClientMessage attribute.
            DisplayName = memberInfo.Name;

            // Only a TestClientMessage attribute supplies an index, groups or a label. With any
            // other TestClientFunctions attribute, ParameterIndex and GroupNames stay null.
            var attributeMessage = Attribute as TestClientMessage;
            if (attributeMessage != null)
            {
                // Any negative index means there is no index, so -1 becomes null while 0 or 2 are
                // kept as they are.
                ParameterIndex = attributeMessage.ParameterIndex < 0 ? (int?) null : attributeMessage.ParameterIndex;
                GroupNames = attributeMessage.MessageGroups;
                if (!string.IsNullOrEmpty(attributeMessage.MessageName))
                {
                    DisplayName = attributeMessage.MessageName;
                }
            }
        }

        public bool Grouped { get; set; }

        public string DisplayName { get; private set; }

        public int? ParameterIndex { get; private set; }

        public string ElementName { get; private set; }

        public List<string> GroupNames { get; private set; }

        public MemberInfo MemberInfo { get; private set; }

        public TestClientFunctions Attribute { get; private set; }

        /// <summary>
        /// The definition is built from the member and the attribute's Mode on the first call only.
        /// Every later call returns the same cached object, so changes made to it persist.
        /// </summary>
        public TestClientElementDetails GetDetails()
        {
            if (_methodDetails == null)
            {
                _methodDetails = new TestClientElementDetails();
                _methodDetails.BuildDefinition(MemberInfo, Attribute.Mode);
            }

            return _methodDetails;
        }

        public class TestClientElementDetails
        {
            public string Name { get; private set; }

            public ElementTypes ElementType { get; private set; }

            public Type ReturnType { get; private set; }

            public ElementCollectionItem ReturnValueItemCollection { get; private set; }

            public Dictionary<string, ParameterInfo> ParameterInfoCollection { get; private set; }

            public List<ElementCollectionItem> ParameterItemCollection { get; private set; }

            /// <summary>
            /// Recover member type and parameter information
            /// </summary>
            /// <param name="memberInfo">Property or method to get the definition of</param>
            /// <param name="catagory">Operation category of the member</param>
            public void BuildDefinition(MemberInfo memberInfo, Operations catagory)
            {
                // Every collection is reset at the start, so calling this again does not carry
                // over parameters or a return item from an earlier member.
                Name = memberInfo.Name;
                ParameterInfoCollection = new Dictionary<string, ParameterInfo>();
                ParameterItemCollection = new List<ElementCollectionItem>();
                
                ReturnValueItemCollection = null;
                ReturnType = null;

                var propertyInfo = memberInfo as PropertyInfo;
                if (propertyInfo != null)
                {
                    // A property starts with the Property bit and gains Read and Write according
                    // to its accessors. A get-only property therefore ends as 8192 | 32 = 8224.
                    ElementType = ElementTypes.Property;
                    if (propertyInfo.CanRead)
                    {
                        ElementType |= ElementTypes.Read;
                    }

                    if (propertyInfo.CanWrite)
                    {
                        ElementType |= ElementTypes.Write;
                    }

                    ReturnType = propertyInfo.PropertyType;
                    // Editable is true only when the Property and Write bits are both set. A
                    // get-only property, at 8224, fails HasFlag(PropertyWrite) and gets a
                    // display-only tree.
                    ReturnValueItemCollection = ConvertTypeToElementCollectionItem("Return Value", propertyInfo.PropertyType, propertyInfo, !propertyInfo.CanRead, ElementType.HasFlag(ElementTypes.PropertyWrite) || ElementType.HasFlag(ElementTypes.PropertyReadWrite));

                }
                else
                {
                    // A member that is neither a property nor a method keeps ElementType at its
                    // current value, with empty parameter collections and no return item.
                    var methodInfo = memberInfo as MethodInfo;
                    if (methodInfo != null)
                    {
                        ElementType = ElementTypes.Method;
                        // Only these four categories add an operation bit. Any other Mode value
                        // leaves the method with just the Method bit.
                        switch (catagory)
                        {
                            case Operations.Cmd:
                                ElementType |= ElementTypes.Cmd;
                                break;
                            case Operations.Getter:
                                ElementType |= ElementTypes.Getter;
                                break;
                            case Operations.Setter:
                                ElementType |= ElementTypes.Setter;
                                break;
                            case Operations.Request:
                                ElementType |= ElementTypes.Request;
                                break;
                        }

                        ReturnType = methodInfo.ReturnType;
                        // The return-value tree of a method is never read-only and never editable.
                        // No parent member is passed, so an array return type expands to no
                        // children.
                        ReturnValueItemCollection = ConvertTypeToElementCollectionItem("Return Value", methodInfo.ReturnType, methodInfo, false, false);

                        // Parameters are keyed by name. This collection is enumerated again by
                        // ObjectListToObject to decide the order in which flat values are
                        // consumed.
                        ParameterInfoCollection = methodInfo.GetParameters().ToDictionary(item => item.Name, item => item);
                        // Every parameter tree is built as editable.
                        ParameterItemCollection = BuildParameterCollection(ParameterInfoCollection, true);
                    }
                }
            }

            /// <summary>
            /// Build a representative/orderable list of parameter
            /// </summary>
            /// <param name="parameters">Method parameter definition</param>
            /// <param name="editable">Is it editable</param>
            /// <returns>Ordered list of parameter</returns>
            private static List<ElementCollectionItem> BuildParameterCollection(Dictionary<string, ParameterInfo> parameters, bool editable)
            {
                var list = new List<ElementCollectionItem>();

                foreach (var parameter in parameters)
                {
                    // Each parameter is converted with a null parent member. An array parameter
                    // therefore finds no TestClientFixedArray length and gets an empty child list.
                    list.Add(ConvertTypeToElementCollectionItem(parameter.Key, parameter.Value.ParameterType, null, false, editable));
                }

                return list;
            }

            /// <summary>
            /// Get next object from list and increment index
            /// </summary>
            /// <param name="objectList">List to iterate</param>
            /// <param name="index">Index of next object</param>
            /// <returns>Object at next index</returns>
            private static object GetNextObject(object[] objectList, ref int index)
            {
                // Fails as soon as the flat list runs out. For example, three expected values but
                // only two supplied throws on the third read.
                if (index < 0 || index >= objectList.GetLength(0))
                {
                    throw new IndexOutOfRangeException();
                }

                // The post-increment returns the current slot and advances the shared cursor, so
                // recursive callers keep reading in sequence.
                return objectList[index++];
            }

            /// <summary>
            /// Convert a list of objects to an object instance of the correct type
            /// </summary>
            /// <param name="objectList">List of ordered objects</param>
            /// <returns>Object instance</returns>
            public Object[] ObjectListToObject(Object[] objectList)
            {
                try
                {
                    // It comes in as a single array of objects
                    // this is the strongly typed version of the method's arguments
                    // so we can create a new array of the strongly typed types out of this.

                    var result = new List<object>();
                    // One cursor is threaded by ref through all recursion, so each flat value is
                    // consumed exactly once, in member order. For example, parameters (int a, S
                    // s), where S has two writable int members, turn [5, 1, 2] into a = 5, s.first
                    // = 1, s.second = 2.
                    int index = 0;

                    foreach (var param in ParameterInfoCollection)
                    {
                        // A simple parameter takes one slot. A composite parameter is constructed
                        // and filled member by member from the slots that follow.
                        if (IsSimpleType(param.Value.ParameterType))
                        {
                            result.Add(GetNextObject(objectList, ref index));
                        }
                        else
                        {
                            result.Add(CreateAndPopulateObject(param.Value.ParameterType, objectList, ref index));
                        }
                    }
                    return result.ToArray();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            private static List<MemberInfo> GetPropertiesAndFields(Type type)
            {
                // Only public instance fields and properties are included, in the order GetMembers
                // returns them. That order must match between building the tree and consuming the
                // values.
                return type.GetMembers(BindingFlags.Public | BindingFlags.Instance).Where(item => (item.MemberType & (MemberTypes.Field | MemberTypes.Property)) != 0).ToList();
            }

            private static Type GetMemberType(MemberInfo memberInfo)
            {
                var property = memberInfo as PropertyInfo;
                if (property != null)
                {
                    return property.PropertyType;
                }

                var field = memberInfo as FieldInfo;
                // Returns null for a member that is neither a property nor a field.
                return field?.FieldType;
            }

            private static object GetMemberValue(MemberInfo memberInfo, object owner)
            {
                var property = memberInfo as PropertyInfo;
                if (property != null)
                {
                    return property.GetValue(owner);
                }

                var field = memberInfo as FieldInfo;
                return field?.GetValue(owner);
            }

            private static bool IsReadonly(MemberInfo memberInfo)
            {
                var property = memberInfo as PropertyInfo;
                // Only a property without a setter counts as read-only. Fields are always treated
                // as writable here.
                return property != null && !property.CanWrite;
            }

            private static bool IsSimpleType(MemberInfo memberInfo)
            {
                var property = memberInfo as PropertyInfo;
                // This overload checks properties only, so a field never counts as simple here.
                // Its only use combines it with IsReadonly to find get-only simple properties.
                return property != null && IsSimpleType(property.PropertyType);
            }

            public static bool IsSimpleType(Type type)
            {
                // Simple means primitive, enum, decimal or string. Anything else, such as DateTime
                // or a struct, is treated as composite and expanded into its members.
                return type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(string);
            }

            public static bool IsArray(Type type)
            {
                return type.IsArray;
            }

            private static void SetMemberValue(MemberInfo memberInfo, Object owner, Object value)
            {
                var property = memberInfo as PropertyInfo;
                // Both the property and the field conversions are null-conditional, so exactly the
                // matching kind is written and any other member kind is ignored.
                property?.SetValue(owner, value, null);
                var field = memberInfo as FieldInfo;
                field?.SetValue(owner, value);
            }

            private static Object CreateAndPopulateObject(Type type, Object[] objectList, ref int index)
            {
                // The type needs a public parameterless constructor, or the value must be a
                // struct, for CreateInstance to succeed.
                var result = Activator.CreateInstance(type);
                PopulateObject(result, type, objectList, ref index);
                return result;
            }

            private static void PopulateObject(Object obj, Type type, Object[] objectList, ref int index)
            {
                // arrays are IList
                if (IsArray(type))
                {
                    // The array's length comes from reading its public Length property by
                    // reflection.
                    var len = GetPropertiesAndFields(type).FirstOrDefault(item => item.Name == "Length");
                    if (len != null)
                    {
                        var length = (int)GetMemberValue(len, obj);
                        var arrayElementType = type.GetElementType();
                        var arrayObj = obj as IList;

                        for (var i = 0; i < length; i++)
                        {
                            // If one element fails, only that slot is skipped and the loop
                            // continues with the next one. The cursor stays wherever the failed
                            // step left it.
                            try
                            {
                                if (IsSimpleType(arrayElementType))
                                {
                                    arrayObj[i] = GetNextObject(objectList, ref index);
                                }
                                else
                                {
                                    arrayObj[i] = CreateAndPopulateObject(arrayElementType, objectList, ref index);
                                }
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                }
                else
                {
                    foreach (var memberInfo in GetPropertiesAndFields(type))
                    {
                        var memberType = GetMemberType(memberInfo);
                        if (IsSimpleType(memberType))
                        {
                            // Read-only simple members consume no value. A flat list fed into this
                            // method must therefore leave those members out.
                            if (!IsReadonly(memberInfo))
                            {
                                SetMemberValue(memberInfo, obj, GetNextObject(objectList, ref index));
                            }
                        }
                        else
                        {
                            // A writable composite member gets a new instance that is filled and
                            // assigned.
                            if (!IsReadonly(memberInfo))
                            {
                                SetMemberValue(memberInfo, obj, CreateAndPopulateObject(memberType, objectList, ref index));
                            }
                            else
                            {
                                // A get-only composite member is filled in place through the
                                // instance its getter returns.
                                PopulateObject(GetMemberValue(memberInfo, obj), memberType, objectList, ref index);
                            }
                        }
                    }
                }
            }

            public static ElementCollectionItem ConvertTypeToElementCollectionItem(string name, Type sourceType, MemberInfo parentMemberInfo, bool isReadOnly, bool editable)
            {
                // An array node is always created non-read-only. It gets children only when the
                // parent member carries a TestClientFixedArray length.
                if (IsArray(sourceType))
                {
                    // IsReadonly = false, IsValid = false
                    var arrayElement = new ElementCollectionItem(name, sourceType, false, editable, false);

                    // The length is 0 when there is no parent member or no attribute, and the
                    // array node then has no children.
                    var fixedLength = parentMemberInfo != null ? parentMemberInfo.GetCustomAttributes<TestClientFixedArray>().Select(item => item.Length).FirstOrDefault() : (ushort)0;

                    if (fixedLength > 0)
                    {
                        for (var i = 0; i < fixedLength; i++)
                        {
                            // Children are named by index, for example "Data[0]", "Data[1]".
                            // Because they get no parent member, a nested array inside an element
                            // stays childless.
                            arrayElement.Children.Add(ConvertTypeToElementCollectionItem($"{name}[{i}]", sourceType.GetElementType(), null, isReadOnly, editable));
                        }
                    }

                    return arrayElement;
                }

                if (!IsSimpleType(sourceType))
                {
                    // IsReadonly = false, IsValid = false
                    var complexElement = new ElementCollectionItem(name, sourceType, false, editable, false);
                    foreach (var memberInfo in GetPropertiesAndFields(sourceType))
                    {
                        // Because && binds tighter than ||, a child is read-only if its parent
                        // already is, or if it is a get-only simple property.
                        complexElement.Children.Add(ConvertTypeToElementCollectionItem(memberInfo.Name, GetMemberType(memberInfo), memberInfo, isReadOnly || IsReadonly(memberInfo) && IsSimpleType(memberInfo), editable));
                    }
                    return complexElement;
                }

                // Simple types end in a leaf with the builder's default value for that type. The
                // leaf can be null when the builder has no entry for the type.
                return ElementParameterBuilder.BuildElement(sourceType, name, isReadOnly, editable);
            }

            /// <summary>
            /// Walks a live value the same way the type walk does, but fills leaves with real
            /// values. GetType is called on the value, so a null value throws
            /// NullReferenceException.
            /// </summary>
            public static ElementCollectionItem ConvertObjectToElementCollectionItem(string name, object sourceObject, MemberInfo parentMemberInfo, bool editable, bool setterEnabled)
            {
                var sourceType = sourceObject.GetType();
                var collectionItem = new ElementCollectionItem(name, sourceType, false, editable, false);
                if (IsArray(sourceType))
                {
                    // The number of array children comes from the attribute, not from the array
                    // itself. Without a TestClientFixedArray attribute, the node stays empty.
                    var length = parentMemberInfo != null ? parentMemberInfo.GetCustomAttributes<TestClientFixedArray>().Select(item => item.Length).FirstOrDefault() : (ushort)0;

                    if (length > 0)
                    {
                        var arrayElement = (Array)sourceObject;
                        for (var i = 0; i < length; i++)
                        {
                            collectionItem.Children.Add(ConvertObjectToElementCollectionItem($"{name}[{i}]", arrayElement.GetValue(i), null, editable, setterEnabled));
                        }
                    }
                }
                else if (!IsSimpleType(sourceType))
                {
                    foreach (var memberInfo in GetPropertiesAndFields(sourceType))
                    {
                        // When setterEnabled is true, get-only simple properties are left out.
                        // When it is false, every field and property is shown.
                        if(!IsReadonly(memberInfo) || !IsSimpleType(memberInfo) || !setterEnabled)
                            collectionItem.Children.Add(ConvertObjectToElementCollectionItem(memberInfo.Name, GetMemberValue(memberInfo, sourceObject), memberInfo, editable, setterEnabled));
                    }
                    return collectionItem;
                }
                else
                {
                    // The leaf carries the live value and is never marked read-only here.
                    return ElementParameterBuilder.BuildElement(sourceType, name, sourceObject, false, editable);
                }

                // Only arrays reach this point, with either indexed children or an empty child
                // list.
                return collectionItem;
            }

            /// <summary>
            /// Convert object to obectList
            /// </summary>
            /// <param name="obj">Object instance</param>
            /// <returns>Object list</returns>
            public Dictionary<string, Object> ObjectToObjectList(Object obj)
            {
                // Flattens a value into a dictionary from path to value. A simple value gives the
                // single key ".", while a composite value gives keys such as "X", "Inner.Y" or
                // "Data[1].Z".
                var type = obj.GetType();
                if (IsSimpleType(type))
                {
                    return new Dictionary<string, object>() {{".", obj}};
                }

                var result = new Dictionary<string, object>();

                foreach (var memberInfo in GetPropertiesAndFields(type))
                {
                    // Top-level members start with an empty prefix, so their keys begin with the
                    // member name itself.
                    ObjectToObjectList(GetMemberValue(memberInfo, obj), memberInfo, result, "");
                }

                return result;

            }

            private static void ObjectToObjectList(Object obj, MemberInfo memberInfo, Dictionary<string, Object> dictionary, string preName)
            {
                var type = obj.GetType();

                // Adds a dot only when a prefix exists. For example, prefix "Inner" and member "Y"
                // give "Inner.Y".
                var preString = string.IsNullOrEmpty(preName) ? "" : preName + ".";

                if (IsArray(type))
                {
                    var elementType = type.GetElementType();

                    // An array member without a TestClientFixedArray attribute has length 0 and
                    // adds no keys.
                    var length = memberInfo.GetCustomAttributes<TestClientFixedArray>().Select(item => item.Length).FirstOrDefault();

                    if (length > 0)
                    {
                        var arrayElement = (Array)obj;

                        for (var i = 0; i < length; i++)
                        {
                            var name = $"{preString}{memberInfo.Name}[{i}]";
                            if (IsSimpleType(elementType))
                            {
                                // A simple element is stored under its indexed name, for example
                                // "Data[2]". Dictionary.Add throws if the same key appears twice.
                                dictionary.Add(name, arrayElement.GetValue(i));
                            }
                            else
                            {
                                foreach (var elementTypeMemberInfo in GetPropertiesAndFields(elementType))
                                {
                                    // The indexed name becomes the prefix for each member of a
                                    // composite element, for example "Data[2].X".
                                    ObjectToObjectList(GetMemberValue(elementTypeMemberInfo, arrayElement.GetValue(i)), elementTypeMemberInfo, dictionary, name);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (IsSimpleType(type))
                    {
                        dictionary.Add(preString + memberInfo.Name, obj);
                    }
                    else
                    {
                        foreach (var memberInfo2 in GetPropertiesAndFields(type))
                        {
                            // A composite member passes its own path as the prefix, so nesting
                            // builds keys such as "Outer.Inner.Y".
                            ObjectToObjectList(GetMemberValue(memberInfo2, obj), memberInfo2, dictionary, preString + memberInfo.Name);
                        }
                    }
                }
            }
        }
    }
}
