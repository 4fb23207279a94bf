/*
 * A mutable pair that is compared and hashed by both of its values.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Tools.Common
{
    public class Pair<T1, T2>
    {
        public Pair()
        {
        }

        public Pair(T1 v1, T2 v2)
        {
            V1 = v1;
            V2 = v2;
        }

        public T1 V1 { get; set; }

        public T2 V2 { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Pair<T1, T2> other && EqualityComparer<T1>.Default.Equals(V1, other.V1) && EqualityComparer<T2>.Default.Equals(V2, other.V2);
        }

        public override int GetHashCode()
        {
            // The first hash is multiplied by 397 before the XOR so that swapped values usually
            // give different hashes; changing V1 or V2 while the pair is a key in a hashed
            // collection loses the entry.
            return EqualityComparer<T1>.Default.GetHashCode(V1) * 397 ^ EqualityComparer<T2>.Default.GetHashCode(V2);
        }
    }
}
