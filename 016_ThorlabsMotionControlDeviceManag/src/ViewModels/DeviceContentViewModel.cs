using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// Pairs a device reference with its user control; sorting follows the device order.
    /// </summary>
    public class DeviceContentViewModel : ObservableObject, IDeviceContentItem, IComparable
    {
        /// <summary>
        /// the multi or single device control
        /// </summary>
        private DeviceUserControl _deviceUserControl;

        /// <summary>
        /// The device
        /// </summary>
        private readonly DeviceReferenceViewModel _deviceReferenceViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceContentViewModel"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public DeviceContentViewModel(DeviceReferenceViewModel viewModel)
        {
            _deviceReferenceViewModel = viewModel;
            // Index always starts at zero; callers set the real position afterwards.
            Index = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceContentViewModel" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="userControl">The user control.</param>
        public DeviceContentViewModel(DeviceReferenceViewModel viewModel, DeviceUserControl userControl)
        {
            _deviceReferenceViewModel = viewModel;
            _deviceUserControl = userControl;
            Index = 0;
        }

        public int Index { get; set; }

        public DeviceReference Device
        {
            get { return _deviceReferenceViewModel.Device; }
        }

        public DeviceReferenceViewModel DeviceReference
        {
            get { return _deviceReferenceViewModel; }
        }
        /// <summary>
        /// Raises change notification so a control assigned later replaces the one shown.
        /// </summary>
        public DeviceUserControl DeviceUserControl
        {
            get { return _deviceUserControl; }
            set
            {
                _deviceUserControl = value;
                RaisePropertyChanged(() => DeviceUserControl);
            }
        }

        #region IComparable Members

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has the following meanings: Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This instance follows <paramref name="obj" /> in the sort order.
        /// </returns>
        public int CompareTo(object obj)
        {
            var other = obj as DeviceContentViewModel;

            // Any other or null object sorts after this instance, so mixed lists keep device items
            // first.
            if (other == null)
                return -1;

            // Delegates to the device reference's own ordering.
            return _deviceReferenceViewModel.Device.CompareTo(other._deviceReferenceViewModel.Device);
        }

        #endregion
    }
}
