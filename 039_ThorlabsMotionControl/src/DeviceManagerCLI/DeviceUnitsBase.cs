namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Base for converting raw device numbers into user units. Mode selects between conversion
    /// schemes defined by subclasses.
    /// </summary>
    public abstract class DeviceUnitsBase
    {

        /// <summary>
        /// Some devices have different modes for performing calculations. i.e. basic, advanced,
        /// expert etc. Subclass as necessary, only you know what they mean
        /// </summary>
        protected int _mode;

        /// <summary>
        /// Stored without checking. Each mode value means only what a subclass gives it.
        /// </summary>
        protected DeviceUnitsBase(int mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Some devices have an alternative mode for determining conversions. Use this
        /// to get and set the mode type. By default we are in mode 0
        /// </summary>
        public int Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Some devices never return a unit type - just a number such as position. In that case we need 
        /// some way to convert to a unit meaningful for the user. This function is that method. Return the string 
        /// representing the units that the number we are trying to understand is in.
        /// </summary>
        public abstract string DisplayUnits();

        protected DeviceUnitsBase()
        {
            // Without an explicit mode, mode 0 is used.
            _mode = 0;
        }
    }
}
