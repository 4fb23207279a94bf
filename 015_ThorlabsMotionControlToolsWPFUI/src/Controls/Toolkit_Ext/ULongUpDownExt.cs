/*
 * An up/down control for ulong values. Each keystroke is checked for allowed characters, then the
 * text it would produce, with the selection replaced, is checked for minus placement and against
 * MaxLength. The arrow steps snap to multiples of Increment. Increments are capped at Maximum
 * without computing a sum that could wrap, and an empty value becomes DefaultValue.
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
    public class ULongUpDownExt : CommonNumericUpDownExt<ulong>
    {
        static ULongUpDownExt()
        {
            // The default increment is 1, and the range runs from 0 to the largest ulong.
            UpdateMetadata(typeof(ULongUpDownExt), new ulong?(1u), new ulong?(0u), new ulong?(18446744073709551615u));
        }

        /// <summary>
        /// The base constructor receives the parser, the decimal-to-ulong converter, and less-than
        /// and greater-than comparisons for ulong.
        /// </summary>
        public ULongUpDownExt() : base(ulong.TryParse, decimal.ToUInt64, (v1, v2) => { return v1 < v2; }, (v1, v2) => { return v1 > v2; })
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
            var tb = e.Source as ULongUpDownExt;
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
                text = text.Remove(start, lenght);
                // The selection is removed and the typed text inserted in its place, giving the
                // text as it would be after the keystroke.
                text = text.Insert(start, e.Text);


            }

            // A null text, which comes from a source of another type, is accepted by TestInput.
            e.Handled = !TestInput(text);

        }

        private bool TestInput(string text)
        {
            if (String.IsNullOrEmpty(text))
                return true;

            int minusCount = text.Count(c => c == '-');
            // A minus is allowed only once and only first: "-3" passes, while "3-" fails.
            if (minusCount > 1 || (minusCount == 1 && text[0] != '-'))
                return false;

            if (MaxLength > 0)
            {
                //for numbers that represent no value (minus ('-')...
                int allowedLength = MaxLength;
                // The leading minus sits outside MaxLength, so MaxLength 2 accepts "-99".
                if (minusCount > 0)
                    allowedLength++;

                if (text.Length > (allowedLength))
                    return false;
            }
            return true;
        }


        // Some abstract methods from the parent class requires override

        #region Abstract methods from CommonNumericUpDown<ulong>
        protected override void OnIncrement()
        {
            if (Value.HasValue)
            {
                if (Increment.HasValue && Increment.Value > 0)
                {
                    ulong remainder = Value.Value % Increment.Value;
                    // step is the distance to the next multiple. With Maximum 100 and Increment
                    // 10, Value 96 has step 4 and gives 100, Value 95 has step 5 and gives 100,
                    // and Value 100 stays at 100.
                    ulong step = Increment.Value - remainder;
                    ulong max = Maximum.HasValue ? Maximum.Value : ulong.MaxValue;
                    // The result is held at Maximum rather than passing it or wrapping past the
                    // ulong range.
                    if (Value.Value >= max || step > max - Value.Value)
                        Value = max;
                    else
                        Value = Value.Value + step;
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
                    ulong remainder = Value.Value % Increment.Value;
                    // On a multiple, the value drops one whole step (30 to 20); otherwise it drops
                    // to the multiple below (37 to 30).
                    if (remainder == 0)
                        Value = Value.Value - Increment.Value;
                    else
                        Value = Value.Value - remainder;
                }
            }
            else
                Value = this.DefaultValue;
        }
        protected override ulong IncrementValue(ulong value, ulong increment)
        {
            return value + increment;
        }
        protected override ulong DecrementValue(ulong value, ulong increment)
        {
            return value - increment;
        }
        #endregion //Abstract methods from CommonNumericUpDown<ulong>


        #endregion //NumericUpDown<T> functions

    }
}
