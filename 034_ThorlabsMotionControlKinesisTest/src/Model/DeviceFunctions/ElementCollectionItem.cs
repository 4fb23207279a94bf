/*
 * Holds one node of a parameter tree for the editor: a name, its type and three flags, with child
 * nodes for nested members. SetEditableState pushes an editable switch down the whole tree, and
 * read-only nodes stay uneditable at every level.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    public class ElementCollectionItem
    {
        public ElementCollectionItem(string parameterName, System.Type parameterType, bool isReadOnly, bool editable, bool isValid)
        {
            ParameterType = parameterType;
            ParameterName = parameterName;
            IsReadOnly = isReadOnly;
            Editable = editable;
            IsValid = isValid;
            Children = new List<ElementCollectionItem>();
        }

        public List<ElementCollectionItem> Children { get; set; }

        public System.Type ParameterType { get; private set; }

        public string ParameterName { get; private set; }

        public bool IsReadOnly { get; private set; }

        public bool Editable { get; private set; }

        public bool IsValid { get; private set; }

        public void SetEditableState(bool editable)
        {
            // A read-only node ignores the request, but its children still get the raw flag, so
            // each child decides from its own IsReadOnly.
            Editable = editable && !IsReadOnly;
            foreach (ElementCollectionItem item in Children)
            {
                item.SetEditableState(editable);
            }
        }
    }
}
