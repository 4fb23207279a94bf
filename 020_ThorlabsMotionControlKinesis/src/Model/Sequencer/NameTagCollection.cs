/*
 * Keeps a one-to-one map between step indexes and name tags, and builds tag names that do not
 * clash with it. AddNameTag refuses a tag if its index or its name is already present, so each
 * name maps to at most one index. Lookups and removals by name go through FindNameTag, which
 * returns -1 for an unknown name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class NameTagCollection
    {
        public const string EndTag = "End";

        #region Variables

        private readonly Dictionary<int, string> _nameTagCollection = new Dictionary<int, string>();

        #endregion

        #region Public Methods

        public void Clear()
        {
            _nameTagCollection.Clear();
        }

        public int FindNameTag(string name)
        {
            if (_nameTagCollection.ContainsValue(name))
            {
                // AddNameTag keeps names unique, so at most one key can match and First picks it
                // whatever the dictionary order.
                return (from item in _nameTagCollection where item.Value == name select item.Key).First();
            }
            return -1;
        }

        public bool AddNameTag(int index, string name)
        {
            if (!_nameTagCollection.ContainsKey(index) && !(_nameTagCollection.ContainsValue(name)))
            {
                _nameTagCollection.Add(index, name);
                return true;
            }

            return false;
        }

        public bool RemoveNameTag(string name)
        {
            int index = FindNameTag(name);
            return  (index >= 0) && RemoveNameTag(index);
        }

        public bool RemoveNameTag(int index)
        {
            if (_nameTagCollection.ContainsKey(index))
            {
                _nameTagCollection.Remove(index);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns a new dictionary holding only the tags at startingIndex or above, so editing the
        /// result does not change the collection.
        /// </summary>
        public Dictionary<int, string> GetNameCollection(int startingIndex = 0)
        {
            return _nameTagCollection.Where(item => item.Key >= startingIndex).ToDictionary(item => item.Key, item => item.Value);
        } 

        /// <summary>
        /// True only when the name is tagged at startIndex or later. An unknown name yields -1, so
        /// it also passes when startIndex is -1 or lower.
        /// </summary>
        public bool VerifyNameTag(int startIndex, string name)
        {
            return FindNameTag(name) >= startIndex;
        }

        public string MakeUniqueNameTag(string source, List<string> additions = null)
        {
            List<string> existing = _nameTagCollection.Select(item => item.Value).ToList();
            if (additions != null)
            {
                existing.AddRange(additions);
            }

            // Each pass bumps the last run of digits, keeping its width, until the name is free
            // among the existing tags and the additions. For example, "Move 007" becomes "Move
            // 008" and "Step9" becomes "Step10". "Home" becomes "Home-1", then "Home-2" on the
            // next clash. A digit run too large for int makes int.Parse throw.
            while (existing.Contains(source))
            {
                if (Regex.Match(source, @"(?<=(\D|^))\d+(?=\D*$)").Success)
                {
                    source = Regex.Replace(source, @"(?<=(\D|^))\d+(?=\D*$)", m =>
                    {
                        int originalLength = m.Length;
                        return string.Format("{" + String.Format("0:D{0}", originalLength) + "}", (int.Parse(m.Value) + 1)); 
                    });
                }
                else
                {
                    source = source + "-1";
                }
            }
            return source;
        }
        #endregion
    }
}
