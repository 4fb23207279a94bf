/*
 * Maps the piezo display modes to unit strings for panels and readouts. The modes form a flags
 * enum, so a device can report several at once, while each DisplayUnits overload turns a single
 * mode into "V", "%" or "µm". The enum overload translates a flag into the 0-based index that the
 * int overload expects and delegates to it.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI
{
    /// <summary>
    /// Units of the three piezo display modes; the numbered modes are 0 voltage, 1 percentage
    /// and 2 position.
    /// </summary>
    public static class DeviceUnits
    {
        /// <summary>
        /// Flags lets modes be ORed together, as GetAvailableModes does. Each alias shares its
        /// value with one of the three base members, so it matches the same switch case.
        /// </summary>
        [Flags]
        public enum ControlDisplayModes
        {
            [StringValue("Voltage")] Voltage = 0x01,
            [StringValue("Voltage")] Volts = Voltage,
            [StringValue("Voltage")] ModeVolts = Voltage,
            [StringValue("Voltage")] VoltageMode = Voltage,
            [StringValue("Voltage")] Output = Voltage,
            [StringValue("Percentage")] Percentage = 0x02,
            [StringValue("Percentage")] PercentageTravel = Percentage,
            [StringValue("Percentage")] Percent = Percentage,
            [StringValue("Percentage")] ModePercent = Percentage,
            [StringValue("Percentage")] PercentageMode = Percentage,
            [StringValue("Percentage")] Control = Percentage,
            [StringValue("Position")] Position = 0x04,
            [StringValue("Position")] PositionOutput = Position,
            [StringValue("Position")] ModePosition = Position,
            [StringValue("Position")] PositionMode = Position,
        }

        public static string DisplayUnits(int mode)
        {
            // Indices run 0 to 2 and differ from the flag values: Percentage is flag 2 but index
            // 1, so passing a cast flag here would give "µm".
            switch (mode)
            {
                case 0:
                    return "V";
                case 1:
                    return "%";
                case 2:
                    return "µm";
            }
            return "";
        }

        public static string DisplayUnits(ControlDisplayModes mode)
        {
            switch (mode)
            {
                case ControlDisplayModes.Voltage:
                    return DisplayUnits(0);
                case ControlDisplayModes.Percentage:
                    return DisplayUnits(1);
                case ControlDisplayModes.Position:
                    return DisplayUnits(2);
            }
            // A combination such as Voltage | Percentage (3), or 0, matches no case and yields "".
            return "";
        }
    }
}
