/*
 * Holds a step table that maps an input level (the int key) to an output value (the decimal), as a
 * custom response curve for an analog control. The constructor and the CalibrationPairs setter
 * sort the pairs by key. GetValue walks them in that order and returns the output of the first key
 * at or above the input. AddKey and AddNewKey refuse a key that is already present. IsValid is
 * true only when Enabled is set and at least one pair exists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Joystick.Model.Configuration
{
    [System.Serializable]
    public class HIDCustomCalibration
    {
        private List<Pair<int, decimal>> _pairs = new List<Pair<int, decimal>>();

        public HIDCustomCalibration()
        {
            Enabled = false;
        }

        public HIDCustomCalibration(List<Pair<int, decimal>> pairs)
        {
            if (pairs != null)
            {
                // Any non-null list enables the calibration, even an empty one. A null list leaves
                // it disabled with no pairs.
                _pairs = pairs.OrderBy((item) => (item.V1)).ToList();
                Enabled = true;
            }
            else
                Enabled = false;
        }

        [XmlElement("Calibration")]
        [Browsable(false)]
        public List<Pair<int, decimal>> CalibrationPairs
        {
            get { return _pairs; }
            // Null becomes an empty list, and any list is stored sorted by key.
            set { _pairs = value?.OrderBy((item) => (item.V1)).ToList() ?? new List<Pair<int, decimal>>(); }
        }

        public bool IndexExists(int index)
        {
            return _pairs.Any((item) => (item.V1 == index));
        }

        public bool RemoveKey(int key)
        {
            if (IndexExists(key))
            {
                _pairs = _pairs.Where((item) => (item.V1 != key)).ToList();

                return true;
            }
            return false;
        }

        public bool UpdateKey(Pair<int, decimal> pair, int index)
        {
            if (pair.V1 != index)
            {
                pair.V1 = index;
                _pairs = _pairs?.OrderBy((item) => (item.V1)).ToList() ?? new List<Pair<int, decimal>>();

                return true;
            }
            return false;
        }

        public Pair<int, decimal> AddNewKey()
        {
            // Searches downward from 100. With keys 100 and 99 present, it adds (98, 98). If every
            // key from 0 through 100 is taken, it returns null.
            int index = 100;

            // find a key not in use
            while (IndexExists(index)) index--;

            if (index < 0)
                return null;

            return AddKey(index, index);
        }

        public Pair<int, decimal> AddKey(int key, decimal value)
        {
            if (IndexExists(key)) return null;

            Pair<int,decimal> pair = new Pair<int, decimal>(key, value);
            _pairs.Add(pair);

            return pair;
        }

        public bool Enabled { get; set; }

        public bool IsValid { get { return _pairs.Count > 0 && Enabled; } }

        /// <summary>
        /// With the 3 Axis Joystick table, 25 returns 10 because the first key at or above 25 is
        /// 30. 90 returns 100. 95 passes every key and also gets 100.
        /// </summary>
        public decimal GetValue(decimal value)
        {
            // don't scale 0
            if (value == 0)
                return 0;

            for (int pos = 0; pos < _pairs.Count; pos++)
            {
                if (value <= _pairs[pos].V1)
                {
                    return _pairs[pos].V2;
                }
            }

            return 100;
        }
    }
}
