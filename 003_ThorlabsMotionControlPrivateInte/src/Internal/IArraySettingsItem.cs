/*
 * Contract for items that read or write their T data under a parent XML element, with defaults
 * supplied.
 */
using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    public interface IArraySettingsItem<T>
    {
        void ReadSettingsFromParentElement(XmlElement parent, ref T data, T defaults);

        void WriteSettingsToParentElement(XmlElement parent, ref T data, T defaults);

        string ElementName { get; }
    }
}
