namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using Model.ActionManager;

    /// <summary>
    /// Abstract base class for HidControls
    ///   Each HidControl is composed of HID properties and a 'UI Control'
    ///   UI Controls are Buttons, Dials, Sliders, Wheels, Readouts?...
    ///   This base class is intended to be abstract.
    /// </summary>
    internal abstract class HidControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HidControlBase" /> class.
        /// </summary>
        /// <param name="controllerUsage">usage id of the controller</param>
        /// <param name="usagePage">The usage page.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="dataIndex">Index of the data.</param>
        protected HidControlBase(short controllerUsage, short usagePage, short usage, short dataIndex)
        {
            Usage = usage;
            UsagePage = usagePage;
            DataIndex = dataIndex;
            ControllerUsage = controllerUsage;        
        }

        /// <summary>
        /// Gets the usage page.
        /// </summary>
        /// <value>
        /// The usage page.
        /// </value>
        public short UsagePage { get; private set; }

        /// <summary>
        /// Gets the usage.
        /// </summary>
        /// <value>
        /// The usage.
        /// </value>
        public short Usage { get; private set; }

        /// <summary>
        /// Gets the index of the data.
        /// </summary>
        /// <value>
        /// The index of the data.
        /// </value>
        public short DataIndex { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the controller usage.
        /// </summary>
        /// <value>
        /// The controller usage.
        /// </value>
        public short ControllerUsage { get; private set; }

        /// <summary>
        /// Each control holds at most one action; access to it is guarded by _lockObject.
        /// </summary>
        protected HidActionMapItem _actionMapItem;

        protected readonly object _lockObject = new object();

        /// <summary>
        /// Attach succeeds only when no action is held yet; to rebind a control, call Detach first.
        /// </summary>
        public virtual bool Attach(HidActionMapItem actionMapItem)
        {
            lock (_lockObject)        // if a value is changing while we're trying to attach an action, it's best to lock the values.
            {
                // A null argument is rejected, so Attach can never be used to clear the binding.
                if (_actionMapItem == null && actionMapItem != null)
                {
                    _actionMapItem = actionMapItem;
                    return true;
                }
            }

            return false; 
        }
        public virtual bool Detach(HidActionMapItem actionMapItem)
        {
            lock (_lockObject)
            {
                // The actions are compared by UniqueKey rather than by reference, so a different
                // instance with the same key also detaches.
                if (_actionMapItem != null && actionMapItem != null &&
                    _actionMapItem.UniqueKey == actionMapItem.UniqueKey)
                {
                    _actionMapItem = null;
                    return true;
                }
                return false;
            }
        }
    }
}
