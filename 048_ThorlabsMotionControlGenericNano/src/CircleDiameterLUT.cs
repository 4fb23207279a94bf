/*
 * Holds a lookup table from TIA range to a double value, together with one designated first range.
 * The constructors either start empty or fill a new dictionary by copying each entry from a given
 * dictionary or another table. The first range is kept in the NT_TIARange form and cast back by
 * FirstElement.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    using TIARange = TIARangeParameters.TIARange;
    using NT_TIARange = Thorlabs.MotionControl.GenericNanoTrak.NT_TIARange;

    public class CircleDiameterLUT
    {
        private Dictionary<TIARange, double> luts { get; set; }
        NT_TIARange _firstElement;

        public CircleDiameterLUT(Dictionary<TIARange, double> collection, TIARange firstElement)
        {
            _firstElement = (NT_TIARange)firstElement;
            luts = new Dictionary<TIARange, double>();
            foreach (KeyValuePair<TIARange, double> var in collection)
                luts.Add(var.Key, var.Value);
        }

        public CircleDiameterLUT(CircleDiameterLUT source)
        {
            _firstElement = source._firstElement;
            luts = new Dictionary<TIARange, double>();
            foreach (KeyValuePair<TIARange, double> var in source.luts)
                luts.Add(var.Key, var.Value);
        }
        public CircleDiameterLUT(TIARange firstElement)
        {
            _firstElement = (NT_TIARange)firstElement;
            luts = new Dictionary<TIARange, double>();
        }

        public TIARange FirstElement()
        { return (TIARange)_firstElement; }

        /// <summary>
        /// Returns the internal dictionary itself, so a caller's edits change this table.
        /// </summary>
        public Dictionary<TIARange, double> LookUpTable()
        { return luts; }
    }
}
