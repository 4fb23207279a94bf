/*
 * Sorts elements into one group by their attribute's operation mode: a single getter, a single
 * request element and a list of setters. Elements in Both mode are accepted but stored nowhere,
 * and Invalid mode is refused with false. DefaultElement picks the first setter and falls back to
 * the getter.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    public class ElementGroup
    {
         /// <summary>
        /// ctor
        /// </summary>
        public ElementGroup(string name)
        {
            Name = name;
            SetterElement = new List<Element>();
        }

        /// <summary>
        /// ElementGroup Name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Adds the element to the various lists that make up the 'Group'
        /// </summary>
        public bool AddElement(Element element)
        {
            // A second getter or request element replaces the first one; setters accumulate in the
            // order they are added.
            switch (element.Attribute.Mode)
            {
                case  Operations.Getter:
                    GetterElement = element;
                    break;
                case Operations.Setter:
                    SetterElement.Add(element);
                    break;
                case Operations.Request:
                    RequestElement = element;
                    break;
                case Operations.Both:
                    break;
                case Operations.Invalid:
                    return false;
            }
            return true;
        }

        public Element DefaultElement
        {
            // With no setters and no getter this is null.
            get { return SetterElement.FirstOrDefault() ?? GetterElement; }

        }

        public Element GetterElement {get; private set;}

        public List<Element> SetterElement { get; }

        public Element RequestElement { get; private set; }
    }
}
