/*
 * An up/down control for uint values. Keystrokes pass only if every character is allowed and the
 * text they would produce, with the selection replaced, has at most a leading minus and fits
 * MaxLength. The arrow steps snap to multiples of Increment. Increments are clamped to Maximum,
 * and an empty value becomes DefaultValue.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Input;

using System.Globalization;
using System.ComponentModel;

using Xceed.Wpf.Toolkit;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.Toolkit_Ext
{

    public class UIntegerUpDownExt : CommonNumericUpDownExt<uint>
    {
        static UIntegerUpDownExt()
        {
            // The default increment is 1, and the range runs from 0 to uint.MaxValue.
            UpdateMetadata(typeof(UIntegerUpDownExt), new uint?(1), new uint?(uint.MinValue), new uint?(uint.MaxValue));
        }

        /// <summary>
        /// The base constructor receives the parser, the decimal-to-uint converter, and less-than
        /// and greater-than comparisons for uint.
        /// </summary>
        public UIntegerUpDownExt() : base(uint.TryParse, decimal.ToUInt32, (v1, v2) => { return v1 < v2; }, (v1, v2) => { return v1 > v2; })
        {

        }

        #region NumericUpDown<T> functions
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is swallowed; every other key is left unhandled.
            e.Handled = (e.Key == Key.Space);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            string text = null;
            var tb = e.Source as UIntegerUpDownExt;
            if (tb != null)
            {
                //Check if user pressed allowed keys
                if (!e.Text.All(c => char.IsNumber(c) || c == '-' || tb.ParsingNumberStyle.HasFlag(NumberStyles.AllowHexSpecifier) && "ABCDEFabcdef".Contains(c)))
                {
                    e.Handled = true;
                    return;
                }
                //calculate new number
                text = tb.TextBox.Text;
                var start = tb.TextBox.SelectionStart;
                var lenght = tb.TextBox.SelectionLength;
                // The selected text is replaced by the typed text, giving the candidate text that
                // TestInput checks.
                text = text.Remove(start, lenght);
                text = text.Insert(start, e.Text);


            }

            // With a source of another type, text stays null and the input is accepted.
            e.Handled = !TestInput(text);

        }

        private bool TestInput(string text)
        {
            if (String.IsNullOrEmpty(text))
                return true;

            int minusCount = text.Count(c => c == '-');
            // More than one minus, or a minus anywhere but first, rejects the text.
            if (minusCount > 1 || (minusCount == 1 && text[0] != '-'))
                return false;

            if (MaxLength > 0)
            {
                //for numbers that represent no value (minus ('-')...
                int allowedLength = MaxLength;
                // A leading minus gets one extra character beyond MaxLength.
                if (minusCount > 0)
                    allowedLength++;

                if (text.Length > (allowedLength))
                    return false;
            }
            return true;
        }


        // Some abstract methods from the parent class requires override
        #region Abstract methods from CommonNumericUpDown<uint>
        protected override void OnIncrement()
        {
            if (Value.HasValue)
            {
                if (Increment.HasValue && Increment.Value > 0)
                {
                    // Unsigned remainders are never negative, so no sign correction is needed
                    // here.
                    uint remainder = Value.Value % Increment.Value;
                    // The sum is widened to ulong so it can't wrap before the clamp. With Value
                    // 4294967290 and Increment 10, remainder is 0 and next is 4294967300, so the
                    // result is uint.MaxValue.
                    ulong next = ((ulong)Value.Value + Increment.Value) - remainder;
                    ulong max = Maximum.HasValue ? Maximum.Value : uint.MaxValue;
                    Value = (uint)Math.Min(next, max);
                }
            }
            else
                Value = this.DefaultValue;
        }
        protected override void OnDecrement()
        {
            if (Value.HasValue)
            {
                if (Increment.HasValue && Increment.Value > 0)
                {
                    uint remainder = Value.Value % Increment.Value;
                    // On a multiple, the value drops a whole step (20 to 10); otherwise it drops
                    // to the multiple below (27 to 20).
                    if (remainder == 0)
                        Value = Value.Value - Increment.Value;
                    else
                        Value = Value.Value - remainder;
                }
            }
            else
                Value = this.DefaultValue;
        }
        protected override uint IncrementValue(uint value, uint increment)
        {
            return value + increment;
        }
        protected override uint DecrementValue(uint value, uint increment)
        {
            return value - increment;
        }
        #endregion //Abstract methods from CommonNumericUpDown<uint>


        #endregion //NumericUpDown<T> functions

    }
}
