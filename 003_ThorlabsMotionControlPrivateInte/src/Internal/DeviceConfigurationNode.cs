/*
 * Holds a tree of string-valued settings mirrored from XML: each node keeps two name-to-string
 * maps, one for XML attributes and one for child elements that carry text, plus a map of named
 * child nodes. ReadXmlNode fills these recursively from an element and WriteXmlNode writes them
 * back, so a load, edit and save cycle goes through ReadXmlNode, then the Add, Get and Remove
 * members, then WriteXmlNode. Typed values are stored as strings, formatted with the invariant
 * culture where the type offers it and parsed back through reflection on the type's Parse methods.
 * Lookups by name check the element map before the attribute map.
 */
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    class DeviceConfigurationNode
    {
        /// <summary>
        /// Child nodes are keyed by element name, so a name maps to at most one node and a later
        /// node with the same name replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, DeviceConfigurationNode> _subGroupMap = new Dictionary<string, DeviceConfigurationNode>();
        /// <summary>
        /// Both maps are created here so every method can index either key without checking first;
        /// an attribute and an element with the same name are kept side by side.
        /// </summary>
        private readonly Dictionary<ParameterType, Dictionary<string, string>> _parameterMap = new Dictionary<ParameterType, Dictionary<string, string>>() { { ParameterType.ParameterType, new Dictionary<string, string>() }, { ParameterType.AttributeType, new Dictionary<string, string>() } };

        /// <summary>
        /// Selects which of the two maps a value belongs to: AttributeType values are written as
        /// XML attributes and ParameterType values as child elements.
        /// </summary>
        public enum ParameterType
        {
            AttributeType,
            ParameterType
        }

        /// <summary>
        /// Returns the existing child node for the name and creates an empty one only when none
        /// exists, so repeated calls give the same instance.
        /// </summary>
        public DeviceConfigurationNode AddNode(string name)
        {
            if (!_subGroupMap.ContainsKey(name))
            {
                _subGroupMap[name] = new DeviceConfigurationNode();
            }
            return _subGroupMap[name];
        }

        /// <summary>
        /// Returns null rather than creating a node when the name is unknown.
        /// </summary>
        public DeviceConfigurationNode GetNode(string name)
        {
            if (!_subGroupMap.ContainsKey(name))
            {
                return null;
            }
            return _subGroupMap[name];
        }

        public void RemoveNode(string name)
        {
            if (_subGroupMap.ContainsKey(name))
            {
                _subGroupMap.Remove(name);
            }
        }

        public void AddParameter(string name, string parameter, ParameterType attribute = ParameterType.ParameterType)
        {
            _parameterMap[attribute][name] = parameter;
        }

        public void AddParameter(string name, bool parameter, ParameterType attribute = ParameterType.ParameterType)
        {
            _parameterMap[attribute][name] = parameter.ToString();
        }

        /// <summary>
        /// Enums are stored as their Int32 value. Other structs use an instance
        /// ToString(IFormatProvider) when they have one, so a double 1.5 becomes "1.5" whatever the
        /// current culture. Any reflection failure falls through to the plain ToString.
        /// </summary>
        public void AddParameter<T>(string name, T parameter, ParameterType attribute = ParameterType.ParameterType) where T : struct
        {
            //an attempt to improve the non-generic implementation of IConvertible,
            //yet still avoid an explicit list of types
            System.Type type = typeof(T);

            if (type.BaseType == typeof(System.Enum))
            {
                // Convert.ToInt32 produces an int, so this call re-enters the generic overload
                // with int, which formats through int.ToString(IFormatProvider).
                AddParameter(name, Convert.ToInt32(parameter), attribute);
                return;
            }
            try
            {
                // Looks up an instance ToString(IFormatProvider); if there is none, falls back to
                // parameter.ToString() in the current culture.
                System.Reflection.MethodInfo toStringMethodInfo =
                    type.GetMethod("ToString",
                                   new[] { typeof(IFormatProvider) });
                if (toStringMethodInfo != null)
                {
                    _parameterMap[attribute][name] = (string)toStringMethodInfo.Invoke(parameter, new object[] { CultureInfo.InvariantCulture });
                    return;
                }
            }
            catch (Exception)
            {
            }
            _parameterMap[attribute][name] = parameter.ToString();
        }

        /// <summary>
        /// An element value wins over an attribute of the same name; the default is returned only
        /// when neither map has the name.
        /// </summary>
        public string GetParameter(string name, string defaultParameter)
        {
            if (_parameterMap[ParameterType.ParameterType].ContainsKey(name))
            {
                return _parameterMap[ParameterType.ParameterType][name];
            }
            if (_parameterMap[ParameterType.AttributeType].ContainsKey(name))
            {
                return _parameterMap[ParameterType.AttributeType][name];
            }
            return defaultParameter;
        }

        /// <summary>
        /// Converts stored text back to T. Enums go through Enum.Parse outside the try, so an
        /// unmatched enum string throws to the caller. Otherwise a static Parse taking a string and
        /// a culture is invoked with the invariant culture, and failing that a one-argument Parse.
        /// Exceptions from either, such as int parsing "abc", are swallowed, and the method returns
        /// false with result set to new T().
        /// </summary>
        static bool Parse<T>(string str, out T result) where T : struct
        {
            //an attempt to improve the non-generic implementation of IConvertible,
            //yet still avoid an explicit list of types.
            System.Type type = typeof(T);
            if (type.BaseType == typeof(System.Enum))
            {
                result = (T)System.Enum.Parse(typeof(T), str);
                return true;
            }
            try
            {
                System.Reflection.MethodInfo parseMethodInfo =
                    type.GetMethod("Parse",
                                   new[] { typeof(string), typeof(CultureInfo) });
                if (parseMethodInfo != null)
                {
                    result = (T)parseMethodInfo.Invoke(null, new object[] { str, CultureInfo.InvariantCulture });
                    return true;
                }
                parseMethodInfo =
                   type.GetMethod("Parse",
                                  new[] { typeof(string) });
                if (parseMethodInfo != null)
                {
                    result = (T)parseMethodInfo.Invoke(null, new object[] { str });
                    return true;
                }
            }
            catch (Exception)
            {
            }
            result = new T();
            return false;
        }

        /// <summary>
        /// bool.Parse accepts the "True" and "False" text that AddParameter(bool) stores, in any
        /// letter case, and throws on other text instead of returning the default.
        /// </summary>
        public bool GetParameter(string name, bool defaultParameter)
        {
            if (_parameterMap[ParameterType.ParameterType].ContainsKey(name))
            {
                return bool.Parse(_parameterMap[ParameterType.ParameterType][name]);
            }
            if (_parameterMap[ParameterType.AttributeType].ContainsKey(name))
            {
                return bool.Parse(_parameterMap[ParameterType.AttributeType][name]);
            }
            return defaultParameter;
        }

        /// <summary>
        /// The default is returned both when the name is absent and when the stored text cannot be
        /// parsed. An element value shadows an attribute even if only the attribute would parse.
        /// </summary>
        public T GetParameter<T>(string name, T defaultParameter) where T : struct
        {
            if (_parameterMap[ParameterType.ParameterType].ContainsKey(name))
            {
                T returnValue;
                if (Parse(_parameterMap[ParameterType.ParameterType][name], out returnValue))
                {
                    return returnValue;
                }
                return defaultParameter;
            }
            if (_parameterMap[ParameterType.AttributeType].ContainsKey(name))
            {
                T returnValue;
                if (Parse(_parameterMap[ParameterType.AttributeType][name], out returnValue))
                {
                    return returnValue;
                }
                return defaultParameter;
            }
            return defaultParameter;
        }

        /// <summary>
        /// Removes the name from both maps, so a name stored both as an attribute and as an element
        /// disappears entirely.
        /// </summary>
        public void RemoveParameter(string name)
        {
            if (_parameterMap[ParameterType.ParameterType].ContainsKey(name))
            {
                _parameterMap[ParameterType.ParameterType].Remove(name);
            }
            if (_parameterMap[ParameterType.AttributeType].ContainsKey(name))
            {
                _parameterMap[ParameterType.AttributeType].Remove(name);
            }
        }

        /// <summary>
        /// Attribute names come first, then element names; a name present in both maps appears
        /// twice.
        /// </summary>
        public List<string> GetParameterList()
        {
            var list = _parameterMap[ParameterType.AttributeType].Select(item => item.Key).ToList();
            list.AddRange(_parameterMap[ParameterType.ParameterType].Select(item => item.Key).ToList());
            return list;
        }

        public List<string> GetNodeList()
        {
            return _subGroupMap.Select(item => item.Key).ToList();
        }

        /// <summary>
        /// Merges the element into this node without clearing it first. Attributes go to the
        /// attribute map. A child element whose first child is text goes to the element map as its
        /// inner text. Any other child element, including an empty one, becomes a subnode that is
        /// read recursively and kept only if that read succeeds. For example, &lt;A
        /// id="1"&gt;&lt;Speed&gt;5&lt;/Speed&gt;&lt;Lim&gt;&lt;Min&gt;0&lt;/Min&gt;&lt;/Lim&gt;&lt;/A&gt;
        /// gives attribute id, parameter Speed and subnode Lim holding Min. Returns false for a
        /// null element or after logging an exception.
        /// </summary>
        public bool ReadXmlNode(XmlElement node)
        {
            try
            {
                if (node == null)
                {
                    return false;
                }
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    _parameterMap[ParameterType.AttributeType][attribute.Name] = attribute.Value;
                }

                if (node.HasChildNodes)
                {
                    foreach (var child in node.ChildNodes)
                    {
                        XmlElement childNode = child as XmlElement;
                        if (childNode != null)
                        {
                            if (childNode.FirstChild != null && childNode.FirstChild.NodeType == XmlNodeType.Text)
                            {
                                _parameterMap[ParameterType.ParameterType][childNode.Name] = childNode.InnerText;
                            }
                            else
                            {
                                DeviceConfigurationNode group = new DeviceConfigurationNode();
                                if (group.ReadXmlNode(childNode))
                                {
                                    _subGroupMap[childNode.Name] = group;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.ReadManagerSettings, "ReadXmlNode failed: " + node.Name, e);
            }
            return false;
        }

        /// <summary>
        /// Writes attributes, then text elements, then subnodes into the element. Each child is
        /// obtained through XmlUtilities with the flag set to true, and any child it returns as
        /// null is skipped. Existing children that are not held in the maps stay in place. A
        /// subnode's own failure is logged inside its call but does not change this method's
        /// result. The element must belong to a document.
        /// </summary>
        public bool WriteXmlNode(XmlElement node)
        {
            try
            {
                if (node?.OwnerDocument == null)
                {
                    return false;
                }

                foreach (var pair in _parameterMap[ParameterType.AttributeType])
                {
                    var childAttribute = XmlUtilities.GetChildAttribute(node, pair.Key, true);
                    if (childAttribute != null)
                    {
                        childAttribute.Value = pair.Value;
                    }
                }
                foreach (var pair in _parameterMap[ParameterType.ParameterType])
                {
                    var childElement = XmlUtilities.GetChildElement(node, pair.Key, true);
                    if (childElement != null)
                    {
                        // An empty value is written as a self-closing element rather than as an
                        // element with empty text.
                        if (string.IsNullOrEmpty(pair.Value))
                        {
                            childElement.IsEmpty = true;
                        }
                        else
                        {
                            childElement.InnerText = pair.Value;
                        }
                    }
                }
                foreach (var pair in _subGroupMap)
                {
                    var childElement = XmlUtilities.GetChildElement(node, pair.Key, true);
                    if (childElement != null)
                    {
                        pair.Value.WriteXmlNode(childElement);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.ReadManagerSettings, "WriteXmlNode failed: " + node.Name, e);
            }
            return false;
        }
    }
}
