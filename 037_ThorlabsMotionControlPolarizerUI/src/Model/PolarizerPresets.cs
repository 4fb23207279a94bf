/*
 * Manages one preset for the current position plus numbered presets keyed from 1 up to
 * PresetCount. It stores them in an XML element, with PresetCount as an attribute and a child
 * element per preset named after its PresetName. Initialize must run before Load or Save, because
 * _currentPosition stays null until then and LoadPreset or SavePreset would dereference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PolarizerUI.Model
{
    public class PolarizerPresets
    {
        /// <summary>
        /// Both counts start at 3 until Initialize or SetPresetCount changes them.
        /// </summary>
        public PolarizerPresets()
        {
            PresetCount = 3;
            PaddleCount = 3;
        }

        public int PaddleCount { get; private set; }
        public int PresetCount { get; private set; }

        public PolarizerPreset LastPosition { get { return _currentPosition; } }

        /// <summary>
        /// A new list is built on every read, so adding or removing items in it does not change the
        /// stored set.
        /// </summary>
        public List<PolarizerPreset> Presets => _presets.Select(item => item.Value).ToList();

        #region private fields
        private PolarizerPreset _currentPosition;
        private Dictionary<int, PolarizerPreset> _presets = new Dictionary<int, PolarizerPreset>();
        #endregion

        /// <summary>
        /// Recreates presets 1 to PresetCount with unset positions, so earlier values under those
        /// keys are lost.
        /// </summary>
        public void Initialize(int paddleCount)
        {
            PaddleCount = paddleCount;
            _currentPosition = new PolarizerPreset(0, "CurrentPosition", PaddleCount);

            for (int p = 1; p <= PresetCount; p++)
            {
                _presets[p] = new PolarizerPreset(p, String.Format("Preset{0}", p), PaddleCount);
            }
        }

        /// <summary>
        /// Counts below 3, or equal to the current one, are ignored. Growing from 3 to 5 adds
        /// Preset4 and Preset5, and shrinking from 5 to 4 removes key 5. Growth starts at
        /// _presets.Count + 1, which relies on the keys running from 1 to Count without gaps.
        /// </summary>
        public void SetPresetCount(int presetCount)
        {
            if (presetCount >= 3 && presetCount != this.PresetCount)
            {
                this.PresetCount = presetCount;

                int prevCount = _presets.Count;

                if (prevCount > this.PresetCount)
                {
                    // The keys are copied with ToList because removing from the dictionary while
                    // enumerating its Keys would throw.
                    foreach (var key in _presets.Keys.Where(i => i > this.PresetCount).ToList())
                    {
                        _presets.Remove(key);
                    }
                }
                else
                {
                    for (int p = prevCount + 1; p <= PresetCount; p++)
                    {
                        _presets[p] = new PolarizerPreset(p, String.Format("Preset{0}", p), this.PaddleCount);
                    }
                }
            }
        }

        #region XML Content
        /// <summary>
        /// A missing child element leaves the preset's values unchanged.
        /// </summary>
        private void LoadPreset(XmlElement xmlElement, PolarizerPreset preset)
        {
            XmlElement presetElement = XmlUtilities.GetChildElement(xmlElement, preset.PresetName, false);
            if (presetElement != null)
            {
                preset.Load(presetElement);
            }
        }

        /// <summary>
        /// Resizes before reading, so presets added by a larger stored count are read too. Without
        /// a PresetCount attribute the count falls back to 3.
        /// </summary>
        public void Load(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                if (XmlUtilities.ReadAttribute(xmlElement, "PresetCount", out int count))
                {
                    SetPresetCount(count);
                }
                else
                {
                    SetPresetCount(3);
                }
                foreach (var preset in _presets)
                {
                    LoadPreset(xmlElement, preset.Value);
                }
                // The current position is read last, from the element named CurrentPosition.
                LoadPreset(xmlElement, _currentPosition);
            }
        }

        private void SavePreset(XmlElement xmlElement, PolarizerPreset preset)
        {
            // Passing true here, unlike LoadPreset's false, is what lets a preset without an
            // element still be written.
            XmlElement presetElement = XmlUtilities.GetChildElement(xmlElement, preset.PresetName, true);
            if (presetElement != null)
            {
                preset.Save(presetElement);
            }
        }

        public void Save(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                XmlUtilities.WriteAttribute(xmlElement, "PresetCount", this.PresetCount.ToString());
                foreach (var preset in _presets)
                {
                    SavePreset(xmlElement, preset.Value);
                }
                SavePreset(xmlElement, _currentPosition);
            }
        }
        #endregion
    }

}
