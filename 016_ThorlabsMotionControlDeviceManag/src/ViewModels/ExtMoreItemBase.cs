/*
 * A more-bar item that carries a content view model and an open state. Opening it through IsOpen
 * asks the owner to make it the single open extension.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class ExtMoreItemBase : MoreBarItemBase
    {
        private bool _isOpen;

        public ExtMoreItemBase(MoreBarViewModel owner, ExtMoreItemContentBase content) : base(owner)
        {
            ExtContent = content;
        }

        public ExtMoreItemContentBase ExtContent { get; }

        /// <summary>
        /// Changes only the flag and its notification, without calling the owner, so the owner can
        /// update each item from SetExtension without calling back into itself.
        /// </summary>
        internal void SetOpen(bool isOpen)
        {
            _isOpen = isOpen;
            RaisePropertyChanged(()=> IsOpen);
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
                // Closing passes null, which clears the owner's selected extension.
                _owner?.SetExtension(_isOpen ? this : null);
            }
        }
    }
}
