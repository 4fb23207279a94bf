using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.HidInput;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    /// <summary>
    /// Base Numeric Value Control View Model
    /// </summary>
    internal abstract class HidNumericBaseViewModel : HidControlBaseViewModel
    {
        #region Constructor

        /// <summary>
        /// Construct an instance
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="analogCtrl"></param>
        /// <param name="controlType"></param>
        protected HidNumericBaseViewModel(IHIDViewModelOwner owner, HidNumericBase analogCtrl, ControlTypes controlType)
            : base(owner, analogCtrl, controlType)
        {
            _analogCtrl = analogCtrl;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Subclasses use this to make Connect and Disconnect idempotent.
        /// </summary>
        protected bool Connected { get; set; }

        #endregion

        #region Private Fields
        private readonly HidNumericBase _analogCtrl;
        #endregion
    }
}
