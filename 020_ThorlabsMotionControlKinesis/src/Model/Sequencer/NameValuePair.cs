/*
 * Holds a named value of any type for XML serialization, with Name written as an attribute, and
 * compares pairs by both name and value.
 */
using System;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    [Serializable]
    public class NameValuePair<T> : IEquatable<NameValuePair<T>>
    {
        #region Constructors

        // Empty Constructor Needed for XmlSerializer
        public NameValuePair()
        {}

        public NameValuePair(string name, T value)
        {
            Name = name;
            Value = value;
        }

        #endregion

        #region Properties

        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }

        public T Value { get; set; }

        public override bool Equals(object obj)
        {
            NameValuePair<T> other = obj as NameValuePair<T>;
            if (other == null)
            {
                return false;
            }

            return Equals(other);
        }

        public bool Equals(NameValuePair<T> obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Values are compared only when the names match, and each side uses its own Equals.
            return Name.Equals(obj.Name) ? Value.Equals(obj.Value) : false;
        }

        public override int GetHashCode()
        {
            // Combines the two hashes with a bitwise OR, so pairs that are equal under Equals get
            // equal hashes.
            return Name.GetHashCode() | Value.GetHashCode();
        }

        #endregion
    }
}
