using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

// http://stackoverflow.com/questions/32392466/double-value-setting-for-xceed-single-updown-control-shows-irregular-transition?rq=1
namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.Toolkit_Ext
{
    public class DecimalUpDownExt : CommonNumericUpDownExt<decimal>
    {
        /// <summary>
        /// Null leaves the number of decimal places unlimited; 0 rejects the decimal separator
        /// altogether; any other value caps the digits after it.
        /// </summary>
        public static readonly DependencyProperty MaxDPProperty = DependencyProperty.Register(nameof(MaxDP), typeof(int?), typeof(DecimalUpDownExt), new PropertyMetadata((object)null));

        #region constructors

        static DecimalUpDownExt()
        {
            UpdateMetadata(typeof(DecimalUpDownExt), 1m, decimal.MinValue, decimal.MaxValue);
        }

        /// <summary>
        /// The base receives the decimal parser, an identity conversion, and the less-than and
        /// greater-than comparisons.
        /// </summary>
        public DecimalUpDownExt() : base(decimal.TryParse, d => d, (v1, v2) => v1 < v2, (v1, v2) => v1 > v2)
        {
        }

        #endregion

        #region overrides

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only Space is swallowed; every other key is left unhandled.
            e.Handled = e.Key == Key.Space;
        }

        /// <summary>
        /// Input is checked in two stages: each typed character must be allowed on its own, then
        /// the whole text as it would read afterwards must pass TestInput.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // reject anything that is not a digit, exponent, decimal separator or negative sign
            if (!e.Text.All(c => c == 'e' || c == 'E' || char.IsNumber(c)
                || c.ToString(CultureInfo.InvariantCulture) == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
                || c.ToString(CultureInfo.InvariantCulture) == CultureInfo.CurrentCulture.NumberFormat.NegativeSign))
            {
                e.Handled = true;
                return;
            }

            // <rant>
            // OnPreviewTextInput only gives us the inserted/typed text but not the position of the insertion - that's a major facepalm!!
            // And OnPreviewTextInput is not the only place to react on text insertion, there are also OnPreviewKeyDown (implemented of course by
            // the control) and OnTextChanged (not implemented) - the definition of half-baked! Both dont't give us a simple way to get the change...
            // So we have to do this calculation ourselves: To make things worse the current value is stored in a value type, whose value we can't
            // access directly without going through an accessor (who implements it? Of course again the control...). See also
            // http://stackoverflow.com/questions/23606266/getting-keyboard-pressed-text-in-preview-text-changed
            // Don't get me started on the order of those handlers - who came up with this mess?
            // </rant>
            // Handle all to focre a timely update
            string testtext = null;

            // see http://stackoverflow.com/questions/7495682/how-do-i-minimize-the-time-between-keydown-and-the-text-being-displayed-in-the-t
            DecimalUpDownExt udc = e.Source as DecimalUpDownExt;
            // When the event source is not this control type, testtext stays null and TestInput
            // accepts it.
            if (udc != null)
            {
                testtext = udc.TextBox.Text;
                int ss = udc.TextBox.SelectionStart;
                int sl = udc.TextBox.SelectionLength;

                // Rebuild the text as it will read after the keystroke, with the selection
                // replaced by the typed text. Example: "1.5" with "5" selected (start 2, length 1)
                // and "7" typed gives "1.7".
                testtext = testtext.Remove(ss, sl);
                testtext = testtext.Insert(ss, e.Text);
            }

            e.Handled = !TestInput(testtext);
        }

        // check if double string matches
        private bool TestInput(string text, bool allowDP = true)
        {
            // Empty text passes so the field can be cleared, and so an empty part beside the
            // exponent also passes.
            if (string.IsNullOrEmpty(text)) return true;

            // do MaxLength check
            if (MaxLength > 0 && text.Length > MaxLength) return false; // MaxLength might not be needed, it's a safe guard against any weird number formats

            // 3 Special case: Exp
            if (text.Contains('e') || text.Contains('E'))
            {
                return TestExpInput(text);
            }

            // 1 more than 1 - sign
            int mc = text.Count(c => c == '-');
            // A minus sign is allowed only once and only in front. In "1e-5" the exponent part is
            // tested on its own, so its leading minus passes.
            if (mc > 1 || mc == 1 && text[0] != '-') return false;

            if (MaxDP.HasValue)
            {
                if (MaxDP.Value == 0)
                {
                    allowDP = false;
                }
            }

            // Assumes a one-character decimal separator; Convert.ToChar throws for a longer
            // string.
            char dot = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // allowDP is false for the exponent part and when MaxDP is 0, so no separator may
            // appear there.
            if (text.Count(c => c == dot) > (allowDP ? 1 : 0)) return false;

            if (MaxDP.HasValue)
            {
                var parts = text.Split(new[] { CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator },
                    StringSplitOptions.None);
                if (parts.Length == 2)
                {
                    // Example: MaxDP 2 accepts "1.23" but rejects "1.234".
                    if (parts[1].Length > MaxDP.Value)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Exactly one e or E is allowed. The mantissa is tested with the usual rules and the
        /// exponent without a separator, so "1.5e-3" splits into "1.5" and "-3". MaxLength and
        /// MaxDP apply to each part separately.
        /// </summary>
        private bool TestExpInput(string text)
        {
            char[] expchars = text.Where(c => c == 'e' || c == 'E').ToArray();
            if (expchars.Count() != 1) return false;

            var parts = text.Split(expchars);
            return TestInput(parts[0]) && TestInput(parts[1], false);
        }

        protected override void OnIncrement()
        {
            if (Value.HasValue)
            {
                if (Increment.HasValue)
                {
                    // A zero or negative increment leaves the value unchanged, and the division
                    // below never sees zero.
                    if (Increment.Value > 0)
                    {
                        // Flooring gives the index of the multiple at or below the value:
                        // 2.3 with increment 0.5 gives index 4 and then 2.5. The int cast throws
                        // OverflowException if the quotient is outside the int range.
                        int idxCurrent = (int) Math.Floor(Value.Value / Increment.Value);

                        Value = (idxCurrent + 1) * Increment.Value;
                    }
                }
            }
            else
            {
                // An empty field starts from DefaultValue on increment but from 0 on decrement.
                Value = DefaultValue;
            }
        }

        protected override void OnDecrement()
        {
            if (Value.HasValue)
            {
                if (Increment.HasValue)
                {
                    if (Increment.Value > 0)
                    {
                        int idxCurrent = (int) Math.Floor(Value.Value / Increment.Value);
                        decimal lowerval = idxCurrent * Increment.Value;

                        // Off a multiple the value snaps down to it; on a multiple it steps one
                        // lower. With increment 0.5, 2.3 goes to 2.0 and 2.0 goes to 1.5.
                        Value = (lowerval == Value) ? (idxCurrent - 1) * Increment.Value : lowerval;
                    }
                }
            }
            else
            {
                Value = 0.0m;
            }
        }

        /// <summary>
        /// Plain addition without snapping to a multiple, unlike OnIncrement.
        /// </summary>
        protected override decimal IncrementValue(decimal value, decimal increment)
        {
            return value + increment;
        }

        protected override decimal DecrementValue(decimal value, decimal increment)
        {
            return value - increment;
        }

        #endregion

        #region properties

        public int? MaxDP
        {
            get { return (int?) GetValue(MaxDPProperty); }
            set { SetValue(MaxDPProperty, value); }
        }

        #endregion
    }
}
