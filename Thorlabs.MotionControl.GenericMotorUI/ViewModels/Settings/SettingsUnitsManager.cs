/*
 * Holds the conversion factor and unit name shared by every settings section of one dialog, and
 * announces changes to them. Update reads MMToRealFactor and RealUnits from a PhysicalSettings
 * block and compares each with the value held. It then raises UnitsUpdated once, flagging only the
 * parts that differ, and the sections subscribed through MotorSettingsBaseViewModel rescale or
 * relabel their values. Units turns the held unit name into the text for a position, a velocity or
 * an acceleration.
 */
using System;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// Display units shared by the settings sections of one dialog. Settings hold lengths in mm;
    /// Factor turns them into the real units named by the physical settings.
    /// </summary>
    public class SettingsUnitsManager
    {
        public class UnitsUpdatedArgs : EventArgs
        {
            /// <summary>
            /// Flag values are powers of two so that several can be combined in one event. Update
            /// sets Factor alone, or DisplayUnits and Units together.
            /// </summary>
            [Flags]
            public enum UpdateTypes
            {
                None = 0,
                Factor = 1,
                DisplayUnits = 2,
                Units = 4,
                Texts = 8
            }

            public UnitsUpdatedArgs(UpdateTypes updateType, decimal factor)
            {
                UpdateType = updateType;
                Factor = factor;
            }

            public UpdateTypes UpdateType { get; }

            public decimal Factor { get; }
        }

        /// <summary>
        /// Unit names for each kind of value.
        /// </summary>
        public class Units
        {
            /// <summary>
            /// The internal setter keeps other assemblies from changing it; Update is what changes
            /// it here.
            /// </summary>
            public string RealUnits { get; internal set; } = "mm";

            public string DisplayUnits()
            {
                return RealUnits;
            }

            public string DisplayUnits(int index)
            {
                // An index outside 0 to 2 falls to the default case and gives the plain unit name.
                return DisplayUnits((MotorSettingsBaseViewModel.UnitTypes)index);
            }

            public string DisplayUnits(MotorSettingsBaseViewModel.UnitTypes unitType)
            {
                switch (unitType)
                {
                    case MotorSettingsBaseViewModel.UnitTypes.VelocityPosition:
                        return RealUnits + "/s";
                    case MotorSettingsBaseViewModel.UnitTypes.Acceleration:
                        // With "mm" held, this gives "mm/s²".
                        return RealUnits + "/s\u00b2";
                    default:
                        return RealUnits;
                }
            }

            public string DisplayUnits(DeviceUnitConverter.UnitType unitType)
            {
                switch (unitType)
                {
                    case DeviceUnitConverter.UnitType.Velocity:
                        return DisplayUnits(MotorSettingsBaseViewModel.UnitTypes.VelocityPosition);
                    case DeviceUnitConverter.UnitType.Acceleration:
                        return DisplayUnits(MotorSettingsBaseViewModel.UnitTypes.Acceleration);
                    default:
                        return RealUnits;
                }
            }
        }

        public SettingsUnitsManager(DeviceUnitConverter unitConverter)
        {
            UnitConverter = unitConverter;
            // A factor of 1 and the name "mm" match settings held in mm, until Update reads real
            // physical settings.
            Factor = 1;
            DeviceUnits = new Units();
        }

        public event EventHandler<UnitsUpdatedArgs> UnitsUpdated;

        public DeviceUnitConverter UnitConverter { get; }

        public decimal Factor { get; private set; }

        public Units DeviceUnits { get; }

        public int ChannelIndex { get; set; }

        /// <summary>
        /// Takes factor and unit name from physical settings; listeners hear only of what changed.
        /// </summary>
        public void Update(PhysicalSettings physical)
        {
            if (physical == null)
            {
                return;
            }
            var updateType = UnitsUpdatedArgs.UpdateTypes.None;
            // A factor of 0 is taken as 1. Example: with 1 held, a physical factor of 25.4 sets
            // Factor to 25.4 and raises the Factor flag; a later factor of 0 gives 1 and raises
            // the flag again.
            decimal factor = physical.MMToRealFactor == 0 ? 1 : physical.MMToRealFactor;
            if (factor != Factor)
            {
                Factor = factor;
                updateType |= UnitsUpdatedArgs.UpdateTypes.Factor;
            }
            // A null or empty unit name never replaces the held one, and an equal name raises no
            // flag.
            if (physical.RealUnits != DeviceUnits.RealUnits && !string.IsNullOrEmpty(physical.RealUnits))
            {
                DeviceUnits.RealUnits = physical.RealUnits;
                updateType |= UnitsUpdatedArgs.UpdateTypes.DisplayUnits | UnitsUpdatedArgs.UpdateTypes.Units;
            }
            if (updateType != UnitsUpdatedArgs.UpdateTypes.None)
            {
                // The event carries the held Factor even when only the units changed. It is not
                // raised at all when nothing differs or when physical is null.
                UnitsUpdated?.Invoke(this, new UnitsUpdatedArgs(updateType, Factor));
            }
        }
    }
}
