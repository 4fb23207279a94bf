/*
 * An up/down control for int values that filters typing and rounds arrow steps. Each typed string
 * is first checked character by character, then the text it would produce, with the current
 * selection replaced, is checked for where the minus sits and for length. Increment and decrement
 * snap to multiples of Increment. OnIncrement stops at Maximum. An empty value becomes
 * DefaultValue on either step.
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
    public class IntegerUpDownExt : CommonNumericUpDownExt<int>
    {
        static IntegerUpDownExt()
        {
            // The default increment is 1, and the range spans all of int.
            UpdateMetadata(typeof(IntegerUpDownExt), new int?(1), new int?(int.MinValue), new int?(int.MaxValue));
        }

        /// <summary>
        /// The base constructor receives the parser, the decimal-to-int converter, and less-than
        /// and greater-than comparisons for int.
        /// </summary>
        public IntegerUpDownExt() : base(int.TryParse, decimal.ToInt32, (v1, v2) => { return v1 < v2; }, (v1, v2) => { return v1 > v2; })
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
            var tb = e.Source as IntegerUpDownExt;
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
                // The selected text is removed and the typed text is inserted at its start, giving
                // the text as it would read after the keystroke.
                var start = tb.TextBox.SelectionStart;
                var lenght = tb.TextBox.SelectionLength;
                text = text.Remove(start, lenght);
                text = text.Insert(start, e.Text);
            }

            // If the event didn't come from this control type, text stays null and TestInput lets
            // the input through.
            e.Handled = !TestInput(text);
        }

        private bool TestInput(string text)
        {
            if (String.IsNullOrEmpty(text))
                return true;

            int minusCount = text.Count(c => c == '-');
            // At most one minus is allowed, and only as the first character: "-12" passes, while
            // "1-2" and "--1" fail.
            if (minusCount > 1 || (minusCount == 1 && text[0] != '-'))
                return false;

            if (MaxLength > 0)
            {
                //for numbers that represent no value (minus ('-')...
                int allowedLength = MaxLength;
                // A leading minus doesn't count toward MaxLength: with MaxLength 3, "-123" passes
                // but "1234" fails.
                if (minusCount > 0)
                    allowedLength++;

                if (text.Length > (allowedLength))
                    return false;
            }
            return true;
        }




        // Some abstract methods from the parent class requires override
        #region Abstract methods from CommonNumericUpDown<int>
        protected override void OnIncrement()
        {
            if (Value.HasValue)
            {
                if (Increment.HasValue && Increment.Value > 0)
                {
                    int remainder = Value.Value % Increment.Value;
                    if (remainder < 0)
                        remainder += Increment.Value;
                    // This is computed in long so that Value plus Increment can't overflow before
                    // the clamp. For Value 7 and Increment 5, remainder is 2 and next is 10. For
                    // Value -7, remainder -2 becomes 3 and next is -5.
                    long next = ((long)Value.Value + Increment.Value) - remainder;
                    long max = Maximum.HasValue ? Maximum.Value : int.MaxValue;
                    Value = (int)Math.Min(next, max);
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
                    int remainder = Value.Value % Increment.Value;
                    if (remainder < 0)
                        remainder += Increment.Value;
                    // On a multiple, the value drops one whole step (10 to 5); otherwise it drops
                    // to the multiple below (7 to 5, or -7 to -10).
                    if (remainder == 0)
                        Value = Value.Value - Increment.Value;
                    else
                        Value = Value.Value - remainder;
                }
            }
            else
                Value = this.DefaultValue;
        }
        protected override int IncrementValue(int value, int increment)
        {
            return value + increment;
        }
        protected override int DecrementValue(int value, int increment)
        {
            return value - increment;
        }
        #endregion //Abstract methods from CommonNumericUpDown<int>


        #endregion //NumericUpDown<T> functions

    }
}
