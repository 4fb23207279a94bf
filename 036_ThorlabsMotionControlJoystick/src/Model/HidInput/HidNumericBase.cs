/*
 * Base for analog HID controls. The constructor names each control from a stock table chosen by
 * controller usage and control usage, with a numbered fallback, and subclasses supply how a raw
 * value is processed and reset.
 */
namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// ProcessValue receives raw integer readings; its result tells the caller whether the value
    /// was processed.
    /// </summary>
    internal abstract class HidNumericBase : HidControlBase
    {
        /// <summary>
        /// Maps Usages to Stock Names
        /// </summary>
        static readonly Dictionary<short, Dictionary<short, string>> _stockNames =
        new Dictionary<short, Dictionary<short, string>>
        {
            
            {
                1, new Dictionary<short, string>
                {
                    {0x30, "Analog X"},
                    {0x31, "Analog Y"}
                }
            },
            {
                4, new Dictionary<short, string>
                {
                    {0x30, "Analog X"},
                    {0x31, "Analog Y"},
                    {0x32, "Analog Z"},
                    {0x33, "Analog Rx"},
                    {0x34, "Analog Ry"},
                    {0x35, "Analog Rz"},
                    {0x36, "Slider"},
                    {0x37, "Dial"},
                    {0x38, "Wheel"},
                    {0x39, "Hat Switch"},
                }
            },
            {
                5, new Dictionary<short, string>
                {
                    {0x30, "Left Analog X"},
                    {0x31, "Left Analog Y"},
                    {0x32, "Analog Z"},
                    {0x33, "Right Analog X"},
                    {0x34, "Right Analog Y"},
                    {0x35, "Analog Rz"},
                    {0x36, "Slider"},
                    {0x37, "Dial"},
                    {0x38, "Wheel"},
                    {0x39, "Hat Switch"},
                }
            }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="HidNumericBase"/> class.
        /// </summary>
        /// <param name="controllerUsage">usage id of the controller</param>
        /// <param name="usagePage">The usage page.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="dataIndex">Index of the data.</param>
        protected HidNumericBase(short controllerUsage, short usagePage, short usage, short dataIndex)
            : base(controllerUsage, usagePage, usage, dataIndex)
        {
            // The name is cleared first so that the null-or-empty check below can tell whether a
            // stock name was found.
            Name = null;
            // The table is keyed by controller usage and then by the control's usage. For example,
            // controller 5 with usage 0x33 gives "Right Analog X", while controller 1 with usage
            // 0x33 gives "Analog 52".
            if (_stockNames.ContainsKey(controllerUsage) && _stockNames[controllerUsage].ContainsKey(Usage))
                Name = _stockNames[controllerUsage][Usage];
            // The fallback adds one to the usage. For example, usage 0x32 (50) on controller 1 has
            // no stock name and becomes "Analog 51".
            if (string.IsNullOrEmpty(Name))
                Name = string.Format(CultureInfo.CurrentCulture, "Analog {0}", (Usage + 1));
        }

        /// <summary>
        /// Resets the value.
        /// </summary>
        protected abstract void ResetValue();

        /// <summary>
        /// Process the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>True is actually processed</returns>
        public abstract bool ProcessValue(int value);
    }
}
