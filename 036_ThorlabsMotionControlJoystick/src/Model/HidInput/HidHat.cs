/*
 * Tracks a hat control's reported value, treating it either as a bank of virtual buttons or as a
 * plain number. In button mode, ProcessValue shifts each raw value in the min–max range to a
 * 1-based button key, switching the previous button off and the new one on. In that mode no event
 * or action fires from here. Otherwise, SetValue stores the value, raises OnValueChange and
 * forwards it to a short-valued mapped action under the base lock. FromXml and ToXml carry only
 * the button-mode flag, name and usage.
 */
namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using Configuration;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class HidHat : HidNumericBase
    {
        /// <summary>
        /// Null means no value has been received since construction or reset; in button mode it
        /// also means no button is selected.
        /// </summary>
        protected int? _value;

        public event EventHandler<int> OnValueChange;

        private readonly Dictionary<short, HidHatButton> _buttons = new Dictionary<short, HidHatButton>();

        private readonly short _minimumValue;
        private readonly short _maximumValue;

        #region Constructors

        public HidHat(short controllerUsage, short usagePage, short usage, short dataIndex, short minValue, short maxValue)
            : base(controllerUsage, usagePage, usage, dataIndex)
        {
            _value = null;
            _minimumValue = minValue;
            _maximumValue = maxValue;

            UseAsButtonArray = true;
            
            // One button per value in the inclusive range, keyed from 1; for example, min 0 and
            // max 7 give keys 1 to 8.
            for (short i = 1; i <= _maximumValue - _minimumValue + 1; i++)
            {
                _buttons.Add(i, new HidHatButton(Name, i, controllerUsage, usage, dataIndex));
            }
        }
        #endregion

        #region HIDItem Properties

        /// <summary>
        /// Reads 0 while no value is held.
        /// </summary>
        public int Value
        {
            get { return _value.GetValueOrDefault(); }
        }
        #endregion

        protected override void ResetValue()
        {
            // Releases the selected button before clearing, so no button stays on after a reset.
            if (UseAsButtonArray && _value.HasValue && _value.Value != 0)
                _buttons[(short)_value.Value].State = false;
            _value = null;
        }

        #region HIDHat Properties

        public List<HidHatButton> Buttons
        {
            get { return _buttons.Values.ToList(); }
        }

        public bool UseAsButtonArray { get; set; }

        #endregion

        #region XML Conversion Methods

        /// <summary>
        /// Initialize the calibration of this control from the xml configuration
        /// </summary>
        /// <param name="xml">A valid control xml element</param>
        internal void FromXml(HidHatCtrlXml xml)
        {
            if (xml != null)
            {
                UseAsButtonArray = xml.UseAsButtons;
            }
        }

       
        /// <summary>
        /// Write the control configuration to xml
        /// </summary>
        /// <returns>A valid HidHatCtrlXml object</returns>
        internal HidHatCtrlXml ToXml()
        {
            return new HidHatCtrlXml()
                   {
                       Name = Name,
                       Usage = Usage,
                       UseAsButtons = UseAsButtonArray
                   };
        }
        #endregion

        #region HIDItem Methods

        public override bool ProcessValue(int value)
        {
            if (UseAsButtonArray)
            {
                // Shifts the raw value to a 1-based button key: with min 0, a raw 3 selects key 4.
                int testValue = value - _minimumValue + 1;

                // The same key reported again returns false and changes nothing.
                if (!_value.HasValue || (_value.Value != testValue))
                {
                    // Disable the old button
                    if (_value.HasValue && _value.Value != 0)
                        _buttons[(short)_value.Value].State = false;

                    // Values outside the range leave no button selected, yet still count as a
                    // change and return true.
                    if (value >= _minimumValue && value <= _maximumValue)
                        _value = testValue;
                    else
                        _value = null;

                    if (_value.HasValue)
                        _buttons[(short)_value.Value].State = true;
                 
                    return true;
                }
                return false;
            }
            
            // In numeric mode, the raw value is passed unshifted.
            return SetValue(value);
        }
        #endregion

        #region Public Methods

        public virtual bool SetValue(int value)
        {
            // Only a new value raises the event and the action; the first value after construction
            // or reset always does, since _value is then null.
            if (!_value.HasValue || _value != value)
            {
                _value = value;
                OnValueChange?.Invoke(this, _value.Value);
                InvokeAction(_value.Value);
                return true;
            }
            return false;
        }
        #endregion

        private void InvokeAction(int value)
        {
            lock (_lockObject)
            {
                if (_actionMapItem == null) return;
                // Only a ValueAction<short> mapping receives the value, truncated to short; other
                // mapped action types are ignored.
                var action = _actionMapItem as ActionManager.ValueAction<short>;
                if (action != null) action.SetValue((short)value);
            }
        }
    }
}
