using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// This class provides a data type for units on a device perspective - not hardware perspective
    /// </summary>
    public class DeviceUnits : DeviceUnitsBase 
    {
        UnitsX _units;
        String _customUnits;
        /// <summary>
        /// The table is static and shared by every instance; it is built lazily with no locking, so
        /// the first calls from several threads can race.
        /// </summary>
        static Dictionary<UnitsX, String> _displayUnits;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUnits"/> class.
        /// </summary>
        /// <param name="unitDefinition">The unit definition.</param>
        public DeviceUnits(DeviceUnits unitDefinition) : base(unitDefinition.Mode)
        {
            // The copy constructor takes the mode and units but resets the custom units to empty.
            _units = unitDefinition.Units;
            _customUnits = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUnits"/> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="units">The units.</param>
        public DeviceUnits(int mode, UnitsX units) : base(mode)
        {
            _units = units;
            _customUnits = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUnits"/> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public DeviceUnits(int mode) : base(mode)
        {
            _units = UnitsX.Units_None;
            _customUnits = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUnits"/> class.
        /// </summary>
        public DeviceUnits()
        {
            _units = UnitsX.Units_None;
            _customUnits = "";
        }


        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        /// <value>The units.</value>
        public UnitsX Units
        {get{ return _units;} set { _units = value; } }

        /// <summary>
        /// Gets or sets the custom units.
        /// </summary>
        /// <value>The custom units.</value>
        public String CustomUnits
        { get { return _customUnits; } set { _customUnits = value; } }


        public override String DisplayUnits()
        {
            return DisplayUnits(Mode);
        }

        /// <summary>
        /// Gets the display units.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <returns></returns>
        public String DisplayUnits(int mode)
        {
            return DisplayUnits(mode, Units);
        }

        /// <summary>
        /// Gets the display units.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="units">The units.</param>
        /// <returns></returns>
        public String DisplayUnits(int mode, UnitsX units)
        {
            if (_displayUnits == null)
            {
                _displayUnits = new Dictionary<UnitsX,string>();
                _displayUnits.Add(UnitsX.Units_Distance, "mm");
                _displayUnits.Add(UnitsX.Units_Angle, "°");
                _displayUnits.Add(UnitsX.Units_None, "");
            }

            string displayUnits;
            // Custom units replace the standard ones unless the units are Units_None, which always
            // shows as an empty string.
            if (!string.IsNullOrEmpty(_customUnits) && units != UnitsX.Units_None)
            {
                displayUnits = _customUnits;
            }
            else
            {
                // A UnitsX value missing from the table throws KeyNotFoundException.
                displayUnits = _displayUnits[units];
            }

            // Mode 0 gives position, 1 velocity and 2 acceleration; for example, mm becomes "mm",
            // "mm/s" or "mm/s²". Any other mode gives an empty string.
            switch (mode)
            {
                case 0: 
                    return displayUnits;
                case 1:
                    return displayUnits + "/s";
                case 2:
                    return displayUnits + "/s²";
                default:
                    return "";
            }

        }
    }
}
