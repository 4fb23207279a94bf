using System.Text.RegularExpressions;
using System.Xml;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// Finds, creates and deletes the child elements and attributes of a settings document.
    /// </summary>
    public static class XmlUtilities
    {
        private static readonly Regex PathStep = new Regex(@"^([^\[\]]+)(?:\[@([^=\]]+)='([^']*)'\])?$");

        /// <summary>
        /// The first element the path selects under the node. When there is none and create is set,
        /// each missing step of the path ("A//B[@Name='x']") is created, attribute included.
        /// </summary>
        public static XmlElement GetChildElement(this XmlNode xmlNode, string name, bool create = false)
        {
            if (xmlNode == null)
            {
                return null;
            }
            XmlElement element = xmlNode.SelectSingleNode(name) as XmlElement;
            if (element != null || !create)
            {
                return element;
            }
            XmlDocument document = xmlNode as XmlDocument ?? xmlNode.OwnerDocument;
            XmlNode parent = xmlNode;
            foreach (string step in name.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                element = parent.SelectSingleNode(step) as XmlElement;
                if (element == null)
                {
                    Match match = PathStep.Match(step);
                    element = document.CreateElement(match.Success ? match.Groups[1].Value : step);
                    if (match.Groups[2].Success)
                    {
                        element.SetAttribute(match.Groups[2].Value, match.Groups[3].Value);
                    }
                    parent.AppendChild(element);
                }
                parent = element;
            }
            return element;
        }

        /// <summary>
        /// Removes the node from its parent.
        /// </summary>
        public static void DeleteChild(this XmlNode xmlNode)
        {
            xmlNode.ParentNode.RemoveChild(xmlNode);
        }

        /// <summary>
        /// Removes every child element the path selects.
        /// </summary>
        public static void DeleteChild(this XmlNode xmlNode, string name)
        {
            XmlNodeList nodes = xmlNode?.SelectNodes(name);
            if (nodes == null)
            {
                return;
            }
            foreach (XmlNode node in nodes)
            {
                node.ParentNode?.RemoveChild(node);
            }
        }

        /// <summary>
        /// The named attribute of the element, added empty when absent and create is set.
        /// </summary>
        public static XmlAttribute GetChildAttribute(this XmlElement xmlElement, string name, bool create)
        {
            if (xmlElement == null)
            {
                return null;
            }
            XmlAttribute attribute = xmlElement.Attributes[name];
            if (attribute == null && create)
            {
                attribute = xmlElement.OwnerDocument.CreateAttribute(name);
                xmlElement.Attributes.Append(attribute);
            }
            return attribute;
        }

        public static XmlNodeList GetElementCollection(this XmlNode xmlNode, string name)
        {
            return xmlNode.SelectNodes(name);
        }

        /// <summary>
        /// The attribute's text, or null when the element has no such attribute.
        /// </summary>
        public static string ReadAttribute(this XmlElement xmlElement, string name)
        {
            return GetChildAttribute(xmlElement, name, false)?.Value;
        }

        public static bool ReadAttribute(this XmlElement xmlElement, string name, out bool value)
        {
            value = false;
            return bool.TryParse(ReadAttribute(xmlElement, name), out value);
        }

        public static bool ReadAttribute(this XmlElement xmlElement, string name, out int value)
        {
            value = 0;
            return int.TryParse(ReadAttribute(xmlElement, name), out value);
        }

        public static bool ReadAttribute(this XmlElement xmlElement, string name, out decimal value)
        {
            value = 0;
            return decimal.TryParse(ReadAttribute(xmlElement, name), out value);
        }

        /// <summary>
        /// Leaves the value as it was when the attribute is absent or unreadable.
        /// </summary>
        public static bool ReadAttribute(this XmlElement xmlElement, string name, ref uint value)
        {
            if (!uint.TryParse(ReadAttribute(xmlElement, name), out uint read))
            {
                return false;
            }
            value = read;
            return true;
        }

        public static void WriteAttribute(this XmlElement xmlElement, string name, string value)
        {
            GetChildAttribute(xmlElement, name, true).Value = value;
        }
    }
}
