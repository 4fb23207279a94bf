/*
 * Maps an analog control to a value action by forwarding each short value to a callback supplied
 * at construction and returning the callback's boolean result.
 */
namespace Thorlabs.MotionControl.Joystick.Model.ActionManager
{
    public class ValueAction : HidActionMapItem
    {
        #region Constructors

        protected readonly System.Func<short, bool> _onValueChange;
        
        public ValueAction(string targetKey, string actionKey, System.Func<short, bool> onValueChange) : base(targetKey, actionKey, ControlTypes.Analog, ActionTypes.Value)
        {
            _onValueChange = onValueChange;
        }

        #endregion

        #region Public Methods
        public virtual bool SetValue(short value)
        {
            // With no callback supplied, every value is reported as unhandled by returning false.
            if (_onValueChange == null)
            {
                return false;
            }
            return _onValueChange.Invoke(value);
        }

        #endregion
    }
}
