/*
 * Supplies unit labels for scan values from an integer mode held by the base class; the
 * parameterless override looks up the label for the stored Mode.
 */
using System.Collections.Generic;

using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Units for scan actions.
    /// </summary>
    public class ScanUnits : DeviceUnitsBase
    {

        #region Fields

        private UnitsX _units;

        private string _customUnits = null;

        static Dictionary<UnitsX, string> _displayUnits;
        #endregion Fields

        #region Constructors

        public ScanUnits(int mode) : base(mode) { }

        #endregion Constructors

        #region Properties

        #endregion Properties

        #region Methods


        /// <summary>
        /// Mode 0 gives "Hz", mode 1 appends "/s" to give "Hz/s", and every other mode, negatives
        /// included, gives an empty string.
        /// </summary>
        public string DisplayUnits(int mode)
        {
            string f = "Hz";

            switch (mode)
            {
                case 0:
                    return f;
                case 1:
                    return f + "/s";
            }
            return "";
        }

        public override string DisplayUnits()
        {
            return DisplayUnits(Mode);
        } 
        #endregion Methods
    }
}
